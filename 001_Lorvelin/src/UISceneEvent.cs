/*
 * Drives the event hub screen for the daily solo event. OnEnable shows the footer, selects the
 * daily solo cell and starts InitProcess. InitProcess waits for the DailySoloEventController
 * refresh, starts the countdown and shows the rank-1 reward. It then sets the footer's OK action
 * to either Enter or Claim. If the controller's time slot differs from the one last recorded, and
 * that earlier slot's reward was not taken, it records the new slot and shows a prompt dialog.
 * Update ticks the countdown each frame, and Claim plays one reward dialog per unpicked DAILYSOLO
 * mail.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UISceneEvent : UIViewControlBase
{
    /// <summary>
    /// Localization key for the text shown on the loading screen while event data is fetched.
    /// </summary>
    public const string LOC_GETEVENTDATA = "LOC_NOT_EVENTINFO";
    private const string UI_EVENT_PROMPT = "UIDialogDailySoloPrompt";
    private const string LOC_ENTER = "LOC_ENTER";
    private const string LOC_CLAIM = "LOC_CLAIM";

    [SerializeField]
    private Button _btnReturn;
    [SerializeField]
    private Button _btnEnterDailySolo;
    [SerializeField]
    private Button _btnClaim;
    [SerializeField]
    private Text _txtEndTimeleft;
    [SerializeField]
    private UIRewardCell dailySoloReward;
    [SerializeField]
    private UIControlEventCell _dailySoloCell;
    [SerializeField]
    private UIControlFooter _uiFooter;

    /// <summary>
    /// InitProcess sets this to Cooling after the refresh, and UpdateTimeLeft ticks the countdown
    /// only in that state.
    /// </summary>
    private EEventState dailySoloState;
    /// <summary>
    /// Seconds left until the controller's next daily solo time, reduced by frame time in
    /// UpdateTimeLeft.
    /// </summary>
    private float _leftTimeS;
    /// <summary>
    /// The currently highlighted event cell. OnClickEventCell moves it to _preSelectCell before
    /// replacing it.
    /// </summary>
    private UIControlEventCell _curSelectCell = null;
    private UIControlEventCell _preSelectCell = null;

    public GameObject goCharacterContainer;

    private void OnEnable()
    {
        _uiFooter.gameObject.SetActive(true);
        _uiFooter.FightBtnRefresh(false);
        _uiFooter.SetLorvelinAndPowerActivate(false);
        // The coroutine runs synchronously up to its first yield, so the loading screen is up and
        // the refresh has started before the next line runs.
        StartCoroutine(InitProcess());
        // Forces the daily solo cell to be the selected one each time the screen is enabled.
        OnClickEventCell(_dailySoloCell);
        MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.GetComponent<UIControlPlayerInfo>().RefreshPlayerInfo();
    }
    private void OnDisable()
    {

    }
    private void Start()
    {
        // These handlers are attached in Start, so they are registered once per object, not on
        // every enable.
        _dailySoloCell.onClick = OnClickEventCell;
        _uiFooter.OnClickReturn += OnClickReturn;
        _btnReturn.onClick.AddListener(OnClickReturn);
    }
    private void Update()
    {
        UpdateTimeLeft();
    }
    public override void OnPause()
    {
        base.OnPause();
        _uiFooter.gameObject.SetActive(false);
    }
    public override void OnResume()
    {
        base.OnResume();
        _uiFooter.gameObject.SetActive(true);
        // Only the footer is rebuilt on resume. InitUI is not called again, so the Enter or Claim
        // choice stays as it was.
        InitFooter();
    }

    public IEnumerator InitProcess()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get(LOC_GETEVENTDATA));
        // Waits for the whole refresh, so the time slot and next time read below are the updated
        // values.
        yield return StartCoroutine(MonoSingleton<DailySoloEventController>.instance.RefreshDailySoloInfoProcess());
        dailySoloState = EEventState.Cooling;
        MonoSingleton<LoadingManager>.instance.HideLoading();
        RefreshLayout();
        Init();

        // The prompt is considered only when the current slot differs from the slot stored under
        // "DailySoloTimeSlot".
        if (MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot != EventDataRecorder.GetLastTimeSlot("DailySoloTimeSlot"))
        {
            if (!EventDataRecorder.IsGetReward("DailySoloRewards", EventDataRecorder.GetLastTimeSlot("DailySoloTimeSlot")))
            {
                // The new slot is stored before the dialog appears, so the prompt shows once per
                // slot change.
                EventDataRecorder.SetLastTimeSlot("DailySoloTimeSlot", MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot);
                GameObject go = Resources.Load<GameObject>(UI_EVENT_PROMPT);
                UIDialogDailySoloPrompt dialog = Instantiate<GameObject>(go).GetComponent<UIDialogDailySoloPrompt>();
                dialog.GetComponent<RectTransform>().SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
                dialog.GetComponent<RectTransform>().SetAsFirstSibling();
                dialog.gameObject.SetActive(true);
                // Unity's overloaded null check becomes true once the dialog object is destroyed.
                // The coroutine stays here until then.
                while (dialog != null)
                {
                    yield return null;
                }
            }
        }
        yield break;
    }
    private void RefreshLayout()
    {
        // Milliseconds until the next slot, for example 90000 gives 90.0 seconds.
        long nextTime = MonoSingleton<DailySoloEventController>.instance.dailySoloNextTime - TimeManager.instance.serverStampMilliseconds;
        float left = (float)(nextTime / 1000d);
        _leftTimeS = left;

        List<ItemInfo> items = null;
        // Looks up the rewards for rank 1 of the current slot. Only the first item is shown.
        if (EventDataManager.instance.TryGetDailSoloRewardItems(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, 1, out items))
        {
            dailySoloReward.SetData(items[0]);
        }
    }

    public void Init()
    {
        InitUI();
        InitFooter();
    }
    public void InitUI()
    {
        bool temporaryBool = true;
        // Only DAILYSOLO mails count. Any unpicked one means Claim; with none, or only picked
        // ones, the button shows Enter.
        foreach (var mailInfoPair in UserProfile.current.gameInfo.mailInfos)
        {
            if (mailInfoPair.Value.type == (int)MailType.DAILYSOLO)
            {
                if (mailInfoPair.Value.picked)
                {
                    temporaryBool = true;
                }
                else
                {
                    temporaryBool = false;
                    break;
                }
            }
        }
        // The chosen handler replaces whatever was in the footer's OnDeleClickOk before.
        if (temporaryBool)
        {
            _uiFooter.OnDeleClickOk = OnClickDailySolo;
            _uiFooter.SetBtnText(LocalizationManager.Get(LOC_ENTER));
        }
        else
        {
            _uiFooter.OnDeleClickOk = OnClickClaim;
            _uiFooter.SetBtnText(LocalizationManager.Get(LOC_CLAIM));
        }
    }

    public void InitFooter()
    {
        _uiFooter.FightBtnRefresh(true);
        _uiFooter.Init();
        _uiFooter.InitLorvelinAndPower();
    }

    /// <summary>
    /// Splits whole seconds into hours, minutes and seconds. For example, 3725 gives hour 1, min 2
    /// and sec 5.
    /// </summary>
    string CooldownNumFormatToTime(int cooldownTime)
    {
        string resultStr = null;
        const string hourCharacter = "h ";
        const string minCharacter = "m ";
        const string secCharacter = "s";
        const int hourBase = 60 * 60;
        const int minBase = 60;

        int hour = cooldownTime / hourBase;
        int min = (cooldownTime - hour * hourBase) / minBase;
        int sec = cooldownTime - hour * hourBase - min * minBase;
        if (hour > 0)
        {
            resultStr += hour.ToString() + hourCharacter;
        }
        if (min > 0)
        {
            resultStr += min.ToString() + minCharacter;
        }
        if (sec >= 0)
        {
            resultStr += sec.ToString() + secCharacter;
        }

        // The returned text is the localized LOC_EVENE_ENDTIME pattern with hour, min and sec
        // passed as format arguments 0, 1 and 2.
        resultStr = string.Format(LocalizationManager.Get("LOC_EVENE_ENDTIME"), hour, min, sec);

        return resultStr;
    }

    void UpdateTimeLeft()
    {
        if (dailySoloState == EEventState.Cooling)
        {
            // The (int) cast below truncates toward zero, so 59.7 seconds shows as 59.
            _leftTimeS -= Time.deltaTime;
            _txtEndTimeleft.text = string.Format("{0}", CooldownNumFormatToTime((int)_leftTimeS));
        }
    }

    private void OnClickEventCell(UIControlEventCell cell)
    {
        // If the same cell is clicked twice, pre and cur are the same object: it is cleared and
        // then set again, so it stays selected.
        _preSelectCell = _curSelectCell;
        _curSelectCell = cell;
        if(_preSelectCell != null)
        {
            _preSelectCell.isSelect = false;
        }
        _curSelectCell.isSelect = true;
    }
    private void OnClickReturn()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        // Pops this screen from the UI context stack and shows the main menu again, then logs the
        // EVENT to MAIN_MENU navigation.
        MonoSingleton<UIContextManager>.instance.Pop();
        MonoSingleton<GameManager>.instance.uisceneMainMenu.SetActive(true);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.EVENT, AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.ENavActionType.CLICK_BACK);
    }
    private void OnClickClaim()
    {
        // The coroutine starts now, and the footer is switched to Enter at once. The next OK press
        // opens the daily solo screen even while reward dialogs are still showing.
        StartCoroutine(StartShowReward());
        _uiFooter.OnDeleClickOk = OnClickDailySolo;
    }
    private void OnClickDailySolo()
    {
        // Pushes the daily solo screen, logs the navigation and records EventDailySolo as the
        // current event type on the controller.
        MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uisceneEventDailySoloVC.gameObject, AnalyticsLogger.EScreenType.EVENT_INFO);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.EVENT, AnalyticsLogger.EScreenType.EVENT_INFO, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        MonoSingleton<DailySoloEventController>.instance.currEventType = ELayoutType.EventDailySolo;
    }
    IEnumerator StartShowReward()
    {
        // Each unpicked DAILYSOLO mail gets its own dialog. The next one opens only after the previous
        // dialog is destroyed.
        foreach (var mailInfoPair in UserProfile.current.gameInfo.mailInfos)
        {
            if (mailInfoPair.Value.type == (int)MailType.DAILYSOLO && !mailInfoPair.Value.picked)
            {
                // The mail content is parsed as JSON. A missing "rank" key leaves rank at -1,
                // which is still used for the reward lookup below.
                LitJson.JsonData jsonObject = LitJson.JsonMapper.ToObject(mailInfoPair.Value.content);
                int rank = -1;
                if (jsonObject.Keys.Contains("rank"))
                    rank = (int)jsonObject["rank"];

                if (jsonObject.Keys.Contains("AD"))
                {
                    string activityDesc = (string)jsonObject["AD"];
                }

                if (jsonObject.Keys.Contains("rewardIndex"))
                {
                    int rewardIndex = (int)jsonObject["rewardIndex"];
                }

                GameObject go = Resources.Load<GameObject>("UIDialogDailySoloReward");
                UIDialogDailySoloReward dialog = Instantiate<GameObject>(go).GetComponent<UIDialogDailySoloReward>();

                dialog.GetComponent<RectTransform>().SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
                dialog.GetComponent<RectTransform>().SetAsFirstSibling();
                dialog.gameObject.SetActive(true);
                List<ItemInfo> rewarditems = null;
                // If no rewards are found for this slot and rank, the dialog is still shown but is
                // not initialized. The loop still waits for it to be destroyed.
                if (EventDataManager.instance.TryGetDailSoloRewardItems(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, rank, out rewarditems))
                {
                    dialog.Init(rank, LocalizationManager.Get("LOC_EVENT_DAILYSOLO"), rewarditems);
                    dialog.InitMailInfo(mailInfoPair.Value);
                }
                while (dialog != null)
                {
                    yield return null;
                }
            }
        }
    }

    private void OnClickFriendSolo()
    {
        // Only records the friend solo layout type on the controller. No screen is pushed here.
        MonoSingleton<DailySoloEventController>.instance.currEventType = ELayoutType.EventFriendSolo;
    }
    private void OnClickMisson()
    {
        // Only records the mission layout type on the controller.
        MonoSingleton<DailySoloEventController>.instance.currEventType = ELayoutType.EventMisson;
    }
}
