/*
 * Runs one match scene. StartGame loads the theme sprites, removes leftover objects tagged
 * "symbol", resets score, fury and trick systems, and builds a fresh game-mode GameObject with its
 * card and optional story components. While that mode is PLAYING, Update ticks fury, tricks and
 * the in-battle character each frame, and the gamble and bullet-time flags hold back parts of that
 * work. When the game mode raises its static finished event, GameModeFinished starts FinishGame by
 * name. FinishGame plays the time-up and last-hurrah sequence, works out win and rank, notifies
 * onGameFinished and logs analytics. PauseGame, ResumeGame and ForceQuitGame pass the same request
 * on to each subsystem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using UnityEngine.UI;
using com.adjust.sdk;
using Lorvelin;
using Lorvelin.Net;
using PlayFab;

/// <summary>
/// Chooses the post-match branch in FinishGame: PVE_MISSION works out win, rank and a tracking tag,
/// PVP_DUEL fetches user statistics, and EVENT_DAILY_SOLO changes the analytics payload when a
/// daily mission is found. EVENT_TOURNAMENT has no branch of its own here.
/// </summary>
public enum EBattleType
{
    PVE_MISSION,
    PVP_DUEL,
    EVENT_DAILY_SOLO,
    EVENT_TOURNAMENT,
}

public class BattleManager : MonoBehaviour
{
    // Singleton
    private static BattleManager instance;
    /// <summary>
    /// FinishGame sets this to true when last-hurrah auto-elimination starts, then yields each
    /// frame until it is false again. Inside this class only ForceQuitGame resets it.
    /// </summary>
    public bool IsInHurrah = false;

    [SerializeField]
    public ScoreManager scoreManager;
    public BattleData battleData;

    /// <summary>
    /// Only the two-argument StartGame overload writes this, so the one-argument overload keeps the
    /// previous match's type.
    /// </summary>
    public EBattleType battleType = EBattleType.PVE_MISSION;
    public  EGameMode currentGameMode { get; private set; }
    /// <summary>
    /// Created by StartGameMode. On every start the old entity is told to destroy itself first,
    /// then it is replaced.
    /// </summary>
    public LorvelinGameMode currentGameModeEntity { get; private set; }

    [SerializeField]
    private AudioClip winAudio;


    /// <summary>
    /// StartGameMode fills cardController when battleData.isClassic is false and
    /// cardControllerClassic when it is true. Both references are then copied onto the game-mode
    /// entity, and either one may be null.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public CardController cardController;
	[HideInInspector]
	public CardControllerClassic cardControllerClassic;
    [HideInInspector]
    public CardStateController cardStateController;
    [HideInInspector]
    public FuryModeController furyModeController;
    [SerializeField]
    public TrickManager trickManager;
    
    [SerializeField]
    private LorvelinInBattle lorvelinInBattle;

    /// <summary>
    /// Bullet time only pauses the trick update in Update. Gamble pauses both fury and tricks.
    /// </summary>
    private bool isBulletTime = false;

    private bool isGamble = false;

    [SerializeField]
    private SpriteRenderer BattleBG;

    [SerializeField]
    Image cardBG;
    [SerializeField]
    Image furyBarBG;

    [SerializeField]
    private UIStoryDisplay uiStoryDisplayPrefab;

    [SerializeField]
    private BattleStartCountdown battleStartCountdown;

    public GameObject scoreVFX;


    [SerializeField]
    private Transform VFXContainer;

    [SerializeField]
    private GameObject LightningVFX;
    [SerializeField]
    private GameObject LightningStartPointVFX;
    [SerializeField]
    private GameObject LightningEndPointVFX;
    /// <summary>
    /// Seconds each lightning marker or bolt instance lives before Destroy removes it.
    /// </summary>
    private float lightningDuration = 1.0f;

    /// <summary>
    /// Awake sets NOTSTART, StartGame sets INGAME, and both finish paths set COMPLETE. Pause,
    /// resume and force-quit touch Time.timeScale only while the state is INGAME.
    /// </summary>
    public enum EGameState
    {
        NOTSTART = 0,
        INGAME = 1,
        COMPLETE = 2,
    }

    /// <summary>
    /// Receives the GameResult after FinishGame or FinishGameWith has filled in its win flag and
    /// rank.
    /// </summary>
    public delegate void OnGameFinished(GameResult gameResult);
    public delegate void OnGameForceQuit();

    public event OnGameFinished onGameFinished;

    public delegate void OnGameStarted();
    /// <summary>
    /// Call after game started whether game mode has been created/played
    /// </summary>
    public event OnGameStarted onGameStarted;
    /// <summary>
    /// Call before game mode destroyed
    /// </summary>
    public event OnGameForceQuit onGameForceQuit;


	[HideInInspector]
	public GameResult gameResult;

	[HideInInspector]
	public SpriteSet symbolSpriteSet;

    public static bool IsActive { get { return instance != null; } }
    /// <summary>
    /// Searches the scene lazily when the static field is empty. It logs an error and returns null
    /// if no BattleManager exists. Awake overwrites the field, so the most recently awakened
    /// manager wins.
    /// </summary>
    public static BattleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(BattleManager)) as BattleManager;
                if (instance == null)
                {
                    Debug.LogError("can't find BattleManager");
                }
            }
            return instance;
        }
    }

    public SpriteRenderer GetBattleBG()
    {
        return BattleBG;
    }

    public EGameState gameState { get; private set; }

    protected BattleManager()
    { }

    /// <summary>
    /// The handler goes onto a static event, so it must be removed in OnDestroy. Otherwise the
    /// static event would keep calling a destroyed manager.
    /// </summary>
    private void Awake()
    {
        instance = this;
        isBulletTime = false;
        Debug.Log("<color=red>Battle Manager Awake</color>");

        gameState = EGameState.NOTSTART;
        //Register game mode finished event
        LorvelinGameMode.onGameModeFinished += GameModeFinished;
        // The fury controller must sit on this same GameObject, because StartGame, Update and the
        // pause methods use it without a null check.
        furyModeController = gameObject.GetComponent<FuryModeController>();
    }

    private void OnDestroy()
    {
        instance = null;
        Debug.Log("<color=red>Battle Manager Destory</color>");


        //Unregister game mode finished event
        LorvelinGameMode.onGameModeFinished -= GameModeFinished;
    }

    private void Update()
    {
        // Nothing ticks until a game mode exists and reports PLAYING, so countdown, pause states
        // and the finish sequence stop these updates.
        if (currentGameModeEntity != null && currentGameModeEntity.gameModeState == LorvelinGameMode.EGameModeState.PLAYING)
        {
            if (!isGamble)
            {
                furyModeController.UpdateFuryMode();
                if (!isBulletTime)
                {
					trickManager.UpdateTrickSystem();
				}
            }
            if(lorvelinInBattle!=null)
            {
                lorvelinInBattle.UpdateLorvelinInBattle();
            }
        }
    }

    /// <summary>
    /// The order matters. The state and visuals come first, then leftover symbols are removed, then
    /// score and fury are reset and a fresh GameResult is made before the game mode starts.
    /// onGameStarted fires next, and tricks are set up after the listeners have run.
    /// </summary>
    public void StartGame(EGameMode gameMode)
    {
        gameState = EGameState.INGAME;
        currentGameMode = gameMode;

        // init battle BG and card BG
        Sprite bgSprite = Resources.Load<Sprite>(battleData.theme);
        // The sprite is assigned even when loading fails, so a missing theme clears the previous
        // background instead of keeping it.
        BattleBG.sprite = bgSprite;
        if (bgSprite != null)
        {
            float targetHeight = Screen.height * 0.005f;
            // Screen.height cancels out, leaving 200 × orthographicSize / sprite pixel height. For
            // example, an orthographic size of 5 and a sprite rect 1000 px tall gives 200 × 5 /
            // 1000 = 1, a scale of 1.
            float scale = Screen.height / bgSprite.rect.height * (Camera.main.orthographicSize / targetHeight);

            BattleBG.transform.localScale = new Vector3(scale, scale, 1);
        }



        //init card bg and fury bar bg
        
            Sprite cardbgSprite = Resources.Load<Sprite>(battleData.cardBG);
            // Unlike the background, the card and fury-bar images keep their current sprites when
            // the resource is missing.
            if (cardbgSprite != null)
            {
                cardBG.sprite = cardbgSprite;
            }

            Sprite furyBarSprite = Resources.Load<Sprite>(battleData.furyBarBG);
            if (furyBarSprite != null)
            {
                furyBarBG.sprite = furyBarSprite;
            }
        


        //Clean Symbol
        GameObject[] symbols = GameObject.FindGameObjectsWithTag("symbol");
        foreach (GameObject symbol in symbols)
        {
            DestroyImmediate(symbol);
        }

        //init
        scoreManager.InitScoreManager();
        furyModeController.StartFuryMode();
        // Each match gets a new GameResult, which GetGameResult later receives and returns filled.
        gameResult = new GameResult();
        StartGameMode(currentGameMode);

        if (onGameStarted != null)
        {
            onGameStarted();
        }

        trickManager.InitTrickSystem();
        trickManager.StartTrickSystem();

        //出戰取消強制加速結算
        Time.timeScale = 1;
    }

    /// <summary>
    /// Sets battleType before delegating, because FinishGame reads it to choose the post-match
    /// branch.
    /// </summary>
    public void StartGame(EGameMode gameMode, EBattleType type)
    {
        battleType = type;

        StartGame(gameMode);
    }

    private void StartGameMode(EGameMode gameMode)
    {
        // Destroy old gamemode
        if (currentGameModeEntity != null)
        {
            // The previous mode is torn down through its own DestroyGameMode before
            // currentGameModeEntity is replaced below.
            currentGameModeEntity.DestroyGameMode();
        }

        StoryDataManager storyManager = null;

        GameObject objGameMode = null;
        // Create new one
        switch (gameMode)
        {
            // Both supported modes attach the same set of components and differ only in the object
            // name and the mode class. FinishGameWith looks this object up by the name
            // "GameMode(TimeChallenge)".
            case EGameMode.TIME_CHALLENGE:
                // Create game mode gameobject
                objGameMode = new GameObject("GameMode(TimeChallenge)");
                // Add game mode component
                currentGameModeEntity = objGameMode.AddComponent<LorvelinGameModeTimeChallenge>();
                // Add card controll component
                cardStateController = objGameMode.AddComponent<CardStateController>();
                if (battleData.isClassic)
                {
					cardControllerClassic = objGameMode.AddComponent<CardControllerClassic>();
				}
                else
                {
					cardController = objGameMode.AddComponent<CardController>();
				}

                //if battle won't play story, we don't need add StoryManagerComponent
                if (battleData.intro != null || battleData.outro != null)
                {
                    // The story component is added only when an intro or outro exists. Otherwise
                    // storyManager stays null and the story UI setup below is skipped.
                    storyManager = objGameMode.AddComponent<StoryDataManager>();
                }
                break;

            case EGameMode.STEP_BY_STEP:
                // Create game mode gameobject
                objGameMode = new GameObject("GameMode(StepByStep)");
                // Add game mode component
                currentGameModeEntity = objGameMode.AddComponent<LorvelinGameModeStepByStep>();
                // Add card controll component
                cardStateController = objGameMode.AddComponent<CardStateController>();
				if (battleData.isClassic)
				{
					cardControllerClassic = objGameMode.AddComponent<CardControllerClassic>();
				}
				else
				{
					cardController = objGameMode.AddComponent<CardController>();
				}

                //if battle won't play story, we don't need add StoryManagerComponent
                if (battleData.intro != null || battleData.outro != null)
                {
                    storyManager = objGameMode.AddComponent<StoryDataManager>();
                }
                break;


            default:
                Debug.LogError("wrong game mode! " + gameMode.ToString());
                break;
        }
        // Both controller references are handed over, and the one not used by this battle may be
        // null.
        currentGameModeEntity.cardController = cardController;
		currentGameModeEntity.cardControllerClassic = cardControllerClassic;

        //Init story manager
        if (storyManager != null)
        {
            // The story display is parented to the UI root without keeping world position, placed
            // at sibling index 6, reset to zero position and unit scale, and created inactive.
            var newStoryDisplay = Instantiate(uiStoryDisplayPrefab);
            newStoryDisplay.transform.SetParent(UIContextManager.instance.transform, false);
            newStoryDisplay.transform.SetSiblingIndex(6);
            newStoryDisplay.transform.localPosition = Vector3.zero;
            newStoryDisplay.transform.localScale = Vector3.one;
            newStoryDisplay.gameObject.SetActive(false);

            currentGameModeEntity.InitStoryController(battleData,storyManager, newStoryDisplay);
        }

        // The countdown is handed over only when one is assigned in the inspector.
        if(battleStartCountdown != null)
        {
            currentGameModeEntity.battleStartCountdown = battleStartCountdown;
        }

        // Started last, so every component and the story controller are already attached when the
        // mode begins.
        currentGameModeEntity.StartGameMode();
    }	


    /// <summary>
    /// Runs the end-of-match sequence. It waits for skills, shuts down tricks and the character,
    /// fades hints, and shows time-up, an optional final skill and the optional last hurrah. After
    /// that it works out the result, notifies listeners and logs analytics. Its waits use
    /// WaitForSeconds, so they follow Time.timeScale.
    /// </summary>
    public IEnumerator FinishGame()
    {
        // The sequence yields one frame at a time until the character's current skill effect has
        // finished.
        while (lorvelinInBattle.IsSkillEffectProcess())
        {
            yield return null;
        }

        Debug.Log("<color=red>game finished</color>");
        gameState = EGameState.COMPLETE;

        // Input stays disabled for the rest of the sequence.
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;

		//Stop trick
		trickManager.DestroyTrickSystem();
        lorvelinInBattle.StopLorvelinInBattle();


        // 0.5 is the value passed by ref to BattleConfigs.TryGetValue. The same duration is used
        // for both hint fades, so with both hints present the waits add up to 1 s at that value.
        float PopupImageTextTimeLeave = 0.5f;
        BattleConfigs.TryGetValue("PopupImageTextTimeLeave", ref PopupImageTextTimeLeave);
        var globalImageHint = MonoSingleton<GlobalUIHint>.instance.gameObject.GetComponentInChildren<GlobalImageHint>();
        if (globalImageHint != null)
        {
            LeanTween.alphaCanvas(globalImageHint.gameObject.GetComponent<CanvasGroup>(), 0, PopupImageTextTimeLeave);
            yield return new WaitForSeconds(PopupImageTextTimeLeave);
        }
        var globalTextHint = MonoSingleton<GlobalUIHint>.instance.gameObject.GetComponentInChildren<GlobalTextHint>();
        if (globalTextHint != null)
        {
            LeanTween.alphaCanvas(globalTextHint.gameObject.GetComponent<CanvasGroup>(), 0, PopupImageTextTimeLeave);
            yield return new WaitForSeconds(PopupImageTextTimeLeave);
        }

        // time up and also need last hurrah
        float lastHurrahSpeedRate = 0;
        // Read once here and applied as the time scale both during the time-up banner and during
        // the last hurrah.
        BattleConfigs.TryGetValue("LastHurrahSpeedRate", ref lastHurrahSpeedRate);
        // Tutorials skip the time-up banner and leave the time scale unchanged at this point. For
        // example, a fade-in of 0.5, a duration of 2 and a fade-out of 0.5 give a 3 s wait in
        // scaled time, which is 1.5 s of real time at a speed rate of 2.
        if(!MonoSingleton<TutorialManager>.instance.IsInTutorial)
        {
            Time.timeScale = lastHurrahSpeedRate;


            float timeUpFadeIn = 0;
            BattleConfigs.TryGetValue("TimeUpTextFadeIn", ref timeUpFadeIn);
            float timeUpDuration = 0;
            BattleConfigs.TryGetValue("TimeUpTextDuration", ref timeUpDuration);
            float timeUpFadeOut = 0;
            BattleConfigs.TryGetValue("TimeUpTextFadeOut", ref timeUpFadeOut);
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_TIMEUP"), Color.red, timeUpDuration, 1, GlobalUIHint.EHintTextPos.CENTER, timeUpFadeIn, timeUpFadeOut);

            AudioManager.Instance.PlaySFX("SFX_TIMEUP");

            yield return new WaitForSeconds(timeUpFadeIn + timeUpDuration + timeUpFadeOut);
        }


        // cast final skill
        if (lorvelinInBattle.finalCastSkill.Count != 0)
        {
            lorvelinInBattle.FinalCastSkill();
            yield return new WaitForSeconds(2f);
        }


        if(battleData.hasLastHurrah)
        {
            Time.timeScale = lastHurrahSpeedRate;

            // print text
            float lastHurrahTextFadeIn = 0;
            BattleConfigs.TryGetValue("LastHurrahTextFadeIn", ref lastHurrahTextFadeIn);
            float lastHurrahTextDuration = 0;
            BattleConfigs.TryGetValue("LastHurrahTextDuration", ref lastHurrahTextDuration);
            float lastHurrahTextFadeOut = 0;
            BattleConfigs.TryGetValue("LastHurrahTextFadeOut", ref lastHurrahTextFadeOut);
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FINALPUSH"), new Color(0, 1, 0.6f), lastHurrahTextDuration, 1, GlobalUIHint.EHintTextPos.CENTER, lastHurrahTextFadeIn, lastHurrahTextFadeOut);
            yield return new WaitForSeconds(lastHurrahTextFadeIn + lastHurrahTextDuration + lastHurrahTextFadeOut);

            // Set through Instance, and the wait loop below keeps yielding until this flag is
            // reset.
            Instance.IsInHurrah = true;
            UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.CreateVFX();
            // The count is read before it is reduced. With 0 refreshes left, the auto-elimination
            // is flagged as the last one. With 1 left, it is not flagged and the count drops to 0.
            int leftRefreshTimes = UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.GetRefreshTimes();
            bool isLastAutoElinimate = false;
            if (leftRefreshTimes == 0)
            {
                isLastAutoElinimate = true;
            }

            UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.ReduceRefreshTimes();

            // Classic and standard boards use separate auto-elimination routines.
            if (instance.battleData.isClassic)
            {
                AutoEliminateCalculator.Instance.AutoEliminateSymbolInClassicMode(isLastAutoElinimate);
            }
            else
            {
                AutoEliminateCalculator.Instance.AutoEliminateSymbol(isLastAutoElinimate);
            }

            while (Instance.IsInHurrah)
            {
                // Yielding 0 waits a single frame.
                yield return 0;
            }

            // The time scale goes back to 1 before the 1.2 s wait, so that wait is not sped up by
            // the hurrah rate.
            Time.timeScale = 1;
            yield return new WaitForSeconds(1.2f);
            UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.DestroyVfx();

            Debug.Log("<color=yellow>Finish Last Hurrah!</color>");
        }
        // Resets the time scale after every path, including battles without a last hurrah.
        Time.timeScale = 1;

        // The result block runs only when something listens to onGameFinished. Without a listener,
        // the analytics below report the GameResult as it was when StartGame created it.
        if (onGameFinished != null)
        {
            //Get gameplay result from game mode
            gameResult = currentGameModeEntity.GetGameResult(gameResult);

            // Only missions compute isWin here. For other battle types, isWin is whatever
            // GetGameResult returned.
            if (battleType == EBattleType.PVE_MISSION)
            {
                //check if is win the game
                bool isWin = CheckWinOrLose(gameResult);
                gameResult.isWin = isWin;

                //set rank level
                if (gameResult.gameScoreResult.totalScore >= instance.battleData.threeStarScore)
                {
                    gameResult.rankLevel = StarRank.ERankLevel.THREESTAR;
                }
                else if (gameResult.gameScoreResult.totalScore >= instance.battleData.twoStarScore)
                {
                    gameResult.rankLevel = StarRank.ERankLevel.TWOSTAR;
                }
                else if (gameResult.gameScoreResult.totalScore >= instance.battleData.oneStarScore)
                {
                    gameResult.rankLevel = StarRank.ERankLevel.ONESTAR;
                }
                else
                {
                    gameResult.rankLevel = StarRank.ERankLevel.NOSTAR;
                }

                // adjust tag
                Dictionary<string, string> pveEvent = new Dictionary<string, string>
                {
                    {"1_1","ADJUST_TOKEN_PVE_1_1"},
                    {"1_5","ADJUST_TOKEN_PVE_1_5"},
                    {"1_10","ADJUST_TOKEN_PVE_1_10"},
                    {"1_15","ADJUST_TOKEN_PVE_1_15"},
                    {"2_15","ADJUST_TOKEN_PVE_2_15"},
                    {"3_15","ADJUST_TOKEN_PVE_3_15"},
                    {"4_15","ADJUST_TOKEN_PVE_4_15"},
                    {"5_15","ADJUST_TOKEN_PVE_5_15"},
                    {"6_15","ADJUST_TOKEN_PVE_6_15"},
                };

                // The key is chapter "_" level, so chapter 2 level 15 gives "2_15". Only wins on
                // levels listed in the table send a tracking event.
                if (gameResult.isWin && pveEvent.ContainsKey(instance.battleData.chapter.ToString() + "_" + instance.battleData.level.ToString()))
                {
                    Debug.Log("send pve:" + instance.battleData.chapter.ToString() + "_" + instance.battleData.level.ToString());
                    AdjustEvent adjustEvent = new AdjustEvent(pveEvent[instance.battleData.chapter.ToString() + "_" + instance.battleData.level.ToString()]);
                    Adjust.trackEvent(adjustEvent);
                }
            }
            else if (battleType == EBattleType.PVP_DUEL)
            {
                // add for adjust pvp tag
                var statisticsResult = MonoSingleton<NetworkManager>.instance.SendMessage<IGetUserStatisticsAPI, GetUserStatisticsParameter, GetUserStatisticsResults>(new GetUserStatisticsParameter());
                // The statistics request runs as a nested coroutine. The result is handled only
                // when the request reports no error.
                yield return StartCoroutine(statisticsResult);
                if (!statisticsResult.hasError)
                {
                    OnGetUserStatisticsResult(statisticsResult.result);
                }
            }


            // Listeners are called after isWin, rank and tracking have been settled for this
            // match.
            onGameFinished(gameResult);

            if (gameResult.isWin)
            {
                AudioManager.Instance.PlaySFX("SFX_Win");
            }
            else
            {
                Debug.Log("<color=red>lose</color>");
                AudioManager.Instance.PlaySFX("SFX_Lose");
                // On a loss, any story controller is destroyed right away.
                if (currentGameModeEntity.storyController != null)
                {
                    currentGameModeEntity.storyController.DestroyStory();
                }

            }

            yield return 0;
        }

        int comboCount = 0;
        int comboAverage = 0;
        int comboStep = 0;
        // gameplayComboStorage is read as combo length → occurrences. For example, {2:3, 5:1}
        // gives comboStep 4, comboCount 2×3 + 5×1 = 11, and an average of 11 / 4 = 2 with integer
        // division. With no entries, the average is 0.
        foreach (KeyValuePair<int, int> count in gameResult.gameplayComboStorage)
        {
            comboStep += count.Value;
            comboCount += count.Key * count.Value;
        }
        comboAverage = comboStep == 0 ? 0 : comboCount / comboStep;

        DailySoloTemplateInfo dailyinfo = null;
        // analytic send data
        if (EventDataManager.instance.TryGetDailySoloMission(MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot, out dailyinfo) && battleType == EBattleType.EVENT_DAILY_SOLO)
        {
            // The fury charge count is the fury points divided by furyChargeTarget and truncated,
            // so 250 points with a target of 100 gives 2. The star argument uses strict > and
            // never goes below 1, so it can differ from rankLevel, which uses >= and allows
            // NOSTAR.
            MonoSingleton<AnalyticsLogger>.instance.LogMatchStopEvent(
                MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId,
                "not_applicable",
                1,                                          // pve
                gameResult.isWin ? AnalyticsLogger.EEndMatchReason.WIN : AnalyticsLogger.EEndMatchReason.LOSE,
                MonoSingleton<AnalyticsLogger>.instance.GetMatchModeByBattleData(battleData),
                true,
                true,
                gameResult.itemCount > 0 ? true : false,
                comboCount,
                gameResult.gameplayFuryPoints == 0 ? 0 : (int)(gameResult.gameplayFuryPoints / battleData.furyChargeTarget),
                gameResult.gameScoreResult.totalScore > battleData.threeStarScore ? 3 :
                    gameResult.gameScoreResult.totalScore > battleData.twoStarScore ? 2 :
                    1,
                gameResult.gameScoreResult.totalScore,
                gameResult.gameScoreResult.totalBasicScore,
                gameResult.gameScoreResult.totalScore - gameResult.gameScoreResult.totalBasicScore,
                cardController == null ? 0 : cardController.totalEliminations,
                scoreManager.lorvelinActivationCount,
                gameResult.gameplayComboMax,
                comboAverage,
                gameResult.gameplayFuryPoints,
                gameResult.gameplayFuryScore,
                gameResult.gameplayLorvelinPowerScore,
                dailyinfo.eventId,
                dailyinfo.eventId
            );
        }
        else
        {
            // PVP duels report "mission_<missionId>" with type 2. All other types report
            // "chapter_<c>_level_<l>" with type 1, and the two event id arguments are
            // "not_applicable".
            MonoSingleton<AnalyticsLogger>.instance.LogMatchStopEvent(
                MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId,
                battleType == EBattleType.PVP_DUEL ? "mission_" + instance.battleData.missionId.ToString() : "chapter_" + Instance.battleData.chapter.ToString() + "_level_" + Instance.battleData.level.ToString(),
                battleType == EBattleType.PVP_DUEL ? 2 : 1,                                         // pvp : pve
                gameResult.isWin ? AnalyticsLogger.EEndMatchReason.WIN : AnalyticsLogger.EEndMatchReason.LOSE,
                MonoSingleton<AnalyticsLogger>.instance.GetMatchModeByBattleData(battleData),
                true,
                true,
                gameResult.itemCount > 0 ? true : false,
                comboCount,
                (int)(gameResult.gameplayFuryPoints / battleData.furyChargeTarget),
                gameResult.gameScoreResult.totalScore > battleData.threeStarScore ? 3 :
                    gameResult.gameScoreResult.totalScore > battleData.twoStarScore ? 2 :
                    1,
                gameResult.gameScoreResult.totalScore,
                gameResult.gameScoreResult.totalBasicScore,
                gameResult.gameScoreResult.totalScore - gameResult.gameScoreResult.totalBasicScore,
                cardController == null ? 0 : cardController.totalEliminations,
                scoreManager.lorvelinActivationCount,
                gameResult.gameplayComboMax,
                comboAverage,
                gameResult.gameplayFuryPoints,
                gameResult.gameplayFuryScore,
                gameResult.gameplayLorvelinPowerScore,
                "not_applicable",
                "not_applicable"
            );
        }
    }


    private void OnGetUserStatisticsError(PlayFabError playfabError)
    {
    }

    /// <summary>
    /// Both PVPWinning and PVPLosing must be present. Their sum is the number of matches played: 7
    /// wins and 3 losses give 10, which sends the 10-match tag, while a total of 11 sends nothing.
    /// </summary>
    private void OnGetUserStatisticsResult(GetUserStatisticsResults results)
    {
        // add for adjust pvp tag
        Dictionary<string, int> Statistics = results.Statistics;
        Dictionary<int, string> pvpEvent = new Dictionary<int, string>
        { 
            { 1,"ADJUST_TOKEN_PVP_1" },
            { 2,"ADJUST_TOKEN_PVP_2" },
            { 5,"ADJUST_TOKEN_PVP_5" },
            { 10,"ADJUST_TOKEN_PVP_10" },
            { 20,"ADJUST_TOKEN_PVP_20" },
            { 50,"ADJUST_TOKEN_PVP_50" },
            { 100,"ADJUST_TOKEN_PVP_100" },
        };
        if (Statistics.ContainsKey("PVPWinning") && Statistics.ContainsKey("PVPLosing"))
        {
            int total = Statistics["PVPWinning"] + Statistics["PVPLosing"];
            if (pvpEvent.ContainsKey(total))
            {
                Debug.Log("send pvp:" + total);
                AdjustEvent adjustEvent = new AdjustEvent(pvpEvent[total]);
                Adjust.trackEvent(adjustEvent);
            }
        }
    }

	/// <summary>
	/// A shortened finish with a fixed star count. It has no skill wait, time-up, final skill,
	/// hurrah or analytics. It marks the match won, copies highRecordScore into totalScore, and
	/// tears down fury mode as well. A star value outside 1–3 keeps the rankLevel returned by
	/// GetGameResult.
	/// </summary>
	public IEnumerator FinishGameWith(int stars)
	{
		Debug.Log("<color=red>game finished</color>");
		gameState = EGameState.COMPLETE;

        // The lookup uses the time-challenge object's name, so in step-by-step battles nothing is
        // found and no timer is halted.
        GameObject go = GameObject.Find("GameMode(TimeChallenge)");
        if (go != null)
        {
            TimeCountDowner timeCount = go.GetComponent<TimeCountDowner>();
            if (timeCount != null)
            {
                // A custom speed of zero stops the countdown timer from advancing after the forced
                // finish.
                timeCount.SetCustomSpeed(0f);
            }
        }

        //Stop trick
        trickManager.DestroyTrickSystem();
        lorvelinInBattle.StopLorvelinInBattle();

		//Turn down fury mode
		furyModeController.DestroyFuryMode();


		if(onGameFinished != null)
		{
			//Get gameplay result from game mode
			gameResult = currentGameModeEntity.GetGameResult(gameResult);

			gameResult.isWin = true;
			gameResult.gameScoreResult.totalScore = gameResult.gameScoreResult.highRecordScore;

			//set rank level
			if (stars == 1)
			{
				gameResult.rankLevel = StarRank.ERankLevel.ONESTAR;
			}
			else if (stars == 2)
			{
				gameResult.rankLevel = StarRank.ERankLevel.TWOSTAR;
			}
			else if (stars == 3)
			{
				gameResult.rankLevel = StarRank.ERankLevel.THREESTAR;
			}

			onGameFinished(gameResult);

			if (gameResult.isWin)
			{
				AudioManager.Instance.PlaySFX("SFX_Win");
			}
			else
			{
				Debug.Log("<color=red>lose</color>");
				AudioManager.Instance.PlaySFX("SFX_Lose");
			}
		
			yield return 0;
		}
	}

	/// <summary>
	/// Time freezes only during INGAME, but fury, tricks and the character are paused in every
	/// state.
	/// </summary>
	public void PauseGame()
	{
		if (gameState == EGameState.INGAME)
		{
			Time.timeScale = 0.0f;
		}

		furyModeController.PauseFuryMode();
		trickManager.PauseTrickSystem();
        lorvelinInBattle.PauseLorvelinInBattle();
    }

	/// <summary>
	/// Resuming sets the scale to 1.0 rather than to any earlier value, such as a hurrah speed
	/// rate.
	/// </summary>
	public void ResumeGame()
	{
		if (gameState == EGameState.INGAME)
		{
			Time.timeScale = 1.0f;
		}

		furyModeController.ResumeFuryMode();
		trickManager.ResumeTrickSystem();
        lorvelinInBattle.ResumeLorvelinInBattle();
    }

	/// <summary>
	/// Tears down a running match: it resets the time scale, stops FinishGame and clears the hurrah
	/// flag. It then stops the mode's coroutines, quits each subsystem, hides the countdown, hint
	/// effects and story, and raises onGameForceQuit last.
	/// </summary>
	public void ForceQuitGame()
	{
		if (gameState == EGameState.INGAME)
		{
			Time.timeScale = 1.0f;
        }

        // The string overload stops only coroutines that were started by name, so FinishGame is
        // started by name.
        StopCoroutine("FinishGame");
        IsInHurrah = false;
        // Goes through the static instance and requires that a game mode has already been started.
        instance.currentGameModeEntity.StopAllCoroutines();
        furyModeController.ForceQuitGame();
		trickManager.ForceQuitGame();
        lorvelinInBattle.ForceQuitGame();
        if (battleStartCountdown != null)
        {
            battleStartCountdown.Stop();
        }

        if (cardController != null)
        {
            cardController.DestroyHintVFX();
        }
        if(cardControllerClassic != null)
        {
            cardControllerClassic.DestroyHintVFX();
        }
        if (currentGameModeEntity.storyController != null)
        {
            currentGameModeEntity.storyController.DestroyStory();
        }


        if (onGameForceQuit != null)
		{
			onGameForceQuit();
		}
	}

	#region BattleManager Event Handle

	/// <summary>
	/// StartCoroutine cannot run on an inactive GameObject, so the event is ignored while this
	/// object is inactive in the hierarchy.
	/// </summary>
	private void GameModeFinished()
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		StartCoroutine("FinishGame");
	}

	#endregion

	/// <summary>
	/// A win needs a total score of at least oneStarScore and every extra goal achieved. With
	/// oneStarScore at 1000, a score of 1200 still loses if an item goal is unmet.
	/// </summary>
	public bool CheckWinOrLose(GameResult result)
	{
	    Debug.Log(string.Format("********totalScore = {0}, oneStarScore = {1}",result.gameScoreResult.totalScore, battleData.oneStarScore));
        if (result.gameScoreResult.totalScore >= battleData.oneStarScore && CheckExtraGoal(battleData.extraGoalDic, result))
        {
            return true;
        }
        else
        {
            return false;
        }
}

	/// <summary>
	/// Returns true for an empty dictionary. It stops at the first ITEM or COMBO goal that is not
	/// achieved, and other goal kinds are only logged. As a side effect it writes each checked
	/// goal's currentCount into result.itemCount, which the analytics later test with &gt; 0.
	/// </summary>
	private bool CheckExtraGoal(Dictionary<EExtraGoal, Object> extraGoalDic, GameResult result)
	{
		bool checkExtraGoal = true;
		foreach (KeyValuePair<EExtraGoal, Object> dic in extraGoalDic)
		{
			switch (dic.Key)
			{
				case EExtraGoal.ITEM:
				case EExtraGoal.COMBO:

					var goalData = dic.Value as GoalData;
					result.itemCount = goalData.currentCount;
                    Debug.Log(string.Format("********result.itemCount = {0}", result.itemCount));
                    if (goalData.isAchieved == false)
					{
						checkExtraGoal = false;
						return checkExtraGoal;
					}
					break;

				default:
					Debug.Log("No this kind of extra goal!!!");
					break;
			}
		}
		return checkExtraGoal;
	}

	/// <summary>
	/// Draws a fan, not a chain. Every bolt starts at the first symbol. Three symbols give one
	/// start marker, two bolts and two end markers. The list must hold at least one element.
	/// </summary>
	public void GenerateLightning(List<GameObject> eliminateSymbolList)
	{
		Vector3 firstPos = eliminateSymbolList[0].transform.position;

		GenerateLightningPointVFX(firstPos, true);

		for (int i = 1; i < eliminateSymbolList.Count; i++)
		{
			Vector3 secondPos = eliminateSymbolList[i].transform.position;
		
			GenerateLightningVFX(firstPos, secondPos);
			GenerateLightningPointVFX(secondPos, false);
		}
	}

	/// <summary>
	/// Chooses the start or end prefab, parents it under VFXContainer at the given position, moves
	/// only the first child Renderer to the "UpperVFX" layer, and schedules its destruction.
	/// </summary>
	private void GenerateLightningPointVFX(Vector3 Pos, bool isStartPos)
	{
		GameObject pointVFX;
		string goName;
		if (isStartPos)
		{
			pointVFX = Instance.LightningStartPointVFX;
			goName = "StartPoint";
		}
		else
		{
			pointVFX = Instance.LightningEndPointVFX;
			goName = "EndPoint";
		}

		GameObject vfx = Instantiate(pointVFX);
		vfx.name = goName;
		vfx.transform.SetParent(VFXContainer.transform);
		vfx.transform.position = Pos;

		Renderer vfxRenderer = vfx.GetComponentInChildren<Renderer>();
		vfxRenderer.sortingLayerName = "UpperVFX";

		Destroy(vfx, lightningDuration);
	}

	private void GenerateLightningVFX(Vector3 startPos, Vector3 targetPos)
	{
		float deltaY = (targetPos.y - startPos.y);
		float deltaX = (targetPos.x - startPos.x);
		// Atan2 gives the bolt's direction in degrees from +x, plus a 90° offset. A target
		// straight to the right gives 0 + 90 = 90, and a target straight above gives 90 + 90 =
		// 180.
		float angleInDegrees = Mathf.Atan2(deltaY, deltaX) * 180 / Mathf.PI + 90;

		float dis = Vector3.Distance(startPos, targetPos);

		GameObject vfx = Instantiate(Instance.LightningVFX);
		vfx.name = "LightningVFX";
		vfx.transform.SetParent(VFXContainer.transform);
		vfx.transform.position = startPos;
		// The bolt is placed at the start point and rotated about z. Its length comes only from
		// the particle velocity scale below.
		vfx.transform.Rotate(new Vector3(0, 0, 1), angleInDegrees);

		Renderer[] vfxRenderer = vfx.GetComponentsInChildren<Renderer>();
		foreach (var Renderer in vfxRenderer)
		{
			Renderer.sortingLayerName = "UpperVFX";
		}

		ParticleSystem[] systems = vfx.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < systems.Length; i++)
		{
			ParticleSystemRenderer renderer = systems[i].GetComponent<ParticleSystemRenderer>();

			// The scale grows with distance, and every system after the first gets 350/550 of it.
			// A distance of 2 gives 340 for the first system and about 216.4 for the rest.
			float VelocityScale = dis * 170;
			renderer.velocityScale = i == 0 ? VelocityScale : VelocityScale * 350 / 550;		
		}

		Destroy(vfx, lightningDuration);
	}

	/// <summary>
	/// Read by Update. While set, the trick system stops ticking, but fury keeps updating.
	/// </summary>
	public void EnterBulletTime()
	{
		isBulletTime = true;
	}

	public void QuitBulletTime()
	{
		isBulletTime = false;
	}

	/// <summary>
	/// Read by Update. While set, both fury and trick updates stop, and the in-battle character
	/// keeps updating.
	/// </summary>
	public void EnterGamble()
	{
		isGamble = true;
	}

	public void QuitGamble()
	{
		isGamble = false;
	}
}
