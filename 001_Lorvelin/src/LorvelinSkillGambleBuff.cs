/*
 * Adds a side effect only to SkillBlockBuffExpression, which disables input and starts a coroutine
 * that re-enables it 3 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LorvelinSkillGambleBuff : LorvelinSkillBuff
{
    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
    }

    public override void CastBuff()
    {
        base.CastBuff();
    }

    public override void SkillBlockBuffExpression()
    {
        base.SkillBlockBuffExpression();
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        base.StartCoroutine(this.DelaySetInput());
    }

    private IEnumerator DelaySetInput()
    {
        // Each call starts its own timer, so two calls made 1 s apart re-enable input 3 s after
        // the first call.
        yield return new WaitForSeconds(3f);
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
        yield break;
    }
}
