/*
 * Shows one floating combo-score label, placed at a symbol or at a given position. It shows bonus
 * text for a golden-finger first hit and colours the score text by symbol colour, or by a gradient
 * in fury mode. It shows a multiplier when above one and grows the label's scale with combo level.
 * It keeps score times multiplier, plus any bonus added later, and passes that total to the static
 * finish event when the label hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISymbolComboScore : MonoBehaviour
{
    /// <summary>
    /// Scale growth per combo level, used by the symbol overload and by the width estimate; level 3
    /// gives 1.165.
    /// </summary>
    private const float normal_scale_increase = 0.055f;
    private const float fury_scale = 1.33f;

    [SerializeField]
    private Text comboScoreText;
    [SerializeField]
    private Text multiplierText;
    [SerializeField]
    private Text bonusScoreText;
    [SerializeField]
    private Gradient gradientComponent;
    [SerializeField]
    private RectTransform myRectTransform;
    [SerializeField]
    private RectTransform canvasRectTransform;

    public delegate void OnComboScoreShowFinished(int score);
    /// <summary>
    /// Static, so one subscriber hears every label's finish and receives its accumulated
    /// totalScore.
    /// </summary>
    public static event OnComboScoreShowFinished onComboScoreShowFinished;

    private int totalScore;

    public void ShowComboScore(int level, Vector3 pos, int score, ESymbolColor color, int multiplier, bool isLuck, bool isGoldenFinger, bool isFurying)
    {
        int bonusScore = 0;
        // The golden-finger bonus only applies at level 0, scaled by the fury controller's
        // ScoreFactor in fury mode. The main text shows score minus bonus, so score 1200 with
        // bonus 200 shows "1,000" and "+200".
        if (level == 0 && isGoldenFinger)
        {
            bonusScore = isFurying ? (int)(LorvelinSkillGoldFingerBuff.bonusScore * BattleManager.Instance.furyModeController.ScoreFactor) : LorvelinSkillGoldFingerBuff.bonusScore;
            bonusScoreText.text = "+" + string.Format("{0:n0}", bonusScore);
        }
        else
        {
            bonusScoreText.text = string.Empty;
        }

        gradientComponent.enabled = isFurying;
        comboScoreText.color = isFurying ? Color.white : SymbolColor.GetSymbolColor(color);
        comboScoreText.text = string.Format("{0:n0}", score - bonusScore);

        if (multiplier > 1)
        {
            multiplierText.text = "x" + multiplier;
        }
        else
        {
            multiplierText.text = string.Empty;
        }

        transform.position = pos;
        // The reported total includes the multiplier, while the text shows the score before it.
        totalScore = score * multiplier;
        // Multiplies the current scale, so it depends on ShowComboScoreFinish or the group reset
        // having set it back to one; level 2 gives 1.16, and 1.74 in fury.
        transform.localScale = (1 + level * 0.08f) * transform.localScale;

        if (isFurying)
        {
            transform.localScale *= 1.5f;
        }

        gameObject.SetActive(true);
    }

    public void ShowComboScore(Symbol symbol, int level, int score, int multiplier, bool isGoldenFinger, bool isFurying)
    {
        int bonusScore = 0;
        if (symbol.IsPlayerClicked && level == 0 && isGoldenFinger)
        {
            bonusScore = isFurying ? (int)(LorvelinSkillGoldFingerBuff.bonusScore * BattleManager.Instance.furyModeController.ScoreFactor) : LorvelinSkillGoldFingerBuff.bonusScore;
            bonusScoreText.text = "+" + string.Format("{0:n0}", bonusScore);
        }
        else
        {
            bonusScoreText.text = string.Empty;
        }

        gradientComponent.enabled = isFurying;
        comboScoreText.color = isFurying ? Color.white : SymbolColor.GetSymbolColor(symbol.SymbolIconColor);
        comboScoreText.text = string.Format("{0:n0}", score - bonusScore);

        if (multiplier > 1)
        {
            multiplierText.text = "x" + multiplier;
        }
        else
        {
            multiplierText.text = string.Empty;
        }

        transform.position = symbol.transform.position;
        totalScore = score * multiplier;
        transform.localScale *= 1 + level * normal_scale_increase;

        if (isFurying)
        {
            transform.localScale *= fury_scale;
        }

        gameObject.SetActive(true);

        // The screen-edge correction runs only in this overload.
        StartCoroutine(SelfAdaptionScreen(level, isFurying));
    }

    /// <summary>
    /// Waits to the end of the frame so the text rect reflects the new content, then estimates the
    /// label width and shifts the label inward if it would cross the canvas edge. With a 1000-wide
    /// canvas, x 600 and width 200, offset is 550 + 100 - 500 = 150, and the new x is 600 - 150 +
    /// 50 = 500.
    /// </summary>
    private IEnumerator SelfAdaptionScreen(int level, bool isFurying)
    {
        yield return new WaitForEndOfFrame();

        // The estimate always includes one fury_scale factor, and fury mode adds a second.
        float width = comboScoreText.rectTransform.sizeDelta.x * 0.8f * fury_scale * (1 + level * normal_scale_increase);
        width *= isFurying ? fury_scale : 1;
        float offset = Mathf.Abs(myRectTransform.localPosition.x - 50) + 0.5f * width - canvasRectTransform.sizeDelta.x * 0.5f;
        if (offset > 0)
        {
            offset = myRectTransform.localPosition.x - 50 < 0 ? offset : -offset;
            myRectTransform.localPosition = new Vector3(myRectTransform.localPosition.x + offset + 50,
                myRectTransform.localPosition.y, myRectTransform.localPosition.z);
        }
    }

    /// <summary>
    /// Adds to the total reported at finish and replaces the bonus text.
    /// </summary>
    public void ShowBonusScore(int bonusScore)
    {
        totalScore += bonusScore;
        bonusScoreText.text = string.Format("+{0}", bonusScore);
    }

    /// <summary>
    /// Resets scale to one so the next show multiplies from a clean base, then reports the total to
    /// subscribers.
    /// </summary>
    private void ShowComboScoreFinish()
    {
        gameObject.SetActive(false);
        transform.localScale = new Vector3(1, 1, 1);
        if (onComboScoreShowFinished != null)
            onComboScoreShowFinished(totalScore);
    }
}
