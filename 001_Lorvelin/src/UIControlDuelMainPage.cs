/*
 * Drives the duel main page. On each enable it wires the footer buttons and asks PVPManager to
 * refresh duel data; when that refresh reports back, it splits the player's battles into three
 * lists and hands them to the info container. The lists are battles where the player defends,
 * battles where the player attacks, and recent finished records. Clicking a cell goes through
 * OnClickBattleCell, which tracks the selected cell and configures the footer; the footer OK
 * button then copies the player's current lineup and passive powers into the selected battle info
 * and starts the battle. Record cells can also open a result dialog whose rematch callback spends
 * energy and starts a new PVP battle, while a countdown to the next weekly reset is redrawn every
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorvelin.Net;
using UnityEngine;
using UnityEngine.UI;

public class UIControlDuelMainPage : MonoBehaviour
{
    /// <summary>
    /// Localization keys for the footer button label: record cells get the rematch text, and all
    /// other cell types get the OK text.
    /// </summary>
    private const string LOC_OK = "LOC_OK";
    private const string LOC_REMATCH = "LOC_REMATCH";

    [SerializeField] private Text _txtResetTimeLeft;
    [SerializeField] private UIControlDuelInfoContainer _uiInfoContainer;
    [SerializeField] private UIControlFooter _uiControlFooter;
    /// <summary>
    /// Section titles are toggled in RefreshDuelInfoList: past turn follows the record list, your
    /// turn the defender list, and their turn the attacker list; Awake hides them all until data
    /// arrives.
    /// </summary>
    [SerializeField] private GameObject _goPastTurnTitle;
    [SerializeField] private GameObject _goYourTurnTitle;
    [SerializeField] private GameObject _goTheirTurnTitle;

    /// <summary>
    /// Rope separators; RefreshDuelInfoList decides from the list counts which of them are visible.
    /// </summary>
    [SerializeField] private GameObject _goTopRope;
    [SerializeField] private GameObject _goPastTurnRope;
    [SerializeField] private GameObject _goTheirTurnRope;

    /// <summary>
    /// Midnight UTC of the next Monday, set by InitTime; Update counts down to it.
    /// </summary>
    private DateTime _dtWeekEd;
    /// <summary>
    /// The selected cell; OnClickBattleCell moves the selection flag from the previous cell to the
    /// new one, so at most one cell shows as selected.
    /// </summary>
    private UIControlDuelBattleCell _currSelectItem;
    private UIControlDuelBattleCell _preSelectItem;
    
    //just for ref
    private List<PVPBattleInfo> _deffenderList = new List<PVPBattleInfo>();
    /// <summary>
    /// Battles where the player is the attacker, newest start time first.
    /// </summary>
    private List<PVPBattleInfo> _attackerList = new List<PVPBattleInfo>();
    /// <summary>
    /// Finished battles, capped by DuelHistoryListMax, newest start time first.
    /// </summary>
    private List<PVPBattleInfo> _recordList = new List<PVPBattleInfo>();

    /// <summary>
    /// Hides all titles and ropes before any data exists and wires the container's click callbacks
    /// once; plain assignment replaces any earlier handler rather than adding to it.
    /// </summary>
    void Awake()
    {
        _goPastTurnTitle.SetActive(false);
        _goYourTurnTitle.SetActive(false);
        _goTheirTurnTitle.SetActive(false);
        _goTopRope.SetActive(false);
        _goTheirTurnRope.SetActive(false);
        _goPastTurnRope.SetActive(false);
        _uiInfoContainer.onClickBattleCell = OnClickBattleCell;
        _uiInfoContainer.onClickRecordView = OnClickRecordView;
    }

    /// <summary>
    /// Footer handlers are added here and removed in OnDisable, so repeated enable and disable
    /// cycles don't stack them; each enable also restarts the data refresh and the reset countdown.
    /// </summary>
    void OnEnable()
    {
        _uiControlFooter.OnClickReturn += OnClickBack;
        _uiControlFooter.OnClickOK += OnClickFooterOK;
        InitFooter();
        InitContainer();
        InitTime();
    }

    void OnDisable()
    {
        _uiControlFooter.OnClickReturn -= OnClickBack;
        _uiControlFooter.OnClickOK -= OnClickFooterOK;
        // Only the visual flag is cleared; _currSelectItem keeps its reference, so the next click
        // still treats it as the previous item and deselects it.
        if (_currSelectItem != null)
        {
            _currSelectItem.isSelect = false;
        }
    }

    void Update()
    {
        // Recomputed every frame against the current UTC time; _dtWeekEd itself only changes when
        // the page is enabled again.
        _txtResetTimeLeft.text = Datediff(_dtWeekEd, DateTime.UtcNow);
    }

    private void InitTime()
    {
        // DayOfWeek puts Sunday at 0, so it is remapped to 7 to make Monday 1 and Sunday 7, and 8
        // minus that value always lands on the following Monday. For example, Wednesday gives 3
        // and adds 5 days, Sunday gives 7 and adds 1, and Monday gives 1 and adds 7, so on a
        // Monday the target is a week away, not today.
        DateTime currDate = DateTime.UtcNow.Date;
        var dayOfWeek = (int)currDate.DayOfWeek;
        if (dayOfWeek == 0)
        {
            dayOfWeek = 7;
        }
        _dtWeekEd = currDate.AddDays(8 - dayOfWeek);
    }

    private void InitFooter()
    {
        _uiControlFooter.FightBtnRefresh(false);
        _uiControlFooter.Init(null);
        _uiControlFooter.InitLorvelinAndPower();
    }

    private void InitContainer()
    {
        // The handler is attached before RefreshDuelInfo is called, so a refresh that finishes at
        // once is still caught; OnDuelInfoListRefreshFinish detaches itself, making it one shot
        // per request.
        _uiInfoContainer.RefreshLayout();
        MonoSingleton<PVPManager>.instance.onFinishRefreshDuelInfo += OnDuelInfoListRefreshFinish;
        MonoSingleton<PVPManager>.instance.RefreshDuelInfo();
    }

    private void RefreshDuelInfoList()
    {
        Debug.Log("DuelInfoList, Updated!");
        // All three lists are cleared first because they are rebuilt from the profile data on
        // every refresh.
        _deffenderList.Clear();
        _attackerList.Clear();
        _recordList.Clear();

        string userId = UserProfile.current.account.id;
        var infoDic = UserProfile.current.gameInfo.pvpBattleInfos;
        var recordDic = UserProfile.current.gameInfo.pvpBattleRecords;
        // A battle where the player is defender goes only to the defender list and is never also
        // added as attacker; battles that name the player on neither side are skipped.
        foreach (var kvp in infoDic)
        {
            if (kvp.Value.defenderId == userId)
            {
                _deffenderList.Add(kvp.Value);
            }
            else if (kvp.Value.attackerId == userId)
            {
                _attackerList.Add(kvp.Value);
            }
        }

        // Records are ranked by end time to pick the most recent ones, taking up to count entries.
        // Count defaults to PVPDataManager.RECORD_COUNT unless the DuelHistoryListMax config value
        // overrides it; with count 0 the loop breaks at once and no records are shown.
        var recordList = recordDic.OrderByDescending(s => s.Value.endTimestamp);
        var count = PVPDataManager.RECORD_COUNT;
        GameConfig.TryGetValue<int>("DuelHistoryListMax", ref count);
        
        int i = 0;
        foreach (var temp in recordList)
        {
            if (i < count)
            {
                i++;
                _recordList.Add(temp.Value);
            }
            else
                break;
        }

        // All three lists are then ordered newest start time first. For records, this re-sorts the
        // already trimmed set, so which records are kept depends on end time but their display
        // order depends on start time.
        _deffenderList.Sort(delegate(PVPBattleInfo objX, PVPBattleInfo objY)
            { return objY.startTimestamp.CompareTo(objX.startTimestamp); });
        _attackerList.Sort(delegate(PVPBattleInfo objX, PVPBattleInfo objY)
            { return objY.startTimestamp.CompareTo(objX.startTimestamp); });
        _recordList.Sort(delegate(PVPBattleInfo objX, PVPBattleInfo objY)
            { return objY.startTimestamp.CompareTo(objX.startTimestamp); });
        // The tutorial battle is appended after sorting, so it sits at the end of the defender
        // list; clearing the flag keeps it from being added again on later refreshes.
        if (TutorialActions.isDuelTutorial)
        {
            AddTutorialBattleInfo();
            MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.GetComponent<UIControlPlayerInfo>().SetDuelPointUIShown(true);
            TutorialActions.isDuelTutorial = false;
        }

        _uiInfoContainer.RefreshRecordList(_recordList);
        _uiInfoContainer.RefreshDeffenderList(_deffenderList);
        _uiInfoContainer.RefreshAttackerList(_attackerList);


        _goPastTurnTitle.SetActive((_recordList.Count > 0));
        _goYourTurnTitle.SetActive((_deffenderList.Count > 0));
        _goTheirTurnTitle.SetActive((_attackerList.Count > 0));

        // The top rope shows if any list has entries, the their-turn rope if records or attacker
        // battles exist, and the past-turn rope only if records exist.
        _goTopRope.SetActive(_recordList.Count != 0 || _deffenderList.Count != 0 || _attackerList.Count != 0);
        _goTheirTurnRope.SetActive(_recordList.Count != 0 || _attackerList.Count != 0);
        _goPastTurnRope.SetActive(!(_recordList.Count == 0));

        // When the container built a tutorial cell, it is selected automatically, which also
        // configures the footer for it.
        if (_uiInfoContainer.uiTutorialBattleCell != null)
        {
            OnClickBattleCell(_uiInfoContainer.uiTutorialBattleCell);
        }
    }

    /// <summary>
    /// Duration makes the span non-negative, so once the reset moment passes the text counts up
    /// instead of going negative. The localized format receives days, hours and minutes as
    /// arguments 0, 1 and 2, and seconds are dropped: 2 days 5:30:59 shows as 2, 5 and 30.
    /// </summary>
    private string Datediff(DateTime datetime1, DateTime datetime2)
    {
        string dateDiff = null;
        TimeSpan temp1 = new TimeSpan(datetime1.Ticks);
        TimeSpan temp2 = new TimeSpan(datetime2.Ticks);
        TimeSpan ts3 = temp1.Subtract(temp2).Duration();

        dateDiff = string.Format(LocalizationManager.Get("LOC_DUEL_ENDTIME"), ts3.Days, ts3.Hours, ts3.Minutes);
        return dateDiff;
    }

    /// <summary>
    /// Shows the battle session, logs the navigation from the start-challenge dialog, then waits on
    /// PVPManager.StartBattle; botInfo is passed through and is null by default.
    /// </summary>
    private IEnumerator StartClickFight(PVPBattleInfo info, BotInfo botInfo = null)
    {
        MonoSingleton<GameManager>.instance.battleSession.gameObject.SetActive(true);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.DIALOG_DUEL_START_CHALLENGE, AnalyticsLogger.EScreenType.LEVEL_SCENE,
            AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        yield return StartCoroutine(MonoSingleton<PVPManager>.instance.StartBattle(info, botInfo));
    }

    /// <summary>
    /// Copies the selected cell's battle data to BattleManager, applies the player's current lineup
    /// and saved equipment, and starts the battle; the three branches differ in which info receives
    /// the lineup and how the battle is launched.
    /// </summary>
    private void OnClickFooterOK()       //決鬥戰跳轉至戰鬥畫面
    {
        BattleManager.Instance.battleData = _currSelectItem.battleData;
         if (_currSelectItem != null)
         {
         	// Tutorial cells write the lineup into the cell's own info and launch through
         	// StartTutorialBattle instead of the coroutine.
         	if (_currSelectItem.duelType == UIControlDuelBattleCell.EDuelType.Tutorial)
            {
                MonoSingleton<LorvelinInBattle>.instance.SetLorvelinInBattleWithChoice();
                MonoSingleton<LorvelinInBattle>.instance.SaveEquip();

                #region Lorvelin

                List<String> lorvelinInBattleID = null;
                lorvelinInBattleID = MonoSingleton<LorvelinInBattle>.instance.GetLorvelinInBattleID();
                #endregion

                List<String> powerStringIdList = new List<String>();

                Dictionary<string, int> pairDict = MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary;
                var listIdPower = MonoSingleton<LorvelinInBattle>.instance.GetLorvelinInBattleSkillID();

                Skill_ID_Level idLevel;
                idLevel.level = 1;

                // Each skill id is looked up at level 1, and skills missing from
                // lorvelinPowerUpDictionary or marked active are left out. Each passive one is
                // mapped back to its string key by searching lorvelinPowerDictionary values. For
                // example, ids 4 and 7, where 4 is passive and 7 active, yield a list holding only
                // the key whose value is 4.
                for (int i = 0; i < listIdPower.Count; i++)
                {
                    idLevel.id = listIdPower[i];
                    LorvelinSkillProperty skillProperty = null;
                    if (MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(idLevel,out skillProperty))
                    {
                        //if power is passive
                        if (skillProperty.skillType != LorvelinSkill.ESkillType.ACTIVE)
                        {
                            // First throws if no entry in lorvelinPowerDictionary has this numeric
                            // id.
                            var keyValue = pairDict.First(obj => obj.Value == idLevel.id);
                            string powerId = keyValue.Key;
                            powerStringIdList.Add(powerId);
                        }
                    }
                }
                
                // If the rival is the attacker, the player is the defender, so the defender side
                // is overwritten; otherwise the attacker side is. The battle from
                // AddTutorialBattleInfo has rivalId equal to attackerId, so its defender side gets
                // the lineup.
                if (_currSelectItem.info.rivalId == _currSelectItem.info.attackerId)
                {
                    _currSelectItem.info.defenderDobbles.Clear();
                    _currSelectItem.info.defenderPowers.Clear();

                    _currSelectItem.info.defenderDobbles.AddRange(lorvelinInBattleID);
                    _currSelectItem.info.defenderPowers.AddRange(powerStringIdList);

                }

                else
                {
                    _currSelectItem.info.attackerDobbles.Clear();
                    _currSelectItem.info.attackerPowers.Clear();

                    _currSelectItem.info.attackerDobbles.AddRange(lorvelinInBattleID);
                    _currSelectItem.info.attackerPowers.AddRange(powerStringIdList);
                }

                MonoSingleton<PVPManager>.instance.StartTutorialBattle(_currSelectItem.info);
            }

            else if (_currSelectItem.duelType == UIControlDuelBattleCell.EDuelType.Record)
            {
                // Record cells are rematches: the lineup goes into the info returned by
                // PVPManager.PrepareBattleInfo rather than into the cell's info, and that prepared
                // info is what the battle starts with.
                MonoSingleton<LorvelinInBattle>.instance.SetLorvelinInBattleWithChoice();
                MonoSingleton<LorvelinInBattle>.instance.SaveEquip();

                #region Lorvelin

                List<String> lorvelinInBattleID = null;
                lorvelinInBattleID = MonoSingleton<LorvelinInBattle>.instance.GetLorvelinInBattleID();
                #endregion

                List<String> powerStringIdList = new List<String>();

                Dictionary<string, int> pairDict = MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary;
                var listIdPower = MonoSingleton<LorvelinInBattle>.instance.GetLorvelinInBattleSkillID();

                Skill_ID_Level idLevel;
                idLevel.level = 1;

                for (int i = 0; i < listIdPower.Count; i++)
                {
                    idLevel.id = listIdPower[i];
                    LorvelinSkillProperty skillProperty = null;
                    if (MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(idLevel, out skillProperty))
                    {
                        //if power is passive
                        if (skillProperty.skillType != LorvelinSkill.ESkillType.ACTIVE)
                        {
                            var keyValue = pairDict.First(obj => obj.Value == idLevel.id);
                            string powerId = keyValue.Key;
                            powerStringIdList.Add(powerId);
                        }
                    }
                }

                var info = PVPManager.PrepareBattleInfo(_currSelectItem.info);
                if (info.rivalId == info.attackerId)
                {
                    info.defenderDobbles.Clear();
                    info.defenderPowers.Clear();

                    info.defenderDobbles.AddRange(lorvelinInBattleID);
                    info.defenderPowers.AddRange(powerStringIdList);

                }

                else
                {
                    info.attackerDobbles.Clear();
                    info.attackerPowers.Clear();

                    info.attackerDobbles.AddRange(lorvelinInBattleID);
                    info.attackerPowers.AddRange(powerStringIdList);
                }

                StartCoroutine(StartClickFight(info));
            }
            else
            {
                // Any other cell type writes the lineup into the cell's own info and starts it
                // through StartClickFight.
                MonoSingleton<LorvelinInBattle>.instance.SetLorvelinInBattleWithChoice();
                MonoSingleton<LorvelinInBattle>.instance.SaveEquip();

                #region Lorvelin

                List<String> lorvelinInBattleID = null;
                lorvelinInBattleID = MonoSingleton<LorvelinInBattle>.instance.GetLorvelinInBattleID();
                #endregion

                List<String> powerStringIdList = new List<String>();

                Dictionary<string, int> pairDict = MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary;
                var listIdPower = MonoSingleton<LorvelinInBattle>.instance.GetLorvelinInBattleSkillID();

                Skill_ID_Level idLevel;
                idLevel.level = 1;

                for (int i = 0; i < listIdPower.Count; i++)
                {
                    idLevel.id = listIdPower[i];
                    LorvelinSkillProperty skillProperty = null;
                    if (MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(idLevel, out skillProperty))
                    {
                        //if power is passive
                        if (skillProperty.skillType != LorvelinSkill.ESkillType.ACTIVE)
                        {
                            var keyValue = pairDict.First(obj => obj.Value == idLevel.id);
                            string powerId = keyValue.Key;
                            powerStringIdList.Add(powerId);
                        }
                    }
                }

                if (_currSelectItem.info.rivalId == _currSelectItem.info.attackerId)
                {
                    _currSelectItem.info.defenderDobbles.Clear();
                    _currSelectItem.info.defenderPowers.Clear();

                    _currSelectItem.info.defenderDobbles.AddRange(lorvelinInBattleID);
                    _currSelectItem.info.defenderPowers.AddRange(powerStringIdList);

                }

                else
                {
                    _currSelectItem.info.attackerDobbles.Clear();
                    _currSelectItem.info.attackerPowers.Clear();

                    _currSelectItem.info.attackerDobbles.AddRange(lorvelinInBattleID);
                    _currSelectItem.info.attackerPowers.AddRange(powerStringIdList);
                }

                StartCoroutine(StartClickFight(_currSelectItem.info));
            }
         }
    }

    /// <summary>
    /// Returns to the main menu by activating it and hiding the duel scene, then records the top
    /// screen type and logs the back navigation.
    /// </summary>
    private void OnClickBack()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);
        Debug.Log("OnClickBack");
        MonoSingleton<GameManager>.instance.uisceneMainMenu.SetActive(true);
        MonoSingleton<GameManager>.instance.uisceneDuel.gameObject.SetActive(false);
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.DUEL, AnalyticsLogger.EScreenType.MAIN_MENU,
            AnalyticsLogger.ENavActionType.CLICK_BACK);
    }

    /// <summary>
    /// Clicking the already selected cell sets its flag false and then true again, so it stays
    /// selected.
    /// </summary>
    private void OnClickBattleCell(UIControlDuelBattleCell item)
    {
        _preSelectItem = _currSelectItem;
        _currSelectItem = item;

        if (_preSelectItem != null)
        {
            _preSelectItem.isSelect = false;
        }

        _currSelectItem.isSelect = true;
        // The footer fight button follows the cell's GetEnableFight, and only an enabled cell
        // passes its battle data to the footer.
        if (item.GetEnableFight())
        {
            _uiControlFooter.FightBtnRefresh(true);
            BattleData battleData = item.battleData;
            _uiControlFooter.Init(battleData);
        }
        else
        {
            _uiControlFooter.FightBtnRefresh(false);
        }
        if (item.duelType == UIControlDuelBattleCell.EDuelType.Record)
        {
            _uiControlFooter.SetBtnText(LocalizationManager.Get(LOC_REMATCH));
            // The read mark is persisted through SaveBattleRecord and mirrored in recordBattleDic
            // and the record item's flag, so the unread state disappears without reloading.
            if (!PVPDataRecorder.HasReadedBattle(item.info.id))
            {
                PVPDataRecorder.SaveBattleRecord(item.info.id, true);
                PVPDataRecorder.recordBattleDic[item.info.id] = true;
                item.gameObject.GetComponent<UIControlDuelRecordItem>().isRead = true;
            }
            // A record's rematch is blocked while the player already has an open battle attacking
            // the same rival, even when the cell itself would allow fighting.
            bool visable = false;
            foreach (var temp in UserProfile.current.gameInfo.pvpBattleInfos)
            {
                if (temp.Value.attackerId == UserProfile.current.account.id && temp.Value.defenderId == item.info.rivalId)
                {
                    visable = true;
                    break;
                }
            }
            if (visable)
            {
                _uiControlFooter.FightBtnRefresh(false);
            }
        }
        else
        {
            _uiControlFooter.SetBtnText(LocalizationManager.Get(LOC_OK));
        }
    }

    /// <summary>
    /// Selects the record's cell like a normal click, then opens the game result dialog and
    /// installs its rematch callback, replacing any callback set by an earlier view.
    /// </summary>
    private void OnClickRecordView(UIControlDuelInfoContainer container, UIControlDuelRecordItem item)
    {
        if (!PVPDataRecorder.HasReadedBattle(item.info.id))
        {
            PVPDataRecorder.SaveBattleRecord(item.info.id, true);
            PVPDataRecorder.recordBattleDic[item.info.id] = true;
            item.gameObject.GetComponent<UIControlDuelRecordItem>().isRead = true;
        }
        OnClickBattleCell(item.gameObject.GetComponent<UIControlDuelBattleCell>());
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
        Debug.Log(string.Format("Click {0} View", item.name));
        PVPBattleInfo info = item.info;
        if (info == null)
        {
            return;
        }
        string userId = UserProfile.current.account.id;
        string opponentId = info.attackerId == userId ? info.defenderId : info.attackerId;
        string nickname = info.attackerId == userId ? info.defenderName : info.attackerName;
        int level = info.attackerId == userId ? info.defenderLevel : info.attackerLevel;
        int duelPoint = info.attackerId == userId ? info.defenderDuelPoint : info.attackerDuelPoint;

        // found is evaluated once, when the view opens, by the same rule as in OnClickBattleCell:
        // an open battle where the player attacks this opponent. The callback reads that captured
        // value.
        bool found = false;
        foreach (var temp in UserProfile.current.gameInfo.pvpBattleInfos)
        {
            if (temp.Value.attackerId == UserProfile.current.account.id && temp.Value.defenderId == opponentId)
            {
                found = true;
                break;
            }
        }

        MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.gameObject.SetActive(true);
        MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.ShowGameResultMenu(info);

        MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.onClickRematch = () =>
        {
            // With an open battle against this opponent, the rematch button does nothing.
            if (!found)
            {
                // Energy below 1 opens the buy-energy dialog instead of a match; otherwise the
                // cost is EnergyCostPerMatch from config, which defaults to 1.
                if (UserProfileManager.instance.energy < 1)
                {
                    MonoSingleton<UIContextManager>.instance.Push(
                        MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.gameObject,
                        AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY);
                    MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_CURRENCY);
                }
                else
                {
                    int energy = 1;
                    GameConfig.TryGetValue<int>("EnergyCostPerMatch", ref energy);
                    MonoSingleton<EnergyManager>.instance.UseEnergy(energy);
                    MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.DestryDialog();
                    MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.gameObject.SetActive(false);
                    // Battle data is looked up by game id, the lineup is applied, and the prepared
                    // info goes to StartPVPBattle rather than through StartClickFight.
                    BattleManager.Instance.battleData = PVPDataManager.instance.GetInfoByGameId(item.info.gameId);
                    MonoSingleton<LorvelinInBattle>.instance.SetLorvelinInBattleWithChoice();
                    MonoSingleton<LorvelinInBattle>.instance.SaveEquip();
                    MonoSingleton<PVPManager>.instance.StartPVPBattle(PVPManager.PrepareBattleInfo(info));
                }
            }
        };
    }

    /// <summary>
    /// Detaches itself first, so later refreshes don't rebuild this page until InitContainer
    /// subscribes again.
    /// </summary>
    private void OnDuelInfoListRefreshFinish()
    {
        MonoSingleton<PVPManager>.instance.onFinishRefreshDuelInfo -= OnDuelInfoListRefreshFinish;
        RefreshDuelInfoList();
    }

    /// <summary>
    /// Builds a local bot battle in which the bot attacks and the player defends, so it belongs in
    /// the defender list. Its rivalId equals attackerId, which makes OnClickFooterOK put the
    /// player's lineup on the defender side. The level lists are filled in the same order as the
    /// lineup and power lists, so each index pairs a level with its entry.
    /// </summary>
    private void AddTutorialBattleInfo()
    {
        var battle = new PVPBattleInfo();
        battle.attackerDobbles = new List<string>();
        battle.attackerDobbles.Add("Lorvelin_1");
        battle.attackerDobblesLevel.Add(1);
        battle.attackerDuelPoint = 1000;
        battle.attackerDuelPointVersion = 11;
        battle.attackerId = "BOT001";
        battle.attackerLevel = 1;
        battle.attackerName = "Dobbly";
        battle.attackerPortrait = string.Empty;
        battle.attackerPowers = new List<string>();
        battle.attackerPowers.Add("Power_1");
        battle.attackerPowers.Add("Power_2");
        battle.attackerPowersLevel.Add(1);
        battle.attackerPowersLevel.Add(1);
        battle.attackerScore = 100;
        battle.defenderId = UserProfile.current.account.id;
        battle.defenderName = UserProfile.current.userInfo.nickname;
        battle.defenderPortrait = UserProfile.current.userInfo.iconId;
        battle.defenderDuelPoint = UserProfile.current.gameInfo.duelpoint;
        battle.gameId = 1001;
        battle.id = "BOT001";
        battle.rivalId = "BOT001";
        battle.themeId = 1;
        _deffenderList.Add(battle);
    }
}
