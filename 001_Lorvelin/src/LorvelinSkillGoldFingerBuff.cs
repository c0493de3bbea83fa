/*
 * Stores the first power parameter, truncated to an int, in the static bonusScore field, which all
 * instances share and which can be read without a reference; the latest initialisation wins.
 */
using System;
using UnityEngine;

public class LorvelinSkillGoldFingerBuff : LorvelinSkillBuff
{
    public static int bonusScore;

    private int totalScore;

    public void SetClickedSymbol(Symbol symbol)
    {
    }

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
        bonusScore = (int)Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0]);
    }
}
