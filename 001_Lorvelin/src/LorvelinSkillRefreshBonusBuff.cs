/*
 * Grants extra card refreshes: each CastBuff adds power parameter 0, truncated to an int (2.9
 * becomes 2), to the refresh button's refresh times.
 */
using System;
using UnityEngine;

public class LorvelinSkillRefreshBonusBuff : LorvelinSkillBuff
{
    private float bonus;

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);

        bonus = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0]);
    }

    public override void CastBuff()
    {
        base.CastBuff();

        UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.AddRefreshTimes((int)bonus);
    }
}
