/*
 * Raises three chance values in the battle data while the buff is active and restores them when it
 * ends. CastBuff saves the current values once, then sets each to its saved value plus the
 * matching power parameter, capped at 1. Because the sum always starts from the saved value,
 * casting again does not stack. DestroyBuffEffect writes the saved values back and clears
 * originsSaved, so the next cast saves afresh.
 */
using System;
using UnityEngine;

public class LorvelinSkillLuckFeelingBuff : LorvelinSkillBuff
{
    /// <summary>
    /// Add-ons come from power parameters 0, 1 and 2, in the same order as the three battle-data
    /// fields they raise.
    /// </summary>
    private float comboRefillChanceAddOn;
    private float twoPairChanceAddOn;
    private float newComboChangeAddOn;
    /// <summary>
    /// Saved in CastBuff on the first cast and written back in DestroyBuffEffect, so a second cast
    /// before destroy keeps the values saved at the first cast.
    /// </summary>
    private float comboRefillChanceOrign;
    private bool originsSaved;
    private float twoPairChanceOrign;
    private float newComboChangeOrign;

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);

        this.comboRefillChanceAddOn = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0]);
        this.twoPairChanceAddOn = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[1]);
        this.newComboChangeAddOn = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[2]);

    }

    public override void CastBuff()
    {
        base.CastBuff();
        if (!this.originsSaved)
        {
            this.comboRefillChanceOrign = BattleManager.Instance.battleData.percentRefillForDuplication;
            this.twoPairChanceOrign = BattleManager.Instance.battleData.percentHave2Matchable;
            this.newComboChangeOrign = BattleManager.Instance.battleData.percentDuplicateWhenSwitch;
            this.originsSaved = true;
        }

        //限制有效区间为[0,1]
        BattleManager.Instance.battleData.percentRefillForDuplication = this.comboRefillChanceOrign + this.comboRefillChanceAddOn > 1 ? 1 : this.comboRefillChanceOrign + this.comboRefillChanceAddOn;
        // Same cap as above: for example, a saved 0.3 plus an add-on of 0.9 gives 1.2, which is
        // stored as 1, while 0.3 plus 0.2 stays 0.5.
        BattleManager.Instance.battleData.percentHave2Matchable = this.twoPairChanceOrign + this.twoPairChanceAddOn > 1 ? 1 : this.twoPairChanceOrign + this.twoPairChanceAddOn;
        BattleManager.Instance.battleData.percentDuplicateWhenSwitch = this.newComboChangeOrign + this.newComboChangeAddOn > 1 ? 1 : this.newComboChangeOrign + this.newComboChangeAddOn;

    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        BattleManager.Instance.battleData.percentRefillForDuplication = this.comboRefillChanceOrign;
        BattleManager.Instance.battleData.percentHave2Matchable = this.twoPairChanceOrign;
        BattleManager.Instance.battleData.percentDuplicateWhenSwitch = this.newComboChangeOrign;
        this.originsSaved = false;

    }
}
