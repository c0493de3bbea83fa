/*
 * Static predicates that tutorial steps poll, each reading live game state from singletons and
 * returning whether a condition holds. The string-array overloads parse a threshold or expected
 * value from parameters[0], except WaitForScreen, which matches against every entry.
 * WaitForSeconds and IsGemModified depend on fields kept by TutorialActions.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class TutorialConditions  {

	public TutorialConditions()
	{

	}

	public static bool WaitForScreen(string[] parameters)
	{
		// The top screen's type name may match any entry, so a single step can wait for one of
		// several screens.
		return parameters.Contains(MonoSingleton<UIContextManager>.instance.TopScreenType.ToString());
	}

    public static bool ReachLevelScore(string[] parameters)
    {
        return BattleManager.Instance.scoreManager.GetTotalScore() >= int.Parse(parameters[0]);
    }

    public static bool ReachLevelStar(string[] parameters)
    {
        // The total score is first converted to a star count by battleData, then compared with the
        // required stars.
        return BattleManager.Instance.battleData.GetStar(BattleManager.Instance.scoreManager.GetTotalScore()) >= int.Parse(parameters[0]);
    }

	public static bool WaitForStartCountdown()
	{
		return BattleManager.Instance.currentGameModeEntity.gameModeState == LorvelinGameMode.EGameModeState.PLAYING;
	}
	
	public static bool LorvelinSkillUsed()
	{
        // Only the first skill is inspected; an empty list or a missing component yields false.
        if(UIManagerForBattle.Instance.uiLorvelinInbattle.lorvelinSkillList.Count > 0)
        {
    		UILorvelinSkillInBattle tmp = UIManagerForBattle.Instance.uiLorvelinInbattle.lorvelinSkillList[0].GetComponent<UILorvelinSkillInBattle>();
    		if(tmp != null)
    		{
    			return tmp.TheLorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.CASTING;
    		}
        }
		return false;
	}
	
	public static bool ReachComboGoals()
	{
		// Fails as soon as any COMBO goal is below its target, so with no COMBO entries the result
		// is true.
		foreach(KeyValuePair<EExtraGoal, Object> pair in BattleManager.Instance.battleData.extraGoalDic)
		{
			if(pair.Key == EExtraGoal.COMBO)
			{
				GoalData goalData = pair.Value as GoalData;
				if(goalData.currentCount < goalData.goalCount)
				{
					return false;
				}
			}
		}
		return true;
	}
	
	public static bool IsOnlineMode()
	{
        return MonoSingleton<Lorvelin.Net.NetworkManager>.instance.offline == false;
	}
	
	public static bool IsGemModified()
	{
		return TutorialActions.isModificationSuccess > 0;
	}

	public static bool ReachSwitchCardNumber(string[] parameters)
	{
		return UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.GetRefreshTimes()
			<= int.Parse(parameters[0]);
	}
	
	public static bool EnableInputForLevel(string[] parameters)
	{
		// "false" makes the step wait until input is not enabled.
		return MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT
			== bool.Parse(parameters[0]);
	}

	public static bool WaitForSeconds(string[] parameters)
	{
        // Unscaled time keeps advancing under a zero timescale, so a step started at 10.0 with
        // "1.5" passes from 11.5.
        return Time.unscaledTime - TutorialActions.stepStartTime >= float.Parse(parameters[0]);
	}

    public static bool IsLoading(string[] parameters)
    {
        return MonoSingleton<LoadingManager>.instance.isLoading == bool.Parse(parameters[0]);
    }

    public static bool CanOpenChapterBox(string[] parameters)
    {
        var panelAlbum = MonoSingleton<GameManager>.instance.uisceneStory.GetComponentInChildren<UIControlLevelPage>();
        return panelAlbum.TreasureBox.CanOpenBox(int.Parse(parameters[0]));
    }
}
