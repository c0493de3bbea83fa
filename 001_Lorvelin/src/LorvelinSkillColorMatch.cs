/*
 * While the skill blocks, turns on colour elimination and subscribes once to the
 * elimination-complete event. That event casts the skill, unsubscribes, and switches colour
 * elimination off when no casts remain. Silence and destroy also switch it off.
 */
using UnityEngine;


public class LorvelinSkillColorMatch : LorvelinSkill {

	/// <summary>
	/// Prevents subscribing DoEliminate again on every BLOCKING poll; cleared when the handler
	/// removes itself.
	/// </summary>
	private bool isEventAdd = false;
	private bool isInColorTime = false;

	protected override void CastSkill ()
	{
		base.CastSkill ();
		lorvelinSkillBuff.CastBuff();
	}

	public override void DestroySkill ()
	{
		base.DestroySkill ();

		isInColorTime = false;
		
		BattleManager.Instance.cardController.onEliminateSymbolsComplete -= DoEliminate;
		BattleManager.Instance.cardController.DisableColorElimate();
	}

	public override void SilenceSkill ()
	{
		base.SilenceSkill ();

		isInColorTime = false;
		lorvelinSkillBuff.DestroyBuffEffect();
		BattleManager.Instance.cardController.DisableColorElimate();
	}

	protected override void BlockConditionTest ()
	{
		base.BlockConditionTest ();

		if(!isInColorTime)
		{
			isInColorTime = true;
			BattleManager.Instance.cardController.EnableColorElimate();
		}

		if(!isEventAdd)
		{
			BattleManager.Instance.cardController.onEliminateSymbolsComplete += DoEliminate;
			isEventAdd = true;

			lorvelinSkillBuff.SkillBlockBuffExpression();
		}
	}
	
	private void DoEliminate()
	{
		OnBlockConditionReached();
		
		BattleManager.Instance.cardController.onEliminateSymbolsComplete -= DoEliminate;
		isEventAdd = false;

		// CastSkill has just lowered the counter, so 0 here means this was the last cast of the
		// batch.
		if(this.castNumberCounter==0 && isInColorTime)
		{
			isInColorTime = false;
			BattleManager.Instance.cardController.DisableColorElimate();
		}
	}
}
