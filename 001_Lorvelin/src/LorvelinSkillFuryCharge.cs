/*
 * Fires its buff on cast and, while blocking, casts as soon as the fury controller reports
 * FURY_FURYING.
 */
using UnityEngine;


public class LorvelinSkillFuryCharge : LorvelinSkill {

	protected override void CastSkill ()
	{
		base.CastSkill ();
		lorvelinSkillBuff.CastBuff();
	}

	protected override void BlockConditionTest ()
	{
		base.BlockConditionTest ();

		if(BattleManager.Instance.furyModeController.FuryState == EFuryState.FURY_FURYING)
		{
			OnBlockConditionReached();
		}
	}
}
