/*
 * Runs the story screen, which switches between a level page and a chapter page on dispatched
 * events and claims chapter treasure boxes. A claim runs as a coroutine chain: a loading overlay
 * is shown, the server grants the box as a mail, the local chapter reward record is updated and
 * saved, and the mail's attachments are claimed. The attachments are then totalled by item id and
 * merged into a dictionary owned by the caller, and an open-box dialog is shown only when that
 * dictionary is not empty. Unlock events raised while the profile takes in the new items are
 * collected for the new-unlock dialog.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Lorvelin.Net;

public class UISceneStory : UIViewControlBase
{
    [SerializeField]
    private UIControlLevelPage _levelPage;
    [SerializeField]
    private UIControlChapterPage _chapterPage;

    public GameObject goCharacterContainer;
    
    /// <summary>
    /// The listeners added here are removed in OnDestroy, so the two methods must stay paired.
    /// </summary>
    void Start()
    {
        EventDispatcher.Instance.RegistEventListener("SwitchToChapter", SwitchToChapter);
        EventDispatcher.Instance.RegistEventListener("SwitchToLevel", SwitchToLevel);
    }

    /// <summary>
    /// Each time the screen is enabled it opens on the level page, whichever page was showing
    /// before.
    /// </summary>
    void OnEnable()
    {
        _levelPage.gameObject.SetActive(true);
        _chapterPage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the level page is refreshed on resume. A visible chapter page is left as it is.
    /// </summary>
    public override void OnResume()
    {
        if (_levelPage.gameObject.activeSelf)
        {
            _levelPage.OnResume();
            EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInFooter", 1);
        }
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveEventListener("SwitchToChapter", SwitchToChapter);
        EventDispatcher.Instance.RemoveEventListener("SwitchToLevel", SwitchToLevel);
    }

    void SwitchToChapter(EventBase eb)
    {
        // The event value carries the chapter index.
        int chapterIndex = Convert.ToInt32(eb.eventValue);
        _chapterPage._currentChapterIndex = chapterIndex;
        _levelPage.gameObject.SetActive(false);
        _chapterPage.gameObject.SetActive(true);
    }

    void SwitchToLevel(EventBase eb)
    {
        // The level page's chapter and level state is static. Moving to a different chapter resets
        // the level to 1, for example going from chapter 2 to chapter 3. Coming back to the same
        // chapter keeps the current level.
        UIControlLevelPage._isGoToLatestLevel = false;
        int chapterIndex = Convert.ToInt32(eb.eventValue);
        if (chapterIndex != UIControlLevelPage._currentChapterIndex)
        {
            UIControlLevelPage._currentLevelIndex = 1;
        }

        UIControlLevelPage._currentChapterIndex = chapterIndex;
        _levelPage.gameObject.SetActive(true);
        _chapterPage.gameObject.SetActive(false);
    }

    #region Open box

    /// <summary>
    /// Gets the treasure box.
    /// </summary>
    /// <param name="boxID">Box ID.</param>
    public void GetTreasureBox(int chapterIndex, string boxID, bool fromLevelPage = true)
    {
        // When offline, only the offline check runs and no claim is attempted.
        if (NetworkManager.instance.offline)
        {
            StartCoroutine(NetworkManager.instance.OfflineCheck());
            return;
        }

        StartCoroutine(GetTreasureBoxProcess(chapterIndex, boxID, fromLevelPage));
    }

    /// <summary>
    /// Owns the loading overlay and the result UI, and leaves the network work to the inner
    /// GetTreasureBox coroutine, which fills rewards.
    /// </summary>
    IEnumerator GetTreasureBoxProcess(int chapter, string boxID, bool fromLevelPage)
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.message = LocalizationManager.Get("LOC_NOT_GETREWARD");

        Dictionary<string, int> rewards = new Dictionary<string, int>();
        yield return StartCoroutine(GetTreasureBox(chapter, boxID, rewards));

        // The overlay is hidden after success and failure alike. On failure rewards stays empty,
        // so no dialog opens.
        LoadingManager.instance.HideLoading();

        // Refreshes whichever page started the claim. Only the level page needs the box id.
        if (fromLevelPage)
        {
            _levelPage.UpdateTreasureBox(boxID);
        }
        else
        {
            _chapterPage.UpdateTreasureBox();
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("<color=green>");
        foreach (var pair in rewards)
        {
            sb.AppendFormat("{0} x {1} ", pair.Key, pair.Value);
        }
        sb.Append("</color>");
        Debug.Log(sb.ToString());

        if (rewards.Count > 0)
        {
            GameObject go = Resources.Load<GameObject>("UISceneOpenBox");
            UISceneOpenBox uiOpenBox = GameObject.Instantiate(go).GetComponent<UISceneOpenBox>();
            uiOpenBox.GetComponent<RectTransform>().SetParent(GameManager.instance.dialogContainer.transform, false);
            // Places the dialog first among the container's children, so later siblings draw over
            // it.
            uiOpenBox.GetComponent<RectTransform>().SetAsFirstSibling();
            uiOpenBox.gameObject.SetActive(true);
            uiOpenBox.BoxType = UISceneOpenBox.EBoxType.PVEBox;

            int boxType = 1;
            // The box type comes from the last character of boxID, so "box3" gives 3. If that
            // character is not a digit, TryParse sets boxType to 0, not 1.
            int.TryParse(boxID.Substring(boxID.Length - 1, 1), out boxType);
            uiOpenBox.Init(rewards, (UIControlBox.EBoxType)boxType);

            UIContextManager.instance.TopScreenType = AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.STORY, AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        }
    }

    /// <summary>
    /// Makes two server calls in order, the chapter reward and then the mail attachments. Each one
    /// stops the claim on error, leaving finalRewards untouched.
    /// </summary>
    IEnumerator GetTreasureBox(int chapter, string boxID, Dictionary<string, int> finalRewards)
    {
        // GetPVEChapterReward
        PVEChapterRewardRecordInfo rewardRecord = null;
        var gecApi = NetAPI.GetAPI<IGetPVEChapterRewardsAPI>();
        var gecParam = new GetPVEChapterRewardsParameter();
        gecParam.chapterId = chapter.ToString();
        gecParam.boxId = boxID;
        var gecResult = gecApi.Execute(gecParam);
        yield return StartCoroutine(gecResult);

        // not get mail
        if (gecResult.hasError)
        {
            Debug.Log(string.Format("<color=red>get reward mail failed!</color>"));

            // Only network errors offer a retry. Any other error ends the claim silently.
            if (gecResult.error.code == ErrorCode.NetworkError)
            {
                var mb = MessageBox.Show(LocalizationManager.Get("LOC_ERRMES_TITLE"), LocalizationManager.Get("LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY"), MBButtonStyle.OneButton, LocalizationManager.Get("LOC_RETRY"));
                mb.onResult = (box, btnId) =>
                {
                    // The retry restarts the claim through the public overload, refreshing the
                    // page that is currently showing.
                    GetTreasureBox(chapter, boxID, _levelPage.gameObject.activeSelf);
                };
            }

            yield break;
        }

        Debug.Log(string.Format("<color=green>get reward mail success!</color>"));

        // Dictionary.Add throws if this mail key is already stored.
        UserProfile.current.gameInfo.mailInfos.Add(gecResult.result.mail.uniqueKey, gecResult.result.mail);
        // Adds the box to the chapter's existing record, or creates the record. The times come
        // from the server response in both cases.
        if (UserProfile.current.gameInfo.pveChapterRewardRecords.TryGetValue(chapter, out rewardRecord))
        {
            rewardRecord.isCoolDownTrigger = gecResult.result.isCoolDownTrigger;
            rewardRecord.nextPickTime = gecResult.result.nextRefreshTime;
            rewardRecord.lastPickTime = gecResult.result.serverTime;

            BoxRewardInfo boxRewardInfo = new BoxRewardInfo();
            boxRewardInfo.boxId = boxID;
            boxRewardInfo.lastPickTime = gecResult.result.serverTime;
            rewardRecord.boxRewardList.Add(boxRewardInfo);
        }
        else
        {
            rewardRecord = new PVEChapterRewardRecordInfo();
            rewardRecord.isCoolDownTrigger = gecResult.result.isCoolDownTrigger;
            rewardRecord.nextPickTime = gecResult.result.nextRefreshTime;
            rewardRecord.lastPickTime = gecResult.result.serverTime;
            rewardRecord.chapterId = chapter;
            BoxRewardInfo boxRewardInfo = new BoxRewardInfo();
            boxRewardInfo.boxId = boxID;
            boxRewardInfo.lastPickTime = gecResult.result.serverTime;
            rewardRecord.boxRewardList.Add(boxRewardInfo);
            UserProfile.current.gameInfo.pveChapterRewardRecords.Add(chapter, rewardRecord);
        }
        // Saves the record before the attachments are claimed, so the box stays recorded even if
        // the next call fails.
        UserProfileManager.instance.Save();

        // A mail without attachments ends the claim with finalRewards empty, so no open-box dialog
        // appears.
        if (gecResult.result.mail.attachements.Count == 0)
        {
            Debug.Log(string.Format("<color=green>no attachments</color>"));
            yield break;
        }

        // 领取解锁奖励
        var gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
        var gmaParam = new GetMailAttachmentsParameter();
        gmaParam.mailIds = new List<string> { gecResult.result.mail.uniqueKey };
        var gmaResult = gmaApi.Execute(gmaParam);
        Dictionary<string, int> rewards = new Dictionary<string, int>();
        yield return StartCoroutine(gmaResult);

        if (gmaResult.hasError)
        {
            Debug.Log(string.Format("<color=red>get reward failed!</color>"));
            yield break;
        }

        Debug.Log(string.Format("<color=green>get reward success!</color>"));

        // The totals are built from the chapter mail's attachment list and summed per id, so two
        // "A" entries of 2 and 3 give A = 5.
        List<ItemInfo> rewardList = gecResult.result.mail.attachements;
        for (int i = 0; i < rewardList.Count; i++)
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
        UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;

        int gold = 0;
        Dictionary<string, int> symbols = null;
        GameDataHelper.ExchangeExtraSymbolCardsWithGold(rewards, UserProfile.current.gameInfo.symbolInfos, out symbols, out gold); //替换多余的符号卡OF怪兽彩蛋卡

        if (rewardRecord.boxRewardList.Count == 0)
        {
            Debug.Log("from open 3 boxs");
        }

        // This must run before UpdateItems below, while the profile still holds the old gold. For
        // example, a server value of 1500 against 1200 in the profile gives goldnum = 300.
        int goldnum = 0;
        foreach (var item in gmaResult.result.items)
        {
            if (item.type == ItemType.Gold)
            {
                goldnum = item.count - UserProfile.current.gameInfo.gold;
            }
        }

        // The unlock listeners cover the profile updates and one frame after them, and are then
        // removed. Unlock events raised in that window are recorded for the new-unlock dialog.
        EventDispatcher.Instance.DispatchEvent("LorvelinChanged", "fromOpenBox");
        EventDispatcher.Instance.RegistEventListener("LorvelinUnlocked", OnLorvelinUnlocked);
        EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);

        UserProfileManager.instance.UpdateItems(gmaResult.result.items);
        UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
        UserProfileManager.instance.Save();//OPEN BOX UPDATE DATAT

        yield return null;

        EventDispatcher.Instance.RemoveEventListener("LorvelinUnlocked", OnLorvelinUnlocked);
        EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);

        if (rewards.Count > 0)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<color=green> reward:");
            
            // Loops over a copy, because the loop may add an "SC" key to rewards and changing a
            // dictionary while enumerating it throws.
            List<KeyValuePair<string, int>> rewardslist = new List<KeyValuePair<string, int>>(rewards);

            if (goldnum > 0)
            {
                for (int i = 0; i < rewardslist.Count; i++)
                {
                    var item = rewardslist[i];

                    // The check ignores case. When gold was gained, any "gacha_gold" reward adds
                    // the gold difference under "SC", for example "SC" = 300.
                    if (item.Key.ToLower().StartsWith("gacha_gold"))
                    {
                        rewards["SC"] = goldnum;
                    }
                    sb.AppendFormat("{0} x {1} ", rewardslist[i].Key, rewardslist[i].Value);
                }
            }
            sb.Append("</color>");
            Debug.Log(sb.ToString());
        }

        // 存刷新过的返回值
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

    void OnLorvelinUnlocked(EventBase eb)
    {
        // Each unlocked id is added once, and repeated events are ignored.
        if (!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
        {
            UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
        }
    }

    void OnPowerUnlocked(EventBase eb)
    {
        // Same rule for powers: an id already in the list is not added again.
        if (!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue))
        {
            UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
        }
    }
    #endregion
}
