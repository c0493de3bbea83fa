using UnityEngine;
using System.Collections;

/*
 * Each scene has one instance of this type
 */
public class UIScoreSettleGroup : MonoBehaviour {

  public UIScoreSettle[] settleScores;

  // score of all
  private int totalScore;

  // to governs the time required for the anim of score to come to score board before next anime can appear
  private float currentWaitScoreShowTime;

  public UIScoreSettleGroup() {

  }

  /// <summary>
  /// When every slot is in use, the score is dropped and never reaches the board.
  /// </summary>
  public void AddScore(int score) {
    foreach (var settleScore in settleScores) {
      if (settleScore.IsUsed == false) {
        StartCoroutine(ShowScoreUI(settleScore, score));
        break;
      }
    }
  }

  public void AddScore(string scoreType, int score) {
    foreach (var settleScore in settleScores) {
      if (settleScore.IsUsed == false) {
        StartCoroutine(ShowScoreUI(settleScore, scoreType, score));
        break;
      }
    }
  }

  /// <summary>
  /// /delay for next score show
  /// </summary>
  private float addScoreShowDelay = 1f;

  /// <summary>
  /// anim before showing score text on screen
  /// </summary>
  /// <param name="scoreSettle"></param>
  /// <returns></returns>
  private IEnumerator ShowScoreUI(UIScoreSettle scoreSettle, int score) {
    scoreSettle.IsUsed = true;

    // keep a score slot used until used its time for delaying score show.
    float oldWaitScoreShowTime = currentWaitScoreShowTime;
    currentWaitScoreShowTime = addScoreShowDelay;
    yield return new WaitForSeconds(oldWaitScoreShowTime);

    scoreSettle.SetScore(score);
    scoreSettle.gameObject.SetActive(true);
  }

  private IEnumerator ShowScoreUI(UIScoreSettle scoreSettle, string scoreType, int score) {
    scoreSettle.IsUsed = true;

    // keep a score slot used until used its time for delaying score show.
    float oldWaitScoreShowTime = currentWaitScoreShowTime;
    currentWaitScoreShowTime = addScoreShowDelay;
    yield return new WaitForSeconds(oldWaitScoreShowTime);

    scoreSettle.SetScore(scoreType, score);
    scoreSettle.gameObject.SetActive(true);
  }

  /// <summary>
  /// record time required for the score(s) reach scoreboard.
  /// </summary>
  private void Update() {
    // Counts the stagger delay down to zero, clamping any negative overshoot.
    if (currentWaitScoreShowTime > 0) {
      currentWaitScoreShowTime -= Time.deltaTime;
    } else {
      currentWaitScoreShowTime = 0f;
    }
  }
}
