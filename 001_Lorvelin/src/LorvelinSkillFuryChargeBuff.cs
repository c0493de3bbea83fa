/*
 * On cast, sets the super charge per symbol to chargeMagnitude times furyChargeTarget; for
 * example, 0.05 × 200 gives 10. DestroyBuffEffect restores the value through
 * ReCoverSuperChargePerSymbol.
 */
using System;
using UnityEngine;

public class LorvelinSkillFuryChargeBuff : LorvelinSkillBuff
{
    private float chargeMagnitude;

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
        this.chargeMagnitude = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0]);
    }

    public override void CastBuff()
    {
        base.CastBuff();
        float furyChargeTarget = BattleManager.Instance.battleData.furyChargeTarget;
        BattleManager.Instance.furyModeController.SetSuperChargePerSymbol(this.chargeMagnitude * furyChargeTarget);
    }

    public override void DestroyBuffEffect()
    {
        // Removes only the first countdown through StopBuff rather than clearing them all, and
        // leaves isCast to follow the remaining count.
        base.StopBuff(0);
        BattleManager.Instance.furyModeController.ReCoverSuperChargePerSymbol();
    }
}
