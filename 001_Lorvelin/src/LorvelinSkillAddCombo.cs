/*
 * After the shared cast, removes the card hint effect, starts card timing, then triggers the buff.
 */
using UnityEngine;

public class LorvelinSkillAddCombo : LorvelinSkill {

	protected override void CastSkill()
	{
		base.CastSkill ();

		//去掉line
		BattleManager.Instance.cardController.DestroyHintVFX();
		BattleManager.Instance.cardController.isBeginTiming = true;
		lorvelinSkillBuff.CastBuff ();

	}
}
