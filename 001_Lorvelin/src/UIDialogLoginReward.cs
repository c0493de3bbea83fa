/*
 * Shows the seven-day login-reward dialog at startup and claims the day's reward. Start first
 * decides whether the dialog appears at all: the game must be online, the reward not yet taken,
 * and the tutorial steps done. It then fills one column per day of the current week from
 * LoginRewardDataManager, which must already be loaded. The claim button runs GetLoginReward,
 * which asks the server for a reward mail and then for that mail's attachments, updates and saves
 * the profile, and switches the day's column to its claimed look. On the seventh day of a week it
 * also opens the box-opening scene; any network error closes the dialog and returns analytics to
 * the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorvelin.Net;
using System;
using System.Collections.Generic;
using System.Collections;

public class UIDialogLoginReward : MonoBehaviour {
    [SerializeField]
    GameObject uiLoginRewardItemPrefab;
    [SerializeField]
    Transform[] rewardLists;

    [SerializeField]
    private Button btnGetReward;

    [SerializeField]
    private Button btnOk;

    [SerializeField]
    private GameObject rootObj;

    [SerializeField]
    private Sprite sprTitle;
    [SerializeField]
    private Sprite sprHighlightTitle;

    /// <summary>
    /// Absolute login day from the profile, counting from 1.
    /// </summary>
    private int dayIndex;

    private bool hasGotReward;
	
    // Use this for initialization
    private IEnumerator Start () {
        if(MonoSingleton<NetworkManager>.instance.offline)
        {
            gameObject.SetActive(false);
            yield break;
        }
        dayIndex = UserProfile.current.gameInfo.loginRewardInfo.dayIndex;
        // The reward counts as taken while the server's next-claim time is still in the future.
        hasGotReward = UserProfile.current.gameInfo.loginRewardInfo.nextGetRewardTimestamp > TimeManager.instance.serverStampMilliseconds;

        if(hasGotReward)
        {
            gameObject.SetActive(false);
            yield break;
        }

        // 先隐藏主菜单的ui，以免产生一闪而过的效果
        rootObj.SetActive(false);

        // Waits one frame with the main menu hidden before the tutorial checks run.
        yield return null;

        // The dialog stays hidden and the main menu is restored while stage 1016 is locked or
        // tutorial 16 is unfinished. The same happens while stage 1018 or 1031 is unlocked but its
        // tutorial (17 or 30) is unfinished.
        if(UserProfile.current.gameInfo.pveProgressInfos[1016].locked
            || !TutorialProgressRecorder.IsTutorialCompleted(16)
            || (!UserProfile.current.gameInfo.pveProgressInfos[1018].locked && !TutorialProgressRecorder.IsTutorialCompleted(17))
            || (!UserProfile.current.gameInfo.pveProgressInfos[1031].locked && !TutorialProgressRecorder.IsTutorialCompleted(30)))
        {
            gameObject.SetActive(false);
            rootObj.SetActive(true);
            yield break;
        } else
        {
            // 在新手引导阶段，不显示登录奖励，直到主界面不显示新手引导的指示性ui
            rootObj.SetActive(true);
        }

        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_LOGIN_REWARD;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.DIALOG_LOGIN_REWARD, AnalyticsLogger.ENavActionType.BOOT_GAME);

        // First absolute day of the current week. For example, dayIndex 10 gives (9 / 7) * 7 = 7,
        // so the columns show days 8 to 14 and column 3 is today; dayIndex 7 gives 0, so the
        // columns show days 1 to 7.
        int weekStartIndex = (dayIndex - 1) / 7 * 7;

        // Past this point hasGotReward is always false, so today's column is highlighted and only
        // earlier days start ticked.
        for(int i = 1; i <= 7; ++i)
        {
            // The label shows the position in the week (1 to 7), not the absolute day.
            rewardLists[i -1].transform.parent.FindChild("Day").GetComponent<Text>().text = string.Format(LocalizationManager.Get("LOC_DAY"), i);
            rewardLists[i - 1].transform.parent.FindChild("ImgTitle").GetComponent<Image>().sprite = (weekStartIndex + i == dayIndex && !hasGotReward) ? sprHighlightTitle : sprTitle;
            rewardLists[i - 1].transform.parent.FindChild("SunShineMask").gameObject.SetActive(weekStartIndex + i == dayIndex && !hasGotReward);
            // Throws if any day of this week has no configured rewards.
            List<LoginRewardDataManager.LoginReward> rewardList = LoginRewardDataManager.GetLoginReward(weekStartIndex + i);
            
            foreach (LoginRewardDataManager.LoginReward reward in rewardList)
            {
                GameObject loginRewardItem = Instantiate(uiLoginRewardItemPrefab);
                loginRewardItem.transform.SetParent(rewardLists[i - 1]);
                loginRewardItem.transform.localScale = Vector3.one;
                loginRewardItem.transform.localPosition = Vector3.zero;
                UILoginRewardItem uiLoginRewardItem = loginRewardItem.GetComponent<UILoginRewardItem>();
                uiLoginRewardItem.LoginReward = reward;
                uiLoginRewardItem.SetCheckState(((weekStartIndex + i) < dayIndex) || ((weekStartIndex + i) == dayIndex && hasGotReward), true);
                uiLoginRewardItem.SetGlowState(false);
            }
        }

        btnGetReward.gameObject.SetActive(!hasGotReward);
        btnGetReward.onClick.AddListener(OnClickGetReward);

        btnOk.gameObject.SetActive(hasGotReward);
        btnOk.onClick.AddListener(OnClickOk);
    }
	
	// Update is called once per frame
	void Update () {
        
    }

    void OnClickGetReward()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        StartCoroutine(GetLoginReward());
        // Disabled at once so that repeated taps cannot start a second claim while the request is
        // pending.
        btnGetReward.interactable = false;
    }

    private IEnumerator GetLoginReward()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_GETREWARD"));

        GetLoginRewardParameter param = new GetLoginRewardParameter();
        AsyncResult<GetLoginRewardParameter, GetLoginRewardResult, NetError> result =
            MonoSingleton<NetworkManager>.instance.SendMessage<IGetLoginRewardAPI, GetLoginRewardParameter, GetLoginRewardResult>(param);
        // Waits for the server reply before the result is read.
        yield return StartCoroutine(result);

        // On failure the dialog closes and nothing in the profile changes.
        if(result.hasError)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
            this.gameObject.SetActive(false);
            MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
            yield break;
        }

        // The reward arrives as a mail, which is stored and saved locally before its attachments
        // are collected.
        UserProfile.current.gameInfo.mailInfos.Add(result.result.mail.uniqueKey, result.result.mail);
        UserProfileManager.instance.Save();

        UserProfile.current.gameInfo.loginRewardInfo.nextGetRewardTimestamp = result.result.nextGetLoginRewardTimestamp;

        string mailId = result.result.mail.uniqueKey;
        GetMailAttachmentsParameter getMailAttachmentParam = new GetMailAttachmentsParameter();
        getMailAttachmentParam.mailIds.Add(mailId);
        AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> getMailAttachmentResult =
            MonoSingleton<NetworkManager>.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(getMailAttachmentParam);
        yield return StartCoroutine(getMailAttachmentResult);

        if(getMailAttachmentResult.hasError)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
            this.gameObject.SetActive(false);
            MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
            yield break;
        }

        UserProfile.current.gameInfo.mailInfos[mailId].picked = true;

        // These listeners are active only while items and inventory are updated, so any unlock
        // events dispatched during those calls are collected into UIDialogNewUnlocked's lists.
        EventDispatcher.Instance.RegistEventListener("LorvelinUnlocked", OnLorvelinUnlocked);
        EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);

        UserProfileManager.instance.UpdateItems(getMailAttachmentResult.result.items);
        UserProfileManager.instance.UpdateInventory(getMailAttachmentResult.result.inventoryItems);
        UserProfileManager.instance.Save();

        EventDispatcher.Instance.RemoveEventListener("LorvelinUnlocked", OnLorvelinUnlocked);
        EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);

        MonoSingleton<LoadingManager>.instance.HideLoading();

        btnGetReward.gameObject.SetActive(false);
        btnOk.gameObject.SetActive(true);

        // Today's column within the week, matching the column Start highlighted. For example,
        // dayIndex 14 gives 13 % 7 + 1 = 7, and dayIndex 8 gives 1.
        int dayInWeek = (dayIndex - 1) % 7 + 1;

        // 高亮效果的处理
        rewardLists[dayInWeek - 1].transform.parent.FindChild("ImgTitle").GetComponent<Image>().sprite = sprTitle;
        rewardLists[dayInWeek - 1].transform.parent.FindChild("SunShineMask").gameObject.SetActive(false);

        for (int i = 0; i< rewardLists[dayInWeek - 1].childCount; ++i)
        {
            var tf = rewardLists[dayInWeek - 1].GetChild(i);
            // Not instant, so each item's Update fades the tick in.
            tf.GetComponent<UILoginRewardItem>().SetCheckState(true, false);
            tf.GetComponent<UILoginRewardItem>().SetGlowState(false);
        }

        // 如果是一周中的最后一天，则会有一个宝箱
        if(dayInWeek == 7)
        {
            // The day's box is the first reward whose id starts with Bx.
            LoginRewardDataManager.LoginReward reward =
                LoginRewardDataManager.GetLoginReward(dayIndex).Find(r => r.ItemId.StartsWith("Bx"));
            var boxID = reward.ItemId;
            Dictionary<string, int> boxItems = new Dictionary<string, int>();
            // Sums the counts per item id across the attachments, leaving gems out; if only gems
            // arrived, no box scene opens.
            foreach (var ii in getMailAttachmentResult.result.inventoryItems)
	        {
                if(ItemTypeUtilty.GetType(ii.id) == ItemType.Gem)
                    continue;
		        if(!boxItems.ContainsKey(ii.id))
                {
                    boxItems.Add(ii.id, ii.count);
                }
                else
                {
                    boxItems[ii.id] += ii.count;
                }
	        }

            if(boxItems.Count > 0)
            {
                // The box scene is parented under the game's dialog container and moved last, so
                // it draws above this dialog.
                GameObject go = Resources.Load<GameObject>("UISceneOpenBox");
                UISceneOpenBox uiOpenBox = Instantiate(go).GetComponent<UISceneOpenBox>();
                uiOpenBox.GetComponent<RectTransform>().SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
                uiOpenBox.GetComponent<RectTransform>().SetAsLastSibling();
                uiOpenBox.gameObject.SetActive(true);

                uiOpenBox.BoxType = UISceneOpenBox.EBoxType.DailyRewardBox;
                int colorID = 1;
                // The last character of the box id, read as a number, picks the box colour.
                int.TryParse(boxID.Substring(boxID.Length - 1, 1), out colorID);
                uiOpenBox.Init(boxItems, (UIControlBox.EBoxType)colorID);
                MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX;
                MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU,
                    AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX,
                    AnalyticsLogger.ENavActionType.BOOT_GAME);
            }
        }

        yield break;
    }

    void OnLorvelinUnlocked(EventBase eb)
    {
        // Adds the event's value, which must be a string, to the list of newly unlocked entries,
        // once only.
        if (!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
            UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
    }

    void OnPowerUnlocked(EventBase eb)
    {
        if (!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue))
            UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
    }

    /// <summary>
    /// Closes the dialog after a claim and records the return to the main menu.
    /// </summary>
    void OnClickOk()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        gameObject.SetActive(false);
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
    }
}
