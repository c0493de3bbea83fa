/*
 * Drives the daily solo event detail screen. OnEnable starts InitProcess, which triggers the
 * controller's InitDailySoloInfo and polls every frame until dataState is READY_TO_SHOW. If that
 * state is never reached, the loading screen stays up. Init then fills the layout: rule text,
 * countdown, own score, one reward cell per rank bracket, the player's portrait in the matching
 * bracket, and the score rows. It also prepares the footer from the day's mission battle. The
 * battle data cached by InitFooter is what the footer OK button later passes to StartBattle, which
 * switches to the battle session and starts the game mode the battle's limits call for.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;

public class UISceneEventDailySolo : UIViewControlBase
{
    [Header("LayoutTitle")]
    [SerializeField]
    private Button _btnLeaderBoard;
    [SerializeField]
    private Button _btnEnter;
    [SerializeField]
    private Button _btnReturn;
    [SerializeField]
    private Text _txtRuleOfTheDay;
    [SerializeField]
    private Text _txtDescrition;
    [SerializeField]
    private Text _txtEndTimeleft;
    [SerializeField]
    private Text _txtOwnScore;

    [Header("LayoutReward")]
    [SerializeField]
    private List<Text> _txtTopTitle;
    [SerializeField]
    private List<Text> _txtScoreToBeat;
    [SerializeField]
    List<UIRewardCell> _rewardCellList;
    [SerializeField]
    List<RectTransform> _rtfGoalContents;
    [SerializeField]
    private Image _ImgUserPortrait;


    [Header("LayoutBottom")]
    [SerializeField]
    private UIControlFooter _uiFooter;

    /// <summary>
    /// Seconds left until the controller's next daily solo time. It is set in InitLayout and
    /// reduced each frame while eventState is Cooling.
    /// </summary>
    private float _leftTimeS;
    EEventState eventState;
    /// <summary>
    /// Battle of the current slot's mission, found in InitFooter and used when the footer OK button
    /// is pressed.
    /// </summary>
    BattleData _battledata;
    /// <summary>
    /// Makes sure box click listeners and hint markers are added to the reward cells only once,
    /// however often InitLayout runs.
    /// </summary>
    bool _hasRegisterBoxClick = false;

    private const string GO_HINT = "MessageHint";
    private const string DIALOG_REWARDBOX = "UIDialogRewardBox";
    /// <summary>
    /// Number of score rows on the screen. The filler loop in InitLayout writes rows up to this
    /// count.
    /// </summary>
    private const int REWARD_NUM = 5;
    /// <summary>
    /// Local position given to the portrait under whichever goal row it is parented to.
    /// </summary>
    Vector3 POS_USER_RANK = new Vector3(358, 0, 0);

    private void OnEnable()
    {
        _uiFooter.FightBtnRefresh(false);
        _uiFooter.SetLorvelinAndPowerActivate(false);
        StartCoroutine(InitProcess());
    }
    private void OnDisable()
    {

    }
    private void Start()
    {
        // Registered once in Start. OnEnable only restarts loading, so handlers are not added
        // again on each enable.
        _uiFooter.OnClickReturn += OnClickReturn;
        _uiFooter.OnClickOK += OnClickFooterOK;
        _btnLeaderBoard.onClick.AddListener(OnClickLeaderBoard);
        _btnReturn.onClick.AddListener(OnClickReturn);
    }
    private void Update()
    {
        UpdateTimeLeft();
    }
    IEnumerator InitProcess()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_EVENTINFO"));

        // Started but not awaited. Readiness is detected by polling dataState in the loop below.
        StartCoroutine(MonoSingleton<DailySoloEventController>.instance.InitDailySoloInfo());
        while (MonoSingleton<DailySoloEventController>.instance.dataState != EDataState.READY_TO_SHOW)
        {
            yield return null;
        }
        // Init runs before HideLoading, so the layout is filled while the loading screen still
        // covers it.
        Init();
        MonoSingleton<LoadingManager>.instance.HideLoading();
        yield break;
    }
    private void Init()
    {
        InitLayout();
        InitFooter();

    }
    private void InitFooter()
    {
        DailySoloTemplateInfo missioninfo = null;
        // Reset first. If either the mission or its battle lookup fails, _battledata stays null
        // and the fight button is not refreshed.
        _battledata = null;
        if (EventDataManager.instance.TryGetDailySoloMission(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out missioninfo)
            && EventDataManager.instance.TryGetBattleData(missioninfo.battleId, out _battledata))
        {
            _uiFooter.FightBtnRefresh(true);
            _uiFooter.Init(_battledata);
        }
    }

    private void InitLayout()
    {
        List<int> ranks = null;
        DailySoloRewardTemplateInfo DailySoloRewardTemplateInfo = null;
        if (EventDataManager.instance.TryGetDailySoloRewardInfo(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out DailySoloRewardTemplateInfo))
        {
            ranks = DailySoloRewardTemplateInfo.ranks;
        }

        DailySoloTemplateInfo missionInfo = null;
        if (EventDataManager.instance.TryGetDailySoloMission(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out missionInfo))
        {
            _txtRuleOfTheDay.text = LocalizationManager.Get(missionInfo.displayName);
            _txtDescrition.text = LocalizationManager.Get(missionInfo.description);
        }


        // Milliseconds to the next slot converted to seconds. For example, 3600000 gives 3600.0.
        long nextTime = MonoSingleton<DailySoloEventController>.instance.dailySoloNextTime - TimeManager.instance.serverStampMilliseconds;
        float left = (float)(nextTime / 1000d);
        _leftTimeS = left;
        _txtEndTimeleft.text = string.Format("{0}", CooldownNumFormatToTime((int)_leftTimeS));
        eventState = EEventState.Cooling;

        // A score of zero or below is shown as 0.
        int ownScore = MonoSingleton<DailySoloEventController>.instance.dailySoloOwnRankInfo.score > 0 ? MonoSingleton<DailySoloEventController>.instance.dailySoloOwnRankInfo.score : 0;
        _txtOwnScore.text = string.Format("{0}", ownScore);
        // Without reward ranks, the method stops here, so reward cells, score rows and box
        // listeners are left untouched.
        if (ranks == null)
        {
            return;
        }

        for (int index = 0; index < ranks.Count; index++)
        {
            List<ItemInfo> items = null;
            if (EventDataManager.instance.TryGetDailSoloRewardItems(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, ranks[index], out items))
            {
                StringBuilder sb = new StringBuilder();
                foreach (ItemInfo item in items)
                {
                    sb.AppendFormat("{0} x {1} ", item.id, item.count);
                }
                // Reward cell index follows rank index, so _rewardCellList needs at least
                // ranks.Count entries. Only the first item of each bracket is displayed.
                _rewardCellList[index].SetData(items[0]);
            }

            // A player with no positive score has the portrait hidden. Otherwise it is shown with
            // the profile icon, or the default portrait if that asset is not found.
            if (MonoSingleton<DailySoloEventController>.instance.dailySoloOwnRankInfo.score > 0)
            {
                _ImgUserPortrait.rectTransform.gameObject.SetActive(true);
                _ImgUserPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId)
                                          ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
                // Bracket 0 matches only its exact rank. Bracket i holds ranks above ranks[i-1] up
                // to ranks[i]. For example, with ranks 1, 10, 50, 100, rank 7 goes under row 1. A
                // rank past the last bracket leaves the portrait under its previous parent.
                if (index == 0)
                {
                    if (MonoSingleton<DailySoloEventController>.instance.dailySoloOwnRankInfo.rank == ranks[index])
                    {
                        _ImgUserPortrait.rectTransform.SetParent(_rtfGoalContents[index]);
                    }
                }
                else if (index > 0)
                {
                    if (MonoSingleton<DailySoloEventController>.instance.dailySoloOwnRankInfo.rank > ranks[index - 1] && MonoSingleton<DailySoloEventController>.instance.dailySoloOwnRankInfo.rank <= ranks[index])
                    {
                        _ImgUserPortrait.rectTransform.SetParent(_rtfGoalContents[index]);
                    }
                }
                // Position and scale are reset on every iteration, relative to whichever row is
                // the parent at that moment.
                _ImgUserPortrait.rectTransform.localPosition = POS_USER_RANK;
                _ImgUserPortrait.rectTransform.localScale = Vector3.one;
            }
            else
            {
                _ImgUserPortrait.rectTransform.gameObject.SetActive(false);
            }
        }
        int count = 0;
        // Fills one row per entry of dailySoloUserRanksDic, in the dictionary's enumeration order.
        foreach (var data in MonoSingleton<DailySoloEventController>.instance.dailySoloUserRanksDic)
        {
            _txtTopTitle[count].text = string.Format(LocalizationManager.Get("LOC_TOP"), data.Value.rank);
            _txtScoreToBeat[count].text = string.Format("{0}", data.Value.score);
            ++count;
        }
        // Rows with no ranking entry show their bracket's rank and a score of 0. The last row
        // (index 4) shows the previous bracket with a plus, for example "100+" when ranks[3] is
        // 100.
        for (int index = count; index < REWARD_NUM; index++)
        {
            if (index == REWARD_NUM - 1)
            {
                _txtTopTitle[index].text = string.Format(ranks[index-1]+"+");
            }
            else
            {
                _txtTopTitle[index].text = string.Format(LocalizationManager.Get("LOC_TOP"), ranks[index]);
            }
                
            _txtScoreToBeat[index].text = "0";
        }
        if (!_hasRegisterBoxClick)
        {
            _hasRegisterBoxClick = true;
            // Only cells holding a Box item get a click listener and a hint marker.
            foreach (UIRewardCell cell in _rewardCellList)
            {
                if (cell.ItemInfo != null && cell.ItemInfo.type == ItemType.Box)
                {
                    // Copied into a local so each listener captures its own cell's item. Because
                    // registration happens once, later Init calls keep the items present at that
                    // first registration.
                    ItemInfo itemInfo = cell.ItemInfo;
                    InputListener.Get(cell.ImgReward.gameObject).onPointerClick += ((object obj, PointerEventData eventdata) =>
                    {
                        OnClickBox(itemInfo);
                    });

                    GameObject hintGo = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(GO_HINT);
                    GameObject go = Instantiate(hintGo);
                    go.transform.SetParent(cell.ImgReward.gameObject.transform);
                    // The hint is made the last sibling so it draws over the reward image, offset
                    // by 20 by 20 from the image's origin.
                    go.GetComponent<RectTransform>().SetAsLastSibling();
                    go.transform.localPosition = new Vector3(20, 20, 0);
                    go.transform.localScale = Vector3.one;
                }
            }
        }
    }
    void UpdateTimeLeft()
    {
        if (eventState == EEventState.Cooling)
        {
            // Truncated to whole seconds before formatting, for example 12.9 shows as 12.
            _leftTimeS -= Time.deltaTime;
            _txtEndTimeleft.text = string.Format("{0}", CooldownNumFormatToTime((int)_leftTimeS));
        }
    }

    /// <summary>
    /// Converts whole seconds to hour, min and sec; for example, 7384 gives 2, 3 and 4. The
    /// returned text is the LOC_EVENE_ENDTIME pattern filled with those three values.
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

        resultStr = string.Format(LocalizationManager.Get("LOC_EVENE_ENDTIME"), hour, min, sec);

        return resultStr;
    }

    #region  UIInteractive
    private void OnClickLeaderBoard()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // Pushes the ranking dialog onto the UI context stack and logs EVENT_INFO to
        // EVENT_LEADERBOARD.
        MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiDialogEventRankingVC.gameObject, AnalyticsLogger.EScreenType.EVENT_LEADERBOARD);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.EVENT_INFO, AnalyticsLogger.EScreenType.EVENT_LEADERBOARD, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }
    private void StartBattle(BattleData battleData)
    {
        // Stored on BattleManager before the coroutine starts, because StartBattleProcess reads it
        // back from there for logging.
        BattleManager.Instance.battleData = battleData;
        StartCoroutine(StartBattleProcess(battleData));
    }
    private IEnumerator StartBattleProcess(BattleData battleData)
    {
        // Clears every UI context and swaps the main menu for the battle session before the
        // combatants are set up.
        MonoSingleton<UIContextManager>.instance.PopAll();
        MonoSingleton<GameManager>.instance.uisceneMainMenu.SetActive(false);
        MonoSingleton<GameManager>.instance.battleSession.SetActive(true);
        MonoSingleton<LorvelinInBattle>.instance.SetLorvelinInBattleWithChoice();
        MonoSingleton<LorvelinInBattle>.instance.SetBossInBattle(battleData);

        AnalyticsLogger logger = MonoSingleton<AnalyticsLogger>.instance;
        BattleData current = BattleManager.Instance.battleData;
        AnalyticsLogger.EMatchMode matchMode = logger.GetMatchModeByBattleData(current);
        DailySoloTemplateInfo dailyInfo = null;
        // The match-start event is logged only when the slot's mission is found. Level names look
        // like "chapter_3_level_7".
        if (EventDataManager.instance.TryGetDailySoloMission(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out dailyInfo))
        {
            string levelName = "chapter_" + current.chapter.ToString() + "_level_" + current.level;
            logger.LogMatchStartEvent(logger.GetSessionId("MatchStart"), levelName, 1, 0,
                AnalyticsLogger.ELaunchMatchMethod.DAILY_SOLO, true, matchMode,
                (int)(current.percentHave2Matchable * 100f),
                (int)(current.percentDuplicateWhenSwitch * 100f),
                (int)(current.percentRefillForDuplication * 100f),
                current.poolSize, current.upCardSymbolNum,
                current.difficultAngleMin, current.difficultAngleMax,
                (int)(current.difficultSizeMin * 100f),
                (int)(current.difficultSizeMax * 100f),
                UserProfileManager.instance.energy, current.cost,
                dailyInfo.eventId, dailyInfo.eventId);
        }

        // A time limit takes precedence over a step limit. If both are zero or below, StartGame is
        // not called.
        if (battleData.limitationTime > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.TIME_CHALLENGE, EBattleType.EVENT_DAILY_SOLO);
        }
        else if (battleData.limitationStep > 0)
        {
            BattleManager.Instance.StartGame(EGameMode.STEP_BY_STEP, EBattleType.EVENT_DAILY_SOLO);
        }
        yield break;
    }

    private void OnClickReturn()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        // Pops this screen back to the event hub and logs EVENT_INFO to EVENT.
        MonoSingleton<UIContextManager>.instance.Pop();
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.EVENT_INFO, AnalyticsLogger.EScreenType.EVENT, AnalyticsLogger.ENavActionType.CLICK_BACK);
    }
    private void OnClickFooterOK()
    {
        // Passes the battle cached by InitFooter.
        StartBattle(_battledata);
    }
    private void OnClickBox(ItemInfo info)
    {
        GameObject go = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(DIALOG_REWARDBOX);
        GameObject dialogRewardBox = Instantiate<GameObject>(go);
        // The dialog becomes the last child of the dialog container, so it draws over earlier
        // dialogs, centred at the container's origin with unit scale.
        dialogRewardBox.transform.SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform);
        dialogRewardBox.GetComponent<RectTransform>().SetAsLastSibling();
        dialogRewardBox.transform.localPosition = Vector3.zero;
        dialogRewardBox.transform.localScale = Vector3.one;
        UIDialogRewardBox dialogController = dialogRewardBox.GetComponent<UIDialogRewardBox>();
        dialogController.Init(info);
    }
    #endregion
}
