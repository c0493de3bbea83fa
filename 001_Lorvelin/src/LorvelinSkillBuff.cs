/*
 * Base class for Lorvelin skill buffs that keeps the skill and battle references and runs the buff
 * timers. Each CastBuff with a positive buffDuration pushes one countdown into buffDurationList.
 * While isCast is set, Update ticks every countdown by deltaTime and calls StopBuff(i) once it
 * goes negative. isCast stays true while any countdown remains. A duration of exactly -1 makes
 * Update poll BuffOverConditionTest instead, and a subclass ends that kind of buff through
 * OnBuffOverConditionReached.
 */
using System.Collections.Generic;
using UnityEngine;

public class LorvelinSkillBuff : MonoBehaviour
{
    protected LorvelinSkill lorvelinSkill;

    protected LorvelinInBattle lorvelinInBattle;

    /// <summary>
    /// A value of zero or less adds no countdown; -1 marks a buff that ends on a condition rather
    /// than a time.
    /// </summary>
    protected float buffDuration;

    private bool isCast;

    /// <summary>
    /// Holds one remaining time per overlapping cast, so repeated casts stack independent
    /// countdowns.
    /// </summary>
    protected List<float> buffDurationList = new List<float>();

    public virtual void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        this.lorvelinSkill = lorvelinSkill;
        this.buffDuration = lorvelinSkill.SkillProperty.buffDuration;
        this.lorvelinInBattle = lorvelinInBattle;
    }

    public virtual void CastBuff()
    {
        this.isCast = true;
        if (this.buffDuration > 0f)
        {
            this.buffDurationList.Add(this.buffDuration);
        }
        this.ApplyCastVFX();
    }

    public virtual void SkillBlockBuffExpression()
    {
    }

    public virtual void ApplyCastVFX()
    {
        UIGamePlayControl.Instance.PlayLorvelinSkillCastVFX(this.lorvelinSkill);
    }

    public virtual void StopBuff(int index = 0)
    {
        // Reloads the duration from the skill, so the check below uses the configured value rather
        // than any value a subclass changed.
        this.buffDuration = this.lorvelinSkill.SkillProperty.buffDuration;
        if (this.buffDuration > 0f)
        {
            this.buffDurationList.RemoveAt(index);
        }
        // Silence or cast state is overwritten here: the buff stays active only while any
        // countdown is left.
        this.isCast = (this.buffDurationList.Count != 0);
    }

    public virtual void SilenceBuff()
    {
        this.isCast = false;
    }

    public virtual void RelieveSilenceBuff()
    {
        this.isCast = true;
    }

    public virtual void ClearBuff()
    {
    }

    public virtual void DestroyBuffEffect()
    {
        this.isCast = false;
        this.buffDurationList.Clear();
    }

    private void Update()
    {
        // The exact float comparison holds because the value is copied from configuration, not
        // computed.
        if (this.buffDuration == -1f)
        {
            this.BuffOverConditionTest();
        }
        else if (this.isCast)
        {
            for (int i = 0; i < this.buffDurationList.Count; i++)
            {
                if (this.buffDurationList[i] < 0f)
                {
                    // RemoveAt shifts later entries down, so the entry that moves into i is not
                    // ticked until the next frame.
                    this.StopBuff(i);
                }
                else
                {
                    // Example: a 2 s countdown at 60 frames per second goes negative after about
                    // 121 frames and is removed on the frame after that.
                    this.buffDurationList[i] -= Time.deltaTime;
                }
            }
        }
    }

    protected virtual void BuffOverConditionTest()
    {
    }

    public virtual void OnBuffOverConditionReached()
    {
        if (this.isCast)
        {
            this.StopBuff(0);
        }
    }

    public override string ToString()
    {
        string result = string.Concat(new object[]
        {
            "I am ",
            this.lorvelinSkill.SkillProperty.name,
            "'s buff, I will cast ",
            this.buffDuration,
            " timg long"
        });
        return result;
    }
}
