/*
 * Carries end-of-battle numbers: score and rank results, the win flag, counts, and gameplay
 * statistics such as best combo, fury points and score, combo counts and elimination steps. The
 * copy constructor lets a game mode build its own result from the running statistics.
 */
using System.Collections.Generic;

public class GameResult
{
    //星级 分数结算的一些数据类型
    public GameScoreResult gameScoreResult;
    public StarRank.ERankLevel rankLevel;
    public bool isWin;
    public int itemCount;
    public int combCount;

    //gameplay timer recored
    public int gameplayComboMax;
    public float gameplayFuryPoints;
    public int gameplayFuryScore;
    public Dictionary<int, int> gameplayComboStorage;
    public int gameplayEliminationStep; // include trick step
    public int gameplayNotEliminationStep;
    public int gameplayLorvelinPowerScore;

    public GameResult()
    {
        gameplayComboMax = 0;
        gameplayFuryPoints = 0;
        gameplayFuryScore = 0;
        gameplayComboStorage = new Dictionary<int, int>();
        gameplayEliminationStep = 0;
        gameplayNotEliminationStep = 0;
        gameplayLorvelinPowerScore = 0;
    }

    /// <summary>
    /// Copies only the gameplay statistics; the score result, rank, win flag and item and comb
    /// counts keep their defaults. The combo dictionary is copied entry by entry, so later changes
    /// to either object stay separate, and a null source dictionary throws.
    /// </summary>
    public GameResult(GameResult result)
    {
        gameplayComboMax = result.gameplayComboMax;
        gameplayFuryPoints = result.gameplayFuryPoints;
        gameplayFuryScore = result.gameplayFuryScore;
        gameplayEliminationStep = result.gameplayEliminationStep;
        gameplayNotEliminationStep = result.gameplayNotEliminationStep;
        gameplayLorvelinPowerScore = result.gameplayLorvelinPowerScore;
        gameplayComboStorage = new Dictionary<int, int>();
        foreach (var item in result.gameplayComboStorage)
        {
            gameplayComboStorage.Add(item.Key, item.Value);
        }
    }
}
