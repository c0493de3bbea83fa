using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI score settle show
/// </summary>
public class UIScoreSettle : MonoBehaviour {

  /// <summary>
  /// Raised with this slot's score when its fly animation reaches the board.
  /// </summary>
  public delegate void OnScoreReached(int score);
  public static event OnScoreReached onScoreReached;

  private int score;
  /// <summary>
  /// True from the moment a group reserves this slot until InActiceSelf frees it.
  /// </summary>
  public bool IsUsed { get; set; }

  /// <summary>
  /// display text
  /// </summary>
  [SerializeField]
  private Text scoreText;

  void Awake() {
    IsUsed = false;
  }
  public void SetScore(int score) {
    this.score = score;
    scoreText.text = string.Format("{0}", score);
  }

  public void SetScore(string scoreType, int score) {
    this.score = score;
    scoreText.text = scoreType + "  " + score;
  }

  /// <summary>
  /// when anim move score UI to score board
  /// </summary>
  public void ScoreAnimReachScoreBoard() {
    if (onScoreReached != null) {
      onScoreReached(score);
    }
  }


  /// <summary>
  /// Hides the slot and returns it to the free pool of the group.
  /// </summary>
  public void InActiceSelf() {
    gameObject.SetActive(false);
    IsUsed = false;
  }
}
