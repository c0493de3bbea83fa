/*
 * Reads factor from the first power parameter and passes it to SetFuryChargePerSymbol on each
 * cast; no override here restores the value when the buff ends.
 */
using System;
using UnityEngine;

public class LorvelinSkillFuryMasterBuff : LorvelinSkillBuff
{
    private float factor;

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
        factor = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0]);
    }

    public override void CastBuff()
    {
        base.CastBuff();
        BattleManager.Instance.furyModeController.SetFuryChargePerSymbol(factor);
    }
}
