/*
 * Sets up the HUD for the step-limited mode. InitView takes the LorvelinGameModeStepByStep that
 * Awake found on the same GameObject and binds its step counter and star rank to the UI. It also
 * fills level info, refresh count and loot goals from BattleManager battle data.
 */
using UnityEngine;
using DG.Tweening;

public class ViewGameModeStepByStep : ViewGameMode
{
	public LorvelinGameModeStepByStep lorvelinGameModeStepByStep;

	public override void InitView ()
	{
		base.InitView ();
		if (lorvelinGameMode is LorvelinGameModeStepByStep) {
			lorvelinGameModeStepByStep = lorvelinGameMode as LorvelinGameModeStepByStep;
		} else {
			Debug.LogError ("wrong type of LorvelinGameMode");
		}
		uiGamePlayControl.uiScoreBoard.SetActiveOrNot (true);
		uiGamePlayControl.uiStep.gameObject.SetActive (true);
		uiGamePlayControl.uiStep.SetGameStepCounter (lorvelinGameModeStepByStep.gameStepCounter);

		uiGamePlayControl.uiLevelInfo.InitLevelInfo (BattleManager.Instance.battleData.chapter.ToString (), BattleManager.Instance.battleData.level.ToString ());

		uiGamePlayControl.uiStarRankBar.gameObject.SetActive (true);
		uiGamePlayControl.uiStarRankBar.SetStarRank (lorvelinGameModeStepByStep.starRank);
		uiGamePlayControl.uiRefreshCardBut.SetRefreshTimes (BattleManager.Instance.battleData.refreshNumber);

		uiGamePlayControl.uiLoot.gameObject.SetActive (true);
		uiGamePlayControl.uiLoot.GenerateLootItem (BattleManager.Instance.battleData.extraGoalDic);
	}

	public void ShowSurvivalStep ()
	{
		// InitView must run first, because this reads the step counter through the mode reference
		// set there.
		uiGamePlayControl.ShowSurvivalIncrement (lorvelinGameModeStepByStep.gameStepCounter.survivalStep);
	}
}
