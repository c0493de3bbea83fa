/*
 * Pools UISymbolComboScore labels. Each show request takes the first inactive label and forwards
 * its arguments to it. When every label is active, the request logs an error and is dropped. The
 * group also resets all labels and passes totals on to one UITotalComboScore.
 */
using UnityEngine;

public class UISymbolComboScoreGroup : MonoBehaviour {

    [SerializeField]
    public UISymbolComboScore[] symbolComboScoreTexts;

    [SerializeField]
    private UITotalComboScore totalComboScore;

    /// <summary>
    /// The defaults give a plain label: multiplier 1 shows no "x" text, and no bonus or fury
    /// styling is applied.
    /// </summary>
    public void ShowComboScore(int level, Vector3 pos, int comboSocre, ESymbolColor color, int multiplier = 1, bool isLuck = false, bool isGoldenFinger = false, bool isFurying = false)
    {
        UISymbolComboScore uiSymbolComboScore = GetFreeComboScoreText();

        if (uiSymbolComboScore == null)
        {
            Debug.LogError("no combo score text available");
            return;
        }

        uiSymbolComboScore.ShowComboScore(level, pos, comboSocre, color, multiplier, isLuck, isGoldenFinger, isFurying);
    }

    public void ShowComboScore(Symbol symbol, int level, int comboSocre, int multiplier = 1, bool isGoldenFinger = false, bool isFurying = false)
    {
        UISymbolComboScore uiSymbolComboScore = GetFreeComboScoreText();

        if (uiSymbolComboScore == null)
        {
            Debug.LogError("no combo score text available");
            return;
        }

        uiSymbolComboScore.ShowComboScore(symbol, level, comboSocre, multiplier, isGoldenFinger, isFurying);
    }

    /// <summary>
    /// Hiding directly skips ShowComboScoreFinish, so no event fires; the scales are reset here.
    /// </summary>
    public void ResetAllUISymbolComboScores()
    {
        foreach (UISymbolComboScore score in symbolComboScoreTexts)
        {
            score.transform.localScale = Vector3.one;
            score.gameObject.SetActive(false);
        }
    }

    public void ShowTotalComboScore(int totalScore)
    {
        totalComboScore.ShowScore(totalScore);
    }

    /// <summary>
    /// Scans in array order, so lower indices are reused first; activeSelf ignores whether a parent
    /// is inactive.
    /// </summary>
    private UISymbolComboScore GetFreeComboScoreText()
    {
        for (int i = 0; i < symbolComboScoreTexts.Length; i++)
        {
            if (!symbolComboScoreTexts[i].gameObject.activeSelf)
            {
                return symbolComboScoreTexts[i];
            }
        }

        return null;
    }
}
