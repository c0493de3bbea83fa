/*
 * Sets up the main scene: Awake loads localization and each game data set in a fixed order, most
 * wrapped in paired analytics timing calls, then finds the UI scene roots and leaves only the main
 * menu active. Start sets the frame rate, loads the audio list, spawns the cheat object and raises
 * the drag threshold. Each frame pumps the event dispatcher, and destruction saves the user
 * profile.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameManager : MonoSingleton<GameManager>
{
    [HideInInspector]
    public GameObject dialogContainer;
    [HideInInspector]
    public GameObject levelAreaPage;
    [HideInInspector]
    public GameObject battleSession;
    [HideInInspector]
    public GameObject uisceneMainMenu;
    [HideInInspector]
    public GameObject uisceneStory;
    [System.NonSerialized]
    public UISceneDuel uisceneDuel;
    public GameObject uisceneShop;

    [Header("Scene Window")]
    public UISceneEvent uisceneEventMainVC;
    public UISceneEventDailySolo uisceneEventDailySoloVC;

    [Header("Fixd Window")]
    public GameObject uiFixedPlayerInfoVC;

    [Header("Dialog Window")]
    public UISceneBag uiSceneBagVC;
    public UISceneSelectPower uiSceneSelectPowerVC;
    public UIDialogDuelResult uiDialogDuelResultVC;
    public UIDuelGameResultMenu uiDialogDuelGameResultVC;
    public UIDialogDuelRanking uiDialogDuelRankingVC;
    public UIDialogBuyEnergy uiDialogBuyEnergyVC;
    public UIDialogEventsRanking uiDialogEventRankingVC;
    public UIDialogDailySoloResult uiDialogDailySoloResult;
    public UIDialogEditPlayerInfo uiDialogEditPlayerInfo;

    [HideInInspector]
    public bool isPvpDeffend = false;
    public LocalizationManager localizationManager = null;
    public GameObject cheat;
    public int pvpDefaultLevel = 3;

    void Awake()
    {
        // The localization manager comes from the component on the object tagged Localization, so
        // that object must exist when this Awake runs.
        localizationManager = GameObject.FindGameObjectWithTag("Localization").GetComponent<LocalizationUniverse>().localizationManager;

        if (localizationManager != null)
        {
            Debug.Log("Current language: " + localizationManager.AppLanguage.ToString());
        }

        // Each start call is matched by an end call with the same category and name, so the timing
        // covers only the load between them.
        AnalyticsLogger.instance.LogTimingEventStart("DurationLog", "LoadPlayeData", "load powercard, dobblecard, symbol template levelexpinfo");
        GamePlayDataManager.instance.LoadData();
        AnalyticsLogger.instance.LogTimingEventEnd("DurationLog", "LoadPlayeData", "load powercard, dobblecard, symbol template levelexpinfo");

        AnalyticsLogger.instance.LogTimingEventStart("DurationLog", "PVPDataManager", "load pvp xml data");
        PVPDataManager.instance.LoadXml();
        AnalyticsLogger.instance.LogTimingEventEnd("DurationLog", "PVPDataManager", "load pvp xml data");

        AnalyticsLogger.instance.LogTimingEventStart("DurationLog", "PVEDataManager", "load pve xml data");
        PVEDataManager.instance.LoadXml();
        AnalyticsLogger.instance.LogTimingEventEnd("DurationLog", "PVEDataManager", "load pve xml data");
        EventDataManager.instance.LoadXML();

        AnalyticsLogger.instance.LogTimingEventStart("DurationLog", "BattleConfigs", "load battle config xml data");
        BattleConfigs.LoadXml();
        AnalyticsLogger.instance.LogTimingEventEnd("DurationLog", "BattleConfigs", "load battle config xml data");

        AnalyticsLogger.instance.LogTimingEventStart("DurationLog", "SymbolColorConfigs", "load symbol color match config xml data");
        SymbolColorConfigs.LoadXml();
        AnalyticsLogger.instance.LogTimingEventEnd("DurationLog", "SymbolColorConfigs", "load ymbol color match config xml data");

        AnalyticsLogger.instance.LogTimingEventStart("DurationLog", "GameConfig", "load gameconfig xml");
        GameConfig.LoadXml();
        AnalyticsLogger.instance.LogTimingEventEnd("DurationLog", "GameConfig", "load gameconfig xml");

        AnalyticsLogger.instance.LogTimingEventStart("DurationLog", "LoginRewardDataManager", "load login reward xml");
        LoginRewardDataManager.LoadXml();
        AnalyticsLogger.instance.LogTimingEventEnd("DurationLog", "LoginRewardDataManager", "load login reward xml");

        ShopDataManager.instance.LoadXml();
        Debug.Log("Awake");
        // FindObjectOfType and GameObject.Find skip inactive objects, so these scene roots must be
        // active in the scene as loaded; they are hidden only after being found.
        dialogContainer = GameObject.Find("DialogContainer");
        battleSession = GameObject.Find("BattleSession");
        uisceneMainMenu = FindObjectOfType<UISceneMainMenu>().gameObject;
        uisceneStory = FindObjectOfType<UISceneStory>().gameObject;
        uisceneDuel = FindObjectOfType<UISceneDuel>();
        uisceneMainMenu.SetActive(true);
        uisceneStory.SetActive(false);
        uisceneDuel.gameObject.SetActive(false);
        // BattleManager.Instance is read while battleSession is still active; the returned
        // reference is not kept.
        BattleManager bm = BattleManager.Instance;
        battleSession.SetActive(false);
    }

    void Start()
    {
        Application.targetFrameRate = 30;

        // The sound list loads in Start, after every scene object's Awake has run, including
        // AudioManager's.
        AudioManager.Instance.LoadXml();

        Instantiate(cheat);

        EventSystem evtSys = GameObject.Find("EventSystem").GetComponent<EventSystem>();
        // A pointer must move 16 pixels before the event system treats it as a drag, so small
        // finger movements still count as clicks.
        evtSys.pixelDragThreshold = 16;
    }

    // Update is called once per frame
    void Update()
    {
        EventDispatcher.Instance.OnTick();
    }

    void OnDestroy()
    {
        // Saves the profile when this manager is destroyed, such as on scene unload or quit.
        UserProfileManager.instance.Save();
    }
}
