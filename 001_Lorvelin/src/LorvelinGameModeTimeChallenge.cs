/*
 * Runs the timed level mode. StartGameMode plays the intro story or triggers the tutorial, then a
 * coroutine waits for the story to end. It then sets the countdown and star thresholds from the
 * battle data and initialises the classic or regular card controller. Input is blocked through
 * GlobleStateController while the start countdown plays, and the timer starts and input reopens
 * afterwards. Each frame, Update pushes the total score into the star rank. When time reaches
 * zero, Update ends the mode at once, or leaves it to the regular controller's turn-complete event
 * if cards are still animating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class LorvelinGameModeTimeChallenge : LorvelinGameMode
{
    /// <summary>
    /// Set when time reaches zero so the end check in Update runs once; OneTurnComplete clears it
    /// after finishing a deferred end.
    /// </summary>
    private bool isWaitingGameEnd = false;
    private BattleData battleData;
    public TimeCountDowner timeCountDowner { get; private set; }
    public ViewGameModeTimeChallenge view;

	/// <summary>
	/// The view, star rank and timer components are created here, so they exist before
	/// StartGameMode or DelayStartGameMode use them.
	/// </summary>
	private void Awake () 
    {
        gameMode = EGameMode.TIME_CHALLENGE;
        view = gameObject.AddComponent<ViewGameModeTimeChallenge>();
        starRank = gameObject.AddComponent<StarRank>();
        timeCountDowner = gameObject.AddComponent<TimeCountDowner>();
	}

    public override void StartGameMode()
    {
        //播放故事
        if (storyController != null)
        {
            PlayIntroStory();
        }
        else
        {
            // Without a story controller, the tutorial trigger still waits until the end of the
            // current frame.
            StartCoroutine(DelayedTriggerTutorial());
        }

        //  开始关卡
        StartCoroutine(DelayStartGameMode());
    }

    /// <summary>
    /// Polls once per frame while the intro story is playing, so every step below runs only after
    /// the story ends or when there is no story.
    /// </summary>
    protected override IEnumerator DelayStartGameMode()
    {
        //  等待剧情播放结束
        while (storyController != null && storyController.IntroStoryState == StoryController.EStoryState.playing)
        {
            yield return 0;
        }

        view.SetIntroStoryDisplay(false);
        gameModeState = EGameModeState.INITING;
        //  根据BattleData设置Timer和starRank
        battleData = BattleManager.Instance.battleData;
        isWaitingGameEnd = false;
        timeCountDowner.InitTimer(battleData.limitationTime);
        // Thresholds are passed in one-, two-, three-star order and ranked by score.
        float[] rankValues = { battleData.oneStarScore, battleData.twoStarScore, battleData.threeStarScore };
        starRank.InitStarRank(rankValues, StarRank.ERankType.SCORE);
        //  开始锁定所有cell，等关卡开始倒计时结束后启动timer开始倒计时
        //  保证Cards初始化完成后再解锁在开始计时
        //  If survivalIncreaseTimePerSymbol is 0, don't need to listen to EliminateSymbol event
        if (battleData.survivalIncreaseTimePerSymbol > 0 && cardController != null)
        {
            // Only the regular controller grants bonus time; classic levels never subscribe here.
            cardController.onTryToEliminateSymbol += OnTryEliminateSymbol;
        }
        // Classic cards are initialised one frame later by DelayInitCards. Regular cards
        // initialise now and report turn completion to OneTurnComplete, which a deferred end
        // depends on.
        if (battleData.isClassic)
        {
            StartCoroutine(DelayInitCards());
        }
        else if (cardController != null)
        {
            cardController.onEliminateSymbolsComplete += OneTurnComplete;
            cardController.InitCards();
        }

        view.InitView();

        // Input is disabled only after this frame ends, and it stays disabled until the start
        // countdown below has finished.
        yield return new WaitForEndOfFrame();

        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        // A non-empty trickType selects the boss music; a null or empty array selects the normal
        // in-game track.
        if (battleData.trickType == null || battleData.trickType.Length == 0)
        {
            AudioManager.Instance.PlayBGM("BGM_InGame");
        }
        else
        {
            AudioManager.Instance.PlayBGM("BGM_InGameBoss");
        }

        if (battleStartCountdown != null)
        {
            battleStartCountdown.Play();
            // One frame passes after Play before isPlaying is polled, so the loop does not check
            // it in the same frame the countdown was started.
            yield return 0;
            while (battleStartCountdown.isPlaying)
            {
                yield return 0;
            }
        }
        

        // The timer and both controllers' timing flags are started before the state becomes
        // PLAYING, and input is enabled last.
        timeCountDowner.StartTimer();
        if (cardController != null)
        {
            cardController.isBeginTiming = true;
        }
        if (cardControllerClassic != null)
        {
            cardControllerClassic.isBeginTiming = true;
        }
        gameModeState = EGameModeState.PLAYING;
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }

    private IEnumerator DelayInitCards()
    {
        yield return new WaitForEndOfFrame();
        cardControllerClassic.InitCards();
    }

    /// <summary>
    /// Only the regular controller's handlers are removed; the timer, star rank and classic cards
    /// are left as they are.
    /// </summary>
    public override void ResetGameMode()
    {
        if (cardController != null)
        {
            cardController.onTryToEliminateSymbol -= OnTryEliminateSymbol;
            cardController.onEliminateSymbolsComplete -= OneTurnComplete;
        }
    }

    /// <summary>
    /// Builds the result from a copy of the given one, adding the final score from ScoreManager and
    /// the current star level.
    /// </summary>
    public override GameResult GetGameResult(GameResult result)
    {
        GameResult rt = new GameResult(result);
        rt.gameScoreResult = BattleManager.Instance.scoreManager.GetResultScore();
        rt.rankLevel = starRank.currentRankLevel;
        // This relies on ERankLevel being ordered, with every rank from ONESTAR up counting as a
        // win.
        if(rt.rankLevel >= StarRank.ERankLevel.ONESTAR)
        {
            rt.isWin = true;
        }
        else
        {
            rt.isWin = false;
        }
        return rt;
    }

    /// <summary>
    /// Tears down handlers, classic cards, timer and star rank before the base class cleanup.
    /// </summary>
    public override void DestroyGameMode()
    {
        if (cardController != null)
        {
            cardController.onTryToEliminateSymbol -= OnTryEliminateSymbol;
            cardController.onEliminateSymbolsComplete -= OneTurnComplete;
        }
        if (cardControllerClassic != null)
        {
            cardControllerClassic.DestroyAllCards();
        }
        timeCountDowner.DestroyTimer();
        starRank.DestroyStarRank();
        base.DestroyGameMode();
    }

    // Update is called once per frame
    void Update()
    {
        // While the intro story plays, no end check or score update happens.
        if (gameModeState == EGameModeState.STORYING)
        {
            return;
        }

        if (gameModeState == EGameModeState.PLAYING)
        {
            if (isWaitingGameEnd)
            {
                return;
            }
            //  时间耗尽game结束
            if(timeCountDowner.LeftTime == 0)
            {
                // LeftTime must equal exactly 0. The flag is raised first, so this block runs only
                // once per game even if the mode is not finished yet.
                isWaitingGameEnd = true;
                if (cardController != null)
                {
                    // The card state order is relied on: idle, or any state after
                    // MOVE_AND_CLEAR_BOTTOM_END, ends immediately. Any other state waits for
                    // OneTurnComplete.
                    if (cardController.GetCardState() == CardStateController.CardStates.IDLE || cardController.GetCardState() > CardStateController.CardStates.MOVE_AND_CLEAR_BOTTOM_END)
                    {
                        //游戏直接结束，不需要等待动画
                        FinishGameMode();
                    }
                }
                // Classic levels end as soon as time is up, without waiting for cards.
                if (cardControllerClassic != null)
                {
                    //游戏直接结束，不需要等待动画
                    FinishGameMode();
                }
            }
            //  变更当前的分数
            starRank.SetValue(BattleManager.Instance.scoreManager.GetTotalScore());
        }

        // During hurrah the star rank keeps following the score, even outside PLAYING, and is
        // written only when the value changed.
        if(BattleManager.Instance.IsInHurrah)
        {
            int currentScore = BattleManager.Instance.scoreManager.GetTotalScore();
            if (starRank.currentValue != currentScore)
            {
                starRank.SetValue(currentScore);
            }
        }
    }

    /// <summary>
    /// Finishes a game whose time ran out while cards were mid-turn; it does nothing unless an end
    /// is pending and the mode is still PLAYING.
    /// </summary>
    private void OneTurnComplete()
    {
        if (isWaitingGameEnd && gameModeState == EGameModeState.PLAYING)
        {
            FinishGameMode();
            isWaitingGameEnd = false;
        }
    }

    /// <summary>
    /// Bonus time is survivalIncreaseTimePerSymbol times eliminateSymbolNum raised to powFactor,
    /// rounded. For example, 2 × 3^1.5 ≈ 10.39 gives 10. Failed attempts and hurrah give nothing.
    /// </summary>
    private void OnTryEliminateSymbol(bool isSuccess)
    {
        if (isSuccess && !BattleManager.Instance.IsInHurrah)
        {
            int incrementTime = Mathf.RoundToInt(battleData.survivalIncreaseTimePerSymbol * Mathf.Pow(cardController.eliminateSymbolNum, battleData.powFactor));
            timeCountDowner.AddIncrementTime(incrementTime);
            view.ShowSurvivalTime();
        }
    }

    /// <summary>
    /// The story plays only in enable_play state and switches the mode to STORYING; any other state
    /// goes straight to the tutorial trigger.
    /// </summary>
    protected override void PlayIntroStory()
    {
        if (storyController.IntroStoryState == StoryController.EStoryState.enable_play)
        {
            gameModeState = EGameModeState.STORYING;
            view.SetIntroStoryDisplay(true);
            storyController.PlayIntroStory();
        }
        else
        {
            // The coroutine runs on the TutorialManager singleton, not on this component.
            MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedTriggerTutorial());
        }
    }

    /// <summary>
    /// Waits until the end of the frame, then fires the PVE level tutorial trigger for the current
    /// mission id.
    /// </summary>
    private IEnumerator DelayedTriggerTutorial()
    {
        yield return new WaitForEndOfFrame();
        MonoSingleton<TutorialManager>.instance.OnTrigger(
            typeof(PVELevelTutorialTrigger), BattleManager.Instance.battleData.missionId);
    }
}
