using System.Linq;
using UnityEngine;

/// <summary>
/// The last hurrah's automatic play: eliminates one matching symbol of the bottom card; the card
/// controller asks again after each turn while the hurrah lasts, and the last call ends it.
/// </summary>
public class AutoEliminateCalculator
{
	private static AutoEliminateCalculator instance;
	public static AutoEliminateCalculator Instance { get { return instance ?? (instance = new AutoEliminateCalculator()); } }

	public void AutoEliminateSymbol(bool isLastAutoEliminate)
	{
		CardController controller = BattleManager.Instance.cardController;
		SymbolCalculateUtil.FindAndSortAllMatchedSymbol(controller.symbolListA, controller.symbolListB);
		GameObject target = controller.symbolListB.FirstOrDefault(go => SymbolCalculateUtil.AllMatchedSymbolDic.ContainsKey(go.GetComponent<Symbol>().symbolID));
		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
		if (target == null || !controller.TryToEliminateSymbol(target.GetComponent<Symbol>()) || isLastAutoEliminate)
		{
			BattleManager.Instance.IsInHurrah = false;
		}
	}

	public void AutoEliminateSymbolInClassicMode(bool isLastAutoEliminate)
	{
		CardControllerClassic controller = BattleManager.Instance.cardControllerClassic;
		GameObject target = controller.cardList[1].GetComponent<Card>().symbolList.FirstOrDefault(go => go.GetComponent<Symbol>().symbolID == controller.matchIndex);
		if (target == null || !controller.TryToMatchSymbol(target.GetComponent<Symbol>()) || isLastAutoEliminate)
		{
			BattleManager.Instance.IsInHurrah = false;
		}
	}
}
