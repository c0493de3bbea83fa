/*
 * Shows the end-of-battle dialog for a PVE level and handles what the player does next.
 * ShowGameResultMenu loads a win or lose dialog prefab under this object, keeps the instance in
 * dialogObj and the outcome in isWin, and wires the dialog's buttons to the private handlers,
 * which later read both fields. Retry checks energy, tears down the dialog and battle characters,
 * logs a match start and restarts the battle. Continue moves the stored chapter and level on after
 * a win, shows a new-unlock dialog when there is one, and then DelayOnClickContinue plays any
 * outro story and switches to the story scene. The view-ads path grants extra rewards through
 * GetDoubleReward once an ad reports a reward.
 */
using Lorvelin;
using Lorvelin.Net;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Assertions;
using System.Text;

public class UIGameResultMenu : MonoBehaviour
{
    /// <summary>
    /// Resource names loaded with Resources.Load, so these prefabs must sit under a Resources
    /// folder with exactly these names.
    /// </summary>
    const string dialogWin = "UIDialogPVEWin";
    const string dialogLose = "UIDialogPVELose";

    /// <summary>
    /// Prefab instantiated by OnClickContinueButton when new units or powers were unlocked during
    /// the battle.
    /// </summary>
    [SerializeField]
    private GameObject uiDialogNewUnlockedPrefab;

    /// <summary>
    /// The result dialog currently on screen. It is shared by every button handler below, and Retry
    /// and Continue destroy it.
    /// </summary>
    private GameObject dialogObj;

    /// <summary>
    /// Outcome captured in ShowGameResultMenu. Retry and DelayOnClickContinue read it later to pick
    /// the dialog component and decide whether an outro story plays.
    /// </summary>
    private bool isWin;

