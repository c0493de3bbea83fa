using UnityEngine;

/// <summary>
/// Steps left in a step-by-step round: each successful elimination spends one, big combos give
/// survival steps back.
/// </summary>
public class GameStepCounter : MonoBehaviour
{
	public int leftStep { get; private set; }
	public int survivalStep { get; private set; }
	private CardController cardController;

	public void InitGameStepCounter(int limitationStep)
	{
		leftStep = limitationStep;
		survivalStep = 0;
		cardController = BattleManager.Instance.cardController;
		cardController.onTryToEliminateSymbol += OnTryToEliminateSymbol;
	}

	public void AddSurvivalStep(int step)
	{
		survivalStep = step;
		leftStep += step;
	}

	public void DestroyGameStepCounter()
	{
		if (cardController != null)
		{
			cardController.onTryToEliminateSymbol -= OnTryToEliminateSymbol;
		}
	}

	private void OnTryToEliminateSymbol(bool isSuccess)
	{
		if (isSuccess && leftStep > 0)
		{
			leftStep--;
		}
	}
}
