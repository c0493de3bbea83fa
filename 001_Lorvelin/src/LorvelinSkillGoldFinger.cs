/*
 * Casting sets the card controller's golden-finger flag, and destroying clears it.
 */
using UnityEngine;

public class LorvelinSkillGoldFinger : LorvelinSkill {

	//效果发动条件测试
	private bool reachCondition = false;

	public override void InitSkill (LorvelinInBattle lorvelinInBattle)
	{
		base.InitSkill (lorvelinInBattle);
	}

	protected override void CastSkill ()
	{
		base.CastSkill ();

		BattleManager.Instance.cardController.isGoldenFinger = true;

	}

	public override void DestroySkill ()
	{
		base.DestroySkill ();
		BattleManager.Instance.cardController.isGoldenFinger = false;
	}

	/// <summary>
	/// Casts when an eliminated symbol was clicked by the player; OnBlockConditionReached ignores
	/// the call outside BLOCKING.
	/// </summary>
	private void OnOneSymbolElimated(Symbol symbol, bool inChain, int sequence, bool isLastSymbol)
	{
		if(symbol.IsPlayerClicked)
		{
			OnBlockConditionReached();
		}
	}
}
