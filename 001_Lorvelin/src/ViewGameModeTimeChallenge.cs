/*
 * Sets up the HUD for the timed mode. InitView takes the LorvelinGameModeTimeChallenge that Awake
 * found on the same GameObject and binds its countdown timer and star rank to the UI. It also
 * fills level info, refresh count and loot goals from BattleManager battle data.
 */
using UnityEngine;

public class ViewGameModeTimeChallenge : ViewGameMode
{
	public LorvelinGameModeTimeChallenge lorvelinGameModeTimeChallenge;

	public override void InitView ()
	{
		base.InitView ();
		if (lorvelinGameMode is LorvelinGameModeTimeChallenge) {
			lorvelinGameModeTimeChallenge = lorvelinGameMode as LorvelinGameModeTimeChallenge;
		} else {
			Debug.LogError ("wrong type of LorvelinGameMode");
		}

		uiGamePlayControl.uiScoreBoard.SetActiveOrNot (true);
		uiGamePlayControl.uiCountdown.gameObject.SetActive (true);
		uiGamePlayControl.uiCountdown.SetTimeCountDowner (lorvelinGameModeTimeChallenge.timeCountDowner);

		uiGamePlayControl.uiLevelInfo.InitLevelInfo (BattleManager.Instance.battleData.chapter.ToString (), BattleManager.Instance.battleData.level.ToString ());

		uiGamePlayControl.uiStarRankBar.gameObject.SetActive (true);
		uiGamePlayControl.uiStarRankBar.SetStarRank (lorvelinGameModeTimeChallenge.starRank);
		uiGamePlayControl.uiRefreshCardBut.SetRefreshTimes (BattleManager.Instance.battleData.refreshNumber);

		uiGamePlayControl.uiLoot.gameObject.SetActive (true);
		uiGamePlayControl.uiLoot.GenerateLootItem (BattleManager.Instance.battleData.extraGoalDic);
	}

	public void ShowSurvivalTime ()
	{
		// Nothing is shown when the bonus time is zero, tested with Mathf.Approximately rather
		// than ==. InitView must have run first to set the mode reference.
		if (Mathf.Approximately (lorvelinGameModeTimeChallenge.timeCountDowner.bonusTime, 0)) {
			return;
		}
		uiGamePlayControl.ShowSurvivalIncrement (lorvelinGameModeTimeChallenge.timeCountDowner.bonusTime);
	}
}
