/*
 * Multiplies the battle's total score by a factor and shows the gain. Start caches the score board
 * and the combo score group. CastBuff computes the new total, pushes the gain, base score and
 * total to the score manager and star rank, and updates whichever UI pieces were found.
 */
using System;
using UnityEngine;

public class LorvelinSkillScoreMasterBuff : LorvelinSkillBuff
{
    private float factor;

    private int totalScore;
    private int totalAddScore;

    private UIScoreBoard uiScoreBoard;
    private UISymbolComboScoreGroup totalComboScore;

    // Use this for initialization
    void Start()
    {
        if (UIGamePlayControl.Instance != null)
        {
            uiScoreBoard = UIGamePlayControl.Instance.uiScoreBoard;
        }
        totalComboScore = BattleManager.Instance.scoreManager.GetSymbolComboScoreGroup();
    }

    //initial function
    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);

        // Parsed with the invariant culture, so a value such as 1.5 reads the same under any
        // locale.
        this.factor = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0], System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// CastBuff is a must implemented function inherited from LorvelinSkillBuff. This function cast the buff effect of skill.
    /// </summary>
    public override void CastBuff()
    {
        base.CastBuff();
        int oldScore = BattleManager.Instance.scoreManager.GetTotalScore();
        // Rounded to the nearest integer: 1234 at factor 1.5 gives 1851, so the gain shown is 617;
        // a factor below 1 gives a negative gain.
        totalScore = (int)Mathf.Round(oldScore * factor);
        totalAddScore = totalScore - oldScore;

        MonoSingleton<GlobalUIHint>.instance.ShowTextHint(lorvelinSkill.SkillProperty.name + "\n" + totalAddScore, 1.5f, 2, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 0.5f, false);
        BattleManager.Instance.scoreManager.SetTotalAddScore(totalAddScore);
        BattleManager.Instance.scoreManager.SetTotalBasicScore(oldScore);
        BattleManager.Instance.scoreManager.SetTotalScore(totalScore);
        BattleManager.Instance.currentGameModeEntity.starRank.SetValue(totalScore);

        if (uiScoreBoard != null)
        {
            uiScoreBoard.SetScore(totalScore);
        }

        if (totalComboScore != null)
        {
            totalComboScore.ShowTotalComboScore(totalAddScore);
        }
    }
}
