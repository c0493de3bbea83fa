/*
 * Runs the step-limited mode. After an optional intro story it sets up the step counter from
 * limitationStep, star thresholds from the battle data and card controller events, then plays
 * until the steps run out. Update feeds the total score into the star rank and flags the end when
 * no steps are left. The mode finishes at the next completed elimination turn, and the result
 * takes its win flag from the rank reached.
 */
using UnityEngine;
using System.Collections;

public class LorvelinGameModeStepByStep : LorvelinGameMode
{
    public GameStepCounter gameStepCounter
    {
        get;
        private set;
    }

    private bool isWaitingGameEnd;

    private BattleData battleData;

    public ViewGameModeStepByStep view;

    void Awake()
    {
        gameMode = EGameMode.STEP_BY_STEP;

        gameStepCounter = gameObject.AddComponent<GameStepCounter>();
        starRank = gameObject.AddComponent<StarRank>();

        view = gameObject.AddComponent<ViewGameModeStepByStep>();
    }

    public override void StartGameMode()
    {
        if (storyController != null)
        {
            PlayIntroStory();
        }
        // The coroutine runs whether or not a story played, and it waits for the intro itself.
        StartCoroutine(DelayStartGameMode());
    }

    protected override IEnumerator DelayStartGameMode()
    {
        // yield return 0 waits one frame per check, so setup starts the frame after the intro
        // stops playing.
        while (storyController != null && storyController.IntroStoryState == StoryController.EStoryState.playing)
        {
            yield return 0;
        }

        view.SetIntroStoryDisplay(false);

        //init game data
        gameModeState = EGameModeState.INITING;
        battleData = BattleManager.Instance.battleData;
        gameStepCounter.InitGameStepCounter(battleData.limitationStep);
        float[] rankValues = { battleData.oneStarScore, battleData.twoStarScore, battleData.threeStarScore };
        starRank.InitStarRank(rankValues, StarRank.ERankType.SCORE);
        isWaitingGameEnd = false;
        view.InitView();

        // Survival steps are wired only when the level grants them.
        if (battleData.survivalIncreaseStepPerSymbol > 0)
        {
            cardController.onTryToEliminateSymbol += OnTryElimateSymbol;
        }
        cardController.onEliminateSymbolsComplete += OneTurnComplete;
        cardController.InitCards();

        gameModeState = EGameModeState.PLAYING;
    }

    public override void ResetGameMode()
    {
        cardController.onTryToEliminateSymbol -= OnTryElimateSymbol;
        cardController.onEliminateSymbolsComplete -= OneTurnComplete;
    }

    public override GameResult GetGameResult(GameResult result)
    {
        var lastResult = new GameResult(result);
        lastResult.gameScoreResult = BattleManager.Instance.scoreManager.GetResultScore();
        lastResult.rankLevel = starRank.currentRankLevel;
        // A win is any rank level whose underlying value is 0 or above.
        if (lastResult.rankLevel >= 0)
        {
            lastResult.isWin = true;
        }
        else
        {
            lastResult.isWin = false;
        }
        return lastResult;
    }

    public override void DestroyGameMode()
    {
        gameStepCounter.DestroyGameStepCounter();
        starRank.DestroyStarRank();
        cardController.onTryToEliminateSymbol -= OnTryElimateSymbol;
        cardController.onEliminateSymbolsComplete -= OneTurnComplete;
        base.DestroyGameMode();
    }

    void Update()
    {
        if (gameModeState == EGameModeState.STORYING)
        {
            return;
        }

        if (gameModeState == EGameModeState.PLAYING)
        {
            // The flag is cleared only when the mode starts. Once steps hit zero, the game ends at
            // the next completed turn, which lets the last move's elimination finish first.
            if (gameStepCounter.leftStep == 0)
            {
                isWaitingGameEnd = true;
            }
            starRank.SetValue(BattleManager.Instance.scoreManager.GetTotalScore());
        }
    }

    private void OneTurnComplete()
    {
        if (isWaitingGameEnd && gameModeState == EGameModeState.PLAYING)
        {
            FinishGameMode();
        }
    }

    private void OnTryElimateSymbol(bool isSuccess)
    {
        // Only eliminations of more than two symbols earn steps. With 0.1 per symbol and powFactor
        // 2, eliminating 3 adds round(0.9) = 1 step and eliminating 4 adds round(1.6) = 2.
        if (isSuccess && cardController.eliminateSymbolNum > 2)
        {
            var stepAdd = Mathf.RoundToInt(battleData.survivalIncreaseStepPerSymbol * Mathf.Pow(cardController.eliminateSymbolNum, battleData.powFactor));
            Debug.Log("AddSurvivalStep = " + stepAdd);
            gameStepCounter.AddSurvivalStep(stepAdd);
            view.ShowSurvivalStep();
        }
    }

    protected override void PlayIntroStory()
    {
        // Only a playable intro switches the mode to STORYING, which makes Update return early.
        if (storyController.IntroStoryState == StoryController.EStoryState.enable_play)
        {
            gameModeState = EGameModeState.STORYING;
            view.SetIntroStoryDisplay(true);
            storyController.PlayIntroStory();
        }
    }
}
