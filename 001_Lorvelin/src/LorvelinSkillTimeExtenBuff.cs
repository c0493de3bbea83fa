/*
 * In time-challenge mode, adds extendedTime to the countdown and shows the increment and the skill
 * name; in any other game mode the cast does nothing beyond the base class.
 */
using System;
using UnityEngine;

public class LorvelinSkillTimeExtenBuff : LorvelinSkillBuff
{
    private float extendedTime;

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);

        extendedTime = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0]);
    }

    public override void CastBuff()
    {
        base.CastBuff();
        // The mode check guards the explicit cast below, which would throw if the game mode entity
        // were of another type.
        if (BattleManager.Instance.currentGameMode == EGameMode.TIME_CHALLENGE)
        {
            LorvelinGameModeTimeChallenge timeChallengeMode = (LorvelinGameModeTimeChallenge)BattleManager.Instance.currentGameModeEntity;

            timeChallengeMode.timeCountDowner.AddIncrementTime(extendedTime);
            UIManagerForBattle.Instance.uiGamePlayControl.ShowSurvivalIncrement(extendedTime);

            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(lorvelinSkill.SkillProperty.name, 2, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f, true);

        }

    }
}
