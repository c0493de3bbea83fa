using System;
using UnityEngine;

/// <summary>
/// Multiplies the wait between boss tricks by the power's first parameter while active.
/// </summary>
public class LorvelinSkillTrickIntervalChangeBuff : LorvelinSkillBuff
{
    public override void CastBuff()
    {
        base.CastBuff();
        BattleManager.Instance.trickManager.TrickIntervalMul = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0]);
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        BattleManager.Instance.trickManager.TrickIntervalMul = 1;
    }
}
