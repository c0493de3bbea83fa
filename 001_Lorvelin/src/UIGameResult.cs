/*
 * Fills the end-of-game result panel from a GameResult. It shows the win or lose hint, keeps the
 * basic, added and total scores in fields, and shows the high-score record and the new-record
 * hint. It sets star sprites from the rank and writes the extra-goal line from the battle
 * manager's data. Update then writes the stored total into the score text every frame, while
 * ChangeScore can count totalBasicScore up toward that total over time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGameResult : MonoBehaviour
{
    [SerializeField]
    private GameObject winHint;
    [SerializeField]
    private GameObject loseHint;
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private Text highScoreRecordText;
    [SerializeField]
    private GameObject newHighScoreHint;
    [SerializeField]
    private Image[] stars;
    [SerializeField]
    private Sprite fullStarSprite;
    [SerializeField]
    private Sprite emptyStarSprite;
    [SerializeField]
    private Text extraGoalText;


    private int totalBasicScore;
    private int totalAddScore;
    private int totalScore;

    private bool notStartChange = true;

    public void SetGameResult(GameResult result)
    {
        if (result.isWin)
        {
            loseHint.SetActive(false);
            winHint.SetActive(true);
        }
        else
        {
            loseHint.SetActive(true);
            winHint.SetActive(false);
        }

        totalBasicScore = result.gameScoreResult.totalBasicScore;
        totalAddScore = result.gameScoreResult.totalAddScore;
        totalScore = result.gameScoreResult.totalScore;
        highScoreRecordText.text = result.gameScoreResult.highRecordScore.ToString();

        // Rank level counts from zero, so the star count is one more: a rank cast to 0 lights one
        // star and 2 lights three.
        FillStar((int)result.rankLevel + 1);

        newHighScoreHint.SetActive(result.gameScoreResult.isNewHighScore);
        // Reads the goals from BattleManager.Instance, so the battle data must still exist when
        // the panel is filled.
        updateExtraGoal(BattleManager.Instance.battleData.extraGoalDic);

    }

    /// <summary>
    /// Each matching entry overwrites the text, so with several goals only the last one iterated
    /// stays shown, and an empty dictionary leaves the text empty. ITEM and COMBO entries need a
    /// GoalData value for the as-cast to give their counts.
    /// </summary>
    private void updateExtraGoal(Dictionary<EExtraGoal, Object> extraGoalDic)
    {
        extraGoalText.text = string.Empty;
        GoalData data;
        foreach (KeyValuePair<EExtraGoal, Object> pair in extraGoalDic)
        {
            data = pair.Value as GoalData;
            switch (pair.Key)
            {
                case EExtraGoal.ITEM:
                    extraGoalText.text = string.Format("Extra Goal : Gold {0}/{1}", data.currentCount, data.goalCount);
                    break;
                case EExtraGoal.COMBO:
                    extraGoalText.text = string.Format("Extra Goal : Combo {0}/{1}", data.currentCount, data.goalCount);
                    break;
                default:
                    Debug.Log("No this kind of extra goal!!!");
                    break;
            }
        }
    }

    /// <summary>
    /// Clamps starNum to the array length, then gives the first starNum images the full sprite and
    /// the rest the empty one; starNum 5 with 3 images fills all 3, and starNum 0 empties all.
    /// </summary>
    private void FillStar(int starNum)
    {
        if (starNum > stars.Length)
        {
            starNum = stars.Length;
        }

        for (int i = 0; i < starNum; i++)
        {
            stars[i].sprite = fullStarSprite;
        }

        for (int i = starNum; i < stars.Length; i++)
        {
            stars[i].sprite = emptyStarSprite;
        }
    }

    private void Update()
    {
        if (totalBasicScore < totalScore)
        {
            scoreText.text = totalScore.ToString();
        }
        else if (totalBasicScore >= totalScore)
        {
            scoreText.text = totalScore.ToString();
        }
    }

    /// <summary>
    /// After a 1.5 s delay, adds a random step to totalBasicScore every 0.05 s until it reaches
    /// totalScore. The int Random.Range excludes its max, so totalScore 1000 gives steps of 0 to
    /// 79.
    /// </summary>
    IEnumerator ChangeScore()
    {
        yield return new WaitForSeconds(1.5f);

        while (totalBasicScore < totalScore)
        {
            int change = Random.Range(0, (int)(totalScore * 0.08));
            totalBasicScore += change;
            yield return new WaitForSeconds(0.05f);
        }

        notStartChange = true;
    }
}
