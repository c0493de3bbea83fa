/// <summary>
/// Extends a finished game result with the daily solo targets: the constructor copies the score,
/// rank level and counts, and the caller sets the reward flag and both comparison scores. The
/// properties compare the run's total with those targets.
/// </summary>
public class GameDailySoloResult : GameResult
{
	private const string LOC_DAILYSOLO_WIN = "LOC_DAILYSOLO_WIN";

	private const string LOC_DAILYSOLO_LOSE = "LOC_DAILYSOLO_LOSE";

	private const string LOC_EVENT_WIN_2 = "LOC_EVENT_WIN_2";

	private const string LOC_EVENT_LOSE_2 = "LOC_EVENT_LOSE_2";

	public bool hasReachedReward;

	public int scoreToBeat;

	public int yourOwnBestScore;

	public GameDailySoloResult(GameResult result)
	{
		gameScoreResult = result.gameScoreResult;
		rankLevel = result.rankLevel;
		itemCount = result.itemCount;
		combCount = result.combCount;
	}

	public int GetScoreToBeat
	{
		get
		{
			// The larger of the best score and the target; with total 500, own best 800 and target
			// 600 this is 800.
			return (GetBestScore < scoreToBeat) ? scoreToBeat : GetBestScore;
		}
	}

	public string ResultDialogue
	{
		get
		{
			if (!hasReachedReward)
			{
				// A total equal to scoreToBeat picks the win key.
				return (gameScoreResult.totalScore < scoreToBeat) ? LOC_DAILYSOLO_LOSE : LOC_DAILYSOLO_WIN;
			}
			return (gameScoreResult.totalScore < scoreToBeat) ? LOC_EVENT_LOSE_2 : LOC_EVENT_WIN_2;
		}
	}

	public int GetBestScore
	{
		get
		{
			return (gameScoreResult.totalScore < yourOwnBestScore) ? yourOwnBestScore : gameScoreResult.totalScore;
		}
	}
}
