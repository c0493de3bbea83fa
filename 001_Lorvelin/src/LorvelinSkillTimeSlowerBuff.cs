using UnityEngine;

/// <summary>
/// Holds only the base behaviour; casting applies no effect of its own.
/// </summary>
public class LorvelinSkillTimeSlowerBuff : LorvelinSkillBuff
{
    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
    }

    /// <summary>
    /// CastBuff is a must implemented function inherited from LorvelinSkillBuff. This function cast the buff effect of skill.
    /// </summary>
    public override void CastBuff()
    {
        base.CastBuff();

    }
}
