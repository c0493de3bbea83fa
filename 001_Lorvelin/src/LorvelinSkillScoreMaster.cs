/*
 * A single-use final skill: InitSkill registers it in finalCastSkill and marks it as final power,
 * and after its buff fires, setting CHAOS stops further state updates.
 */
using UnityEngine;

public class LorvelinSkillScoreMaster : LorvelinSkill {

	public override void InitSkill (LorvelinInBattle lorvelinInBattle)
	{
		base.InitSkill (lorvelinInBattle);
		this.lorvelinInBattle.finalCastSkill.Add(this);
		this.isFinalPower = true;
	}

	protected override void CastSkill ()
	{
		base.CastSkill ();
		lorvelinSkillBuff.CastBuff();

		//大师技！一次性技能
		this.CurrSkillState = ESkillState.CHAOS;
	}

	protected override void BlockConditionTest ()
	{
	}
}
