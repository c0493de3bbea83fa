/*
 * Fires its buff on cast and, while blocking, casts on the first poll where global input is
 * enabled.
 */
using UnityEngine;

public class LorvelinSkillLuckSymbol : LorvelinSkill {

	protected override void CastSkill ()
	{
		base.CastSkill ();
		lorvelinSkillBuff.CastBuff();
	}

	protected override void BlockConditionTest ()
	{
		if(MonoSingleton<GlobleStateController>.instance.currentState==GlobleStateController.GameStates.ENABLE_INPUT)
		{
			OnBlockConditionReached();
		}
	}
}
