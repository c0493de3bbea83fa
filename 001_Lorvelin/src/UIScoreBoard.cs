using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  ScoreBoard on left top
/// </summary>
public class UIScoreBoard : MonoBehaviour {

  public delegate void OnScoreChangedInBoard(int score);
  public static event OnScoreChangedInBoard onScoreChangedInBoard;

  [SerializeField]
  private Text uiScoreBoardText;

  private int score;

  private UIStarRankBar starRankBar;

  /// <summary>
  /// Subscribes once in Awake and unsubscribes in OnDestroy. Calling InitScoreBoard again would add
  /// a second subscription.
  /// </summary>
  void Awake() {
    InitScoreBoard();
  }

  /// <summary>
  /// initial score board
  /// </summary>
  public void InitScoreBoard() {
    UIScoreSettle.onScoreReached += ScoreReached;
    UISymbolComboScore.onComboScoreShowFinished += ScoreReached;
    EventDispatcher.Instance.RegistEventListener("UpdateClassicScoreEvent", UpdateClassicScoreListener);
  }

  void OnDestroy() {
    UIScoreSettle.onScoreReached -= ScoreReached;
    UISymbolComboScore.onComboScoreShowFinished -= ScoreReached;
    EventDispatcher.Instance.RemoveEventListener("UpdateClassicScoreEvent", UpdateClassicScoreListener);
  }

  public void SetActiveOrNot(bool isActive) {
    gameObject.SetActive(isActive);

    if (isActive) {
      ResetScore();
    }
  }

  /// <summary>
  /// Resets the score without raising onScoreChangedInBoard, unlike SetScore.
  /// </summary>
  private void ResetScore() {
    score = 0;
    // The n0 format adds group separators per culture, so 12345 shows as "12,345" in English.
    uiScoreBoardText.text = string.Format("{0:n0}", score);
  }

  /// <summary>
  /// reset level score to 0 when a new game start
  /// </summary>
  /// <param name="score"></param>
  public void SetScore(int score) {
    this.score = score;
    uiScoreBoardText.text = string.Format("{0:n0}", this.score);

    if (onScoreChangedInBoard != null) {
      onScoreChangedInBoard(this.score);
    }
  }

  /// <summary>
  /// update score board with score from evnet data
  /// </summary>
  /// <param name="eb"></param>
  private void UpdateClassicScoreListener(EventBase eb) {
    // The event replaces the total instead of adding to it. Convert throws if the event value is
    // not numeric.
    score = System.Convert.ToInt32(eb.eventValue);

    uiScoreBoardText.text = string.Format("{0:n0}", score);

    if (onScoreChangedInBoard != null) {
      onScoreChangedInBoard(score);
    }
  }

  /// <summary>
  /// event handler to update score board when scores arrived from Scoresettle object
  /// </summary>
  /// <param name="score">score.</param>
  private void ScoreReached(int score) {
    // Score chunks from settle animations and combos add to the running total.
    this.score += score;
    this.uiScoreBoardText.text = string.Format("{0:n0}", this.score);

    // The star bar is looked up by object name only until it has been found once.
    if (starRankBar == null && GameObject.Find("UIStarRankBar")) {
      starRankBar = GameObject.Find("UIStarRankBar").GetComponent<UIStarRankBar>();
    }

    if (starRankBar != null) {
      starRankBar.starRank.SetValue((float)System.Convert.ToDouble(this.score));
    }
  }
}
