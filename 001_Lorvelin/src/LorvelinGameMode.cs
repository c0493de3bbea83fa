/*
 * Base class for battle game modes. Subclasses override the empty start, reset and intro hooks,
 * while the base ends a battle, builds results and owns the story controller. FinishGameMode tears
 * down fury, switches to menu music, marks the mode OVER and raises the static onGameModeFinished
 * event.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 所有游戏模式的父类
/// </summary>
public class LorvelinGameMode : MonoBehaviour
{
    //归类与封装游戏类型 随着游戏模式增加而扩充
    public static event OnGameModeFinish onGameModeFinished;

    public enum EGameModeState
    {
        UN_KNOWN,
        STORYING,// Lorvelin is storying
        COUNTDOWN, // Count down
        INITING,// Create the 8 symbol
        PLAYING,// After loading, that could operate the game
        OVER,// Until score dispaly end
    }

    public EGameMode gameMode
    {
        get;
        protected set;
    }

    public EGameModeState gameModeState;

    public CardController cardController;
    public CardControllerClassic cardControllerClassic;

    public StarRank starRank;

    public StoryController storyController;

    public BattleStartCountdown battleStartCountdown;

    public virtual void StartGameMode()
    {
    }

    protected virtual IEnumerator DelayStartGameMode()
    {
        yield return 0;
    }

    public virtual void ResetGameMode()
    {
    }

    public virtual void FinishGameMode()
    {
        //furyController Destroy
        BattleManager.Instance.furyModeController.DestroyFuryMode();
        AudioManager.Instance.PlayBGM("BGM_MainMenu", 1, true, true);
        gameModeState = EGameModeState.OVER;
        if (onGameModeFinished != null)
        {
            // The event is static, so handlers stay attached until they are removed and hear every
            // mode's finish.
            onGameModeFinished();
        }
    }

    public virtual GameResult GetGameResult(GameResult gameResult)
    {
        // The base copies only the gameplay statistics; the StepByStep override adds score, rank
        // and win on top.
        return new GameResult(gameResult);
    }

    /// <summary>
    /// 销毁游戏模式 先 destroy gameObject，再
    /// </summary>
    public virtual void DestroyGameMode()
    {
        // Unity defers the destruction to the end of the frame, so the story cleanup below still
        // runs.
        Destroy(gameObject);

        if (storyController != null)
        {
            storyController.DestroyStory();
            storyController = null;
        }
    }

    //start story
    public void InitStoryController(BattleData battleData, StoryDataManager storyDataManager, UIStoryDisplay uistoryDisplay)
    {
        storyController = new StoryController();
        storyController.InitStory(battleData, storyDataManager, uistoryDisplay);
    }
    protected virtual void PlayIntroStory()
    {
    }
    public virtual void PlayOutroStory()
    {
        // Needs a story controller. The outro plays only when its outro state is enable_play, and
        // the mode is put in STORYING first.
        if (storyController.OutroStoryState == StoryController.EStoryState.enable_play)
        {
            Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^OUTRO STORY START");
            gameModeState = EGameModeState.STORYING;
            storyController.PlayOutroStory();
            Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^^^^^OUTRO STORY OVER");
        }

    }
    //over story


    //综合关卡 游戏结束 数据
    public delegate void OnGameModeFinish();
}