    /// <summary>
    /// Builds the result dialog for one finished battle. The win dialog gets continue, view-ads and
    /// retry buttons, and the lose dialog gets next and retry. A fresh instance is created on each
    /// call, so listeners are attached to that instance only.
    /// </summary>
    public void ShowGameResultMenu(GameResult result, BattleData battleData, Dictionary<string, int> rewards)
    {
        gameObject.SetActive(true);

        isWin = result.isWin;

        if (isWin)
        {
			// Parenting with worldPositionStays false and then resetting position and scale keeps
			// the dialog centred at its authored size inside this menu, whatever the prefab's
			// saved transform was.
			dialogObj =Instantiate<GameObject> (Resources.Load<GameObject>(dialogWin));
            dialogObj.transform.SetParent(transform, false);
            dialogObj.transform.localPosition = Vector3.zero;
            dialogObj.transform.localScale = Vector3.one;
            var dialog = dialogObj.GetComponent<UIDialogPVEWin>();

            dialog.SetGameResult(result, battleData, rewards);
            dialog.btnContinue.onClick.AddListener(OnClickContinueButton);
            dialog.btnViewAds.onClick.AddListener(OnClickViewAdsButton);
            dialog.btnRetry.onClick.AddListener(OnClickRetryButton);

            // The top screen type is set before the screen log, so the log and the context manager
            // agree on which dialog is now showing.
            MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_PVE_WIN;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.LEVEL_SCENE, AnalyticsLogger.EScreenType.DIALOG_PVE_WIN, AnalyticsLogger.ENavActionType.GAME_ENDS);
        }
        else
        {
			dialogObj =Instantiate<GameObject> (Resources.Load<GameObject>(dialogLose));
            dialogObj.transform.SetParent(transform, false);
            dialogObj.transform.localPosition = Vector3.zero;
            dialogObj.transform.localScale = Vector3.one;
            var dialog = dialogObj.GetComponent<UIDialogPVELose>();

            dialog.SetGameResult(result, battleData, rewards);
            // The lose dialog's next button reuses the continue handler. Without a win,
            // updateNextChapterAndLevel leaves the level unchanged.
            dialog.btnNext.onClick.AddListener(OnClickContinueButton);  
            dialog.btnRetry.onClick.AddListener(OnClickRetryButton);

            MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.LEVEL_SCENE, AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE, AnalyticsLogger.ENavActionType.GAME_ENDS);
        }
    }

    /// <summary>
    /// Restarts the same battle. With less than 1 energy it only opens the buy-energy dialog and
    /// leaves the result dialog on screen.
    /// </summary>
    private void OnClickRetryButton()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        if (UserProfileManager.instance.energy < 1)//Energy Check
        {
            MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.gameObject, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY);
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_CURRENCY);
        }
        else
        {
            // The old battle display is cleared before ReTryLorvelinInBattle and StartGame build the
            // next one.
            gameObject.SetActive(false);

            // isWin decides which component type to fetch. Only the matching dialog type is
            // attached to dialogObj, so using the wrong one would return null.
            if (isWin)
            {
                var dialog = dialogObj.GetComponent<UIDialogPVEWin>();
                dialog.DestroyCharacterDisplay();
            }
            else
            {
                var dialog = dialogObj.GetComponent<UIDialogPVELose>();
                dialog.DestroyCharacterDisplay();
            }

            // Characters and skills from the finished battle are cleared before
            // ReTryLorvelinInBattle sets up the retry.
            MonoSingleton<LorvelinInBattle>.instance.uidobbleInBattle.ClearLorvelinAndSkill();
            MonoSingleton<LorvelinInBattle>.instance.ReTryLorvelinInBattle();

            // The result dialog is destroyed only after its character display was torn down
            // through it above.
            if (dialogObj != null)
            {
                Destroy(dialogObj);
            }

            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE, AnalyticsLogger.EScreenType.LEVEL_SCENE, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
            // Match mode is read from the battle data before StartGame, so it describes the level
            // being retried.
            AnalyticsLogger.EMatchMode matchMode = MonoSingleton<AnalyticsLogger>.instance.GetMatchModeByBattleData(BattleManager.Instance.battleData);

            // Fractions are sent as whole percentages by multiplying by 100 and truncating, for
            // example 0.355 becomes 35. The level label takes the form chapter_2_level_5.
            MonoSingleton<AnalyticsLogger>.instance.LogMatchStartEvent(
                MonoSingleton<AnalyticsLogger>.instance.GetSessionId("MatchStart"),
                "chapter_" + BattleManager.Instance.battleData.chapter.ToString() + "_level_" + BattleManager.Instance.battleData.level,
                1,
                0,
                AnalyticsLogger.ELaunchMatchMethod.RETRY_MISSION,
                false,
                matchMode,
                (int)(BattleManager.Instance.battleData.percentHave2Matchable * 100f),
                (int)(BattleManager.Instance.battleData.percentDuplicateWhenSwitch * 100f),
                (int)(BattleManager.Instance.battleData.percentRefillForDuplication * 100f),
                BattleManager.Instance.battleData.poolSize,
                BattleManager.Instance.battleData.upCardSymbolNum,
                BattleManager.Instance.battleData.difficultAngleMin,
                BattleManager.Instance.battleData.difficultAngleMax,
                (int)(BattleManager.Instance.battleData.difficultSizeMin * 100f),
                (int)(BattleManager.Instance.battleData.difficultSizeMax * 100f),
                UserProfileManager.instance.energy,
                BattleManager.Instance.battleData.cost,
                "not_applicable",
                "not_applicable"
            );


            // The game restarts with the current mode and battle type. The level's cost in energy
            // is then taken, which is why the energy check above requires at least 1.
            BattleManager.Instance.StartGame(BattleManager.Instance.currentGameMode, BattleManager.Instance.battleType);
            MonoSingleton<EnergyManager>.instance.UseEnergy(BattleManager.Instance.battleData.cost);
        }

    }

    /// <summary>
    /// Only reachable from the win dialog, which is why the win component is fetched. The handlers
    /// are set before the video is shown so that either outcome is caught. The button is disabled
    /// to prevent a second request while the video runs.
    /// </summary>
    private void OnClickViewAdsButton()
    {
        MonoSingleton<FyberManager>.instance.OnRewardAcquired = OnAdsFinished;
        MonoSingleton<FyberManager>.instance.OnRewardFailed = OnAdsFailed;

        Debugger.Log("UIGameResultMenu::OnClickViewAdsButton");

        AudioManager.Instance.PlaySFX("SFX_Button");
        AudioManager.Instance.StopBGM();

        MonoSingleton<FyberManager>.instance.ShowRewardedVedio();
        var dialog = dialogObj.GetComponent<UIDialogPVEWin>();
        dialog.btnViewAds.interactable = false;
    }

    /// <summary>
    /// Runs on a reward from the video. It starts the reward request as a coroutine on this object
    /// and brings the menu music back that StopBGM silenced.
    /// </summary>
    private void OnAdsFinished()
    {
        Debugger.Log("OnAdsFinished()");
        StartCoroutine(StartGetExtraRewardsProcess());
        AudioManager.Instance.PlayBGM("BGM_MainMenu");
    }

    /// <summary>
    /// Offline, nothing is requested and no loading screen appears. Online, the loading screen
    /// stays up until GetDoubleReward finishes. The dialog is told to show a doubled reward only if
    /// that coroutine added at least one entry to extraRewards.
    /// </summary>
    private IEnumerator StartGetExtraRewardsProcess()
    {
        Debugger.Log("StartGetExtraRewardsProcess()");

        Dictionary<string, int> extraRewards = new Dictionary<string, int>();

        if (!MonoSingleton<NetworkManager>.instance.offline)
        {
            MonoSingleton<LoadingManager>.instance.ShowLoading();
            yield return StartCoroutine(GetDoubleReward(BattleManager.Instance.battleData, extraRewards));
            MonoSingleton<LoadingManager>.instance.HideLoading();

            if (extraRewards.Count > 0)
            {
                var dialog = dialogObj.GetComponent<UIDialogPVEWin>();
                dialog.UpdateExtraRewards(2);
            }
        }
    }

    /// <summary>
    /// Grants the extra mission reward in two steps. First it adds local gold rewards to the
    /// profile. Then it fetches a reward mail from the server and claims its attachments.
    /// Everything granted is added into finalRewards, which the caller uses to decide whether
    /// anything was given.
    /// </summary>
    IEnumerator GetDoubleReward(BattleData battledata, Dictionary<string,int> finalRewards)
    {
        // A fresh roll of the mission's reward table. It is independent of the rewards shown in
        // the dialog.
        var localRewards = PVEDataManager.instance.GenerateMissionReward(battledata.missionId, UIManagerForBattle.Instance.IsFirstTimeBattle);

        Dictionary<string,int> localSymbols = new Dictionary<string, int>();
        var needRemovedKey = string.Empty;
        //Check whether symbol card is needed and calculate how much gold will it generate if needed
        foreach (var pair in localRewards)
        {            
            var itemId = pair.Key;
            var itemAmount = pair.Value;

            var type = ItemTypeUtilty.GetType(itemId);
            if (type != ItemType.Gold)
                continue;

            // Because of the Gold filter just above, this Symbol branch and the LorvelinCard branch
            // below are reached only when Gold equals those types as well, so localSymbols usually
            // stays empty and needRemovedKey usually stays empty.
            if (type == ItemType.Symbol)
            {
                localSymbols.Add(itemId, itemAmount);
            }
            else if (type == ItemType.LorvelinCard)
            {
                var activatedLorvelinList = MonoSingleton<LorvelinDataManager>.instance.GetActivatedCharacter();
                foreach (var lorvelinSet in activatedLorvelinList)
                {
                    if (lorvelinSet.id == itemId.Replace("Card", string.Empty))
                    {
                        needRemovedKey = pair.Key;
                    }
                }
            }
        }

        if (needRemovedKey.Length > 0)
        {            
            localRewards.Remove(needRemovedKey);
        }

        // Converts surplus symbol cards to gold. With 3 cards worth 50 each, an owned symbol is
        // removed and gives 150 gold, while a new symbol keeps 1 card and gives (3-1)*50 = 100
        // gold.
        foreach (var pair in localSymbols)
        {
            var symbolGold = 0;              

            SymbolTemplateInfo symbolInfo = null;
            if (GamePlayDataManager.instance.symbolInfos.TryGetValue(pair.Key, out symbolInfo))
            {
                if (UserProfile.current.gameInfo.symbolInfos.ContainsKey(pair.Key))//The rewarded symbol card has already been obtained
                {    
                    //Exchange the whole rewarded symbol card after mission finished into gold, since we will calcualte the gold by ourselves we need to remove the symbol card key
                    localRewards.Remove(pair.Key);//Remove rewarded symbol card key since it will be exchange into gold
                    symbolGold = pair.Value * symbolInfo.value;
                }
                else
                {
                    //We get a new symbol card, so leave only one symbol card and exchange the rest for gold
                    localRewards[pair.Key] = 1;//Set card count to 1                                            
                    symbolGold = (pair.Value - 1) * symbolInfo.value;                                                                   
                }
            }

            // Gold from conversion is added under the key SC, creating the entry if the roll had
            // none.
            if (symbolGold > 0)//The amount of gold is greater than 0, means we have symbol card to be exchanged into gold
            {
                if (localRewards.ContainsKey("SC"))
                {
                    localRewards["SC"] += symbolGold;
                }
                else
                {
                    localRewards["SC"] = symbolGold;
                }
            }
        }

        // Only gold entries reach the profile here. Other reward types are skipped, and the server
        // mail below carries the rest.
        List<ItemInfo> items = new List<ItemInfo>();
        foreach (var pair in localRewards)
        {
            if (ItemTypeUtilty.GetType(pair.Key) != ItemType.Gold)
                continue;
            
            if (finalRewards.ContainsKey(pair.Key))
            {
                finalRewards[pair.Key] += pair.Value;
            }
            else
            {
                finalRewards[pair.Key] = pair.Value;
            }
            ItemInfo item = new ItemInfo();
            item.id = pair.Key;
            // count is the running total in finalRewards for this key. With the empty dictionary
            // passed by StartGetExtraRewardsProcess, that equals this entry's amount.
            item.count = finalRewards[pair.Key];
            item.type = ItemTypeUtilty.GetType(item.id);

            items.Add(item);
        }

        UserProfileManager.instance.ModifyItems(items);
        UserProfileManager.instance.Save();

        // Get reward mail
        Debugger.Log("Get reward mail: " + battledata.chapter + " " + battledata.level + " " + battledata.missionId);

        // The loading text changes at each network stage so the player sees which request is
        // pending.
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_GETREWARDMAIL"));

        var api = NetAPI.GetAPI<Lorvelin.Net.IGetPVEMissionRewardsAPI>();
        var param = new GetPVEMissionRewardsParameter();
        param.chapterId = battledata.chapter.ToString();
        param.levelId = battledata.level.ToString();
        param.missionId = battledata.missionId.ToString();

        // SendMessage returns an object that is both the running request and its result holder.
        // Yielding on it waits for the reply, and hasError and result are read after that.
        var result = MonoSingleton<NetworkManager>.instance.SendMessage<IGetPVEMissionRewardsAPI, GetPVEMissionRewardsParameter, GetPVEMissionRewardsResult>(param);

        yield return StartCoroutine(result);

        // If the mail request fails, the gold added above stays saved and the coroutine ends
        // without claiming anything.
        if (result.hasError)
        {
            Debugger.Log("Failed to get reward mail.");

            Debug.Log(string.Format("<color={0}>get reward mail failed!</color>", "red"));
            yield break;
        }

        Debug.Log(string.Format("<color={0}>get reward mail success!</color>", "green"));

       
        // The mail is stored by its unique key before its attachments are claimed, so it is kept
        // in the profile even if the next request fails.
        UserProfile.current.gameInfo.mailInfos[result.result.mail.uniqueKey] = result.result.mail;

        UserProfileManager.instance.Save();


        // A mail with no attachments ends the process, because there is nothing to claim.
        if (result.result.mail.attachements.Count == 0)
        {
            Debugger.Log("Failed to get attachments.");

            Debug.Log(string.Format("<color={0}>no attachments</color>", "green"));
            yield break;
        }

        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_GETREWARD"));
        var api2 = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
        var param2 = new GetMailAttachmentsParameter();
        // Only the mail just received is claimed, and its key is reused below to mark it as
        // picked.
        param2.mailIds = new List<string>{result.result.mail.uniqueKey};
        var result2 = MonoSingleton<NetworkManager>.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(param2);
        var rewards = new Dictionary<string, int>();
        yield return StartCoroutine(result2);

        if (result2.hasError)
        {
            Debugger.Log("Failed to get reward.");

            Debug.Log(string.Format("<color={0}>get reward failed!</color>", "red"));
        }
        else
        {
            Debug.Log(string.Format("<color={0}>get reward success!</color>", "green"));

            // The per-item tally is built from the attachments of the mail already received,
            // summing counts when an id appears more than once.
            var rewardList = result.result.mail.attachements;
            for (var i = 0; i < rewardList.Count; i++)
            {
                var item = rewardList[i];

                if (rewards.ContainsKey(item.id))
                {
                    rewards[item.id] += item.count;
                }
                else
                {
                    rewards[item.id] = item.count;
                }
            }

            UserProfile.current.gameInfo.mailInfos[param2.mailIds[0]].picked = true;

            //Exchange rewarded symbol cards to gold if player already have them
            var gold = 0;
            Dictionary<string, int> symbols = null;
            // The helper's outputs symbols and gold are not read afterwards. The profile is
            // updated from the server's item and inventory lists instead.
            GameDataHelper.ExchangeExtraSymbolCardsWithGold(rewards, UserProfile.current.gameInfo.symbolInfos, out symbols, out gold);

            UserProfileManager.instance.UpdateItems(result2.result.items);
            UserProfileManager.instance.UpdateInventory(result2.result.inventoryItems);
            UserProfileManager.instance.Save();

            if (rewards.Count > 0)
            {
                var sb = new StringBuilder();

                sb.Append("<color=green> reward:");

                foreach (var pair in rewards)
                {
                    sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
                }

                sb.Append("</color>");
                Debug.Log(sb.ToString());
                Debugger.Log(sb.ToString());
            }

            // Server rewards are added on top of any local gold already in finalRewards, so a key
            // present in both is summed.
            if (finalRewards != null)
            {
                foreach (var pair in rewards)
                {
                    if (finalRewards.ContainsKey(pair.Key))
                    {
                        finalRewards[pair.Key] += pair.Value;
                    }
                    else
                    {
                        finalRewards[pair.Key] = pair.Value;
                    }
                }
            }
        }

        // Waits one frame before the coroutine ends.
        yield return null;
    }

    /// <summary>
    /// Called when the video gives no reward. The menu music resumes and the view-ads button is
    /// enabled again so the player can retry.
    /// </summary>
    private void OnAdsFailed()
    {
        AudioManager.Instance.PlayBGM("BGM_MainMenu");

        var dialog = dialogObj.GetComponent<UIDialogPVEWin>();
        dialog.btnViewAds.interactable = true;
    }

    /// <summary>
    /// Leaves the result dialog. This handler reads the outcome from BattleManager rather than the
    /// isWin field.
    /// </summary>
    private void OnClickContinueButton()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        updateNextChapterAndLevel(BattleManager.Instance.gameResult.isWin);

        if (BattleManager.Instance.gameResult.isWin)
        {
            var dialog = dialogObj.GetComponent<UIDialogPVEWin>();
            dialog.DestroyCharacterDisplay();
        }
        else
        {
            var dialog = dialogObj.GetComponent<UIDialogPVELose>();
            dialog.DestroyCharacterDisplay();
        }

        // Battle characters are destroyed before the unlock dialog or the story scene appears.
        MonoSingleton<LorvelinInBattle>.instance.DestroyLorvelinInBattle();

        // newDobbles and newPowers are static lists on UIDialogNewUnlocked. If either has entries,
        // the unlock dialog is shown first and continuing waits for its onAllUnlockedShown
        // callback. Otherwise continuing starts at once.
        if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
        {
			// This local shadows the field. this.dialogObj below refers to the result dialog,
			// which is destroyed once the unlock dialog is in place.
			var dialogObj = Instantiate<GameObject>(uiDialogNewUnlockedPrefab);
            dialogObj.transform.SetParent(transform, false);
            dialogObj.transform.localPosition = Vector3.zero;
            dialogObj.transform.localScale = Vector3.one;
            var dialog = dialogObj.GetComponent<UIDialogNewUnlocked>();
            dialog.onAllUnlockedShown = OnAllUnlockedShown;

            if (this.dialogObj != null)
            {
                Destroy(this.dialogObj);
            }
        }
        else
        {
            if (dialogObj != null)
            {
                Destroy(dialogObj);
            }            

            StartCoroutine(DelayOnClickContinue());
        }
    }

    /// <summary>
    /// Moves the static level-page position on after a win. Example: at level 10 of a 10-level
    /// chapter 2, it moves to chapter 3 level 1, or stays on chapter 2 at level 1 if chapter 2 is
    /// the last. At level 4 it moves to level 5. A loss changes nothing.
    /// </summary>
    private void updateNextChapterAndLevel(bool isWin)
    {
        if(isWin)
        {
            // Level count is read from the current chapter's list; the chapter index is 1-based.
            if (UIControlLevelPage._currentLevelIndex >= PVEDataManager.instance.chapterList[UIControlLevelPage._currentChapterIndex - 1].Count)
            {
                if (UIControlLevelPage._currentChapterIndex == PVEDataManager.instance.chapterList.Count)
                {
                    UIControlLevelPage._currentChapterIndex = PVEDataManager.instance.chapterList.Count;
                }
                else
                {
                    UIControlLevelPage._currentChapterIndex++;
                }
                UIControlLevelPage._currentLevelIndex = 1;
            }
            else
            {
                UIControlLevelPage._currentLevelIndex++;
            }

        }
    }

    /// <summary>
    /// Callback from the unlock dialog once every unlock has been shown. It resumes the same path
    /// the no-unlock case takes.
    /// </summary>
    private void OnAllUnlockedShown()
    {
        StartCoroutine(DelayOnClickContinue());
    }

    /// <summary>
    /// Finishes the exit to the story scene. An outro plays only after a win and when the mode has
    /// a story controller, and the loop waits one frame at a time while it is still playing.
    /// </summary>
    private IEnumerator DelayOnClickContinue()
    {
        if(BattleManager.Instance.currentGameModeEntity.storyController != null && isWin)
        {
            BattleManager.Instance.currentGameModeEntity.PlayOutroStory();
        }

        while (BattleManager.Instance.currentGameModeEntity.storyController != null && BattleManager.Instance.currentGameModeEntity.storyController.OutroStoryState == StoryController.EStoryState.playing){
            yield return 0;
        }
        
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.STORY;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen((isWin ? AnalyticsLogger.EScreenType.DIALOG_PVE_WIN: AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE), AnalyticsLogger.EScreenType.STORY, AnalyticsLogger.ENavActionType.CLICK_BUTTON);       
        // The level-completed tutorial fires after a win, or after a loss on a mission that
        // already has at least one star recorded.
        if (isWin || UserProfile.current.gameInfo.pveProgressInfos[BattleManager.Instance.battleData.missionId].starRecord > 0)
        {
            MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PVELevelCompletedTutorialTrigger), BattleManager.Instance.battleData.missionId);
        }
        // The battle session is hidden and the story scene and player info bar are shown. This
        // menu is deactivated last.
        MonoSingleton<GameManager>.instance.battleSession.SetActive(false);
        MonoSingleton<GameManager>.instance.uisceneStory.SetActive(true);
        MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.gameObject.SetActive(true);        

        if(BattleManager.Instance.battleData.level == PVEDataManager.instance.chapterList[BattleManager.Instance.battleData.chapter - 1].Count && isWin)
        {
        }

        gameObject.SetActive(false);
    }
}
