using System;
using UnityEngine;

/// <summary>
/// Multiplies the length of boss tricks by the power's first parameter while active.
/// </summary>
public class LorvelinSkillTrickLengthChangeBuff : LorvelinSkillBuff
{
    private float lengthMul = 1;

    public override void CastBuff()
    {
        base.CastBuff();
        lengthMul = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0]);
        BattleManager.Instance.trickManager.ChangeTrickLength(lengthMul);
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        BattleManager.Instance.trickManager.ChangeTrickLength(1 / lengthMul);
        lengthMul = 1;
    }
}
