/*
 * While the trick system is not FREE, casting interrupts it and places an ice effect that plays
 * for buffDuration. Stopping or destroying the buff removes the ice and restarts the trick
 * timeline. iceCtrl is set to null after DestroyIce so that a later stop does not destroy the same
 * ice again.
 */
using UnityEngine;

public class LorvelinSkillFreezeTrickBuff : LorvelinSkillBuff
{
    private GameObject trickIce;

    private LorvelinSkillFreezeTrickIceCtrl iceCtrl;

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
        this.trickIce = lorvelinInBattle.trickIce;
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        if (this.iceCtrl != null)
        {
            this.iceCtrl.DestroyIce();
            this.iceCtrl = null;
        }
        BattleManager.Instance.trickManager.RestartTrickTimeLine();
    }

    public override void CastBuff()
    {
        base.CastBuff();
        // In the FREE state no ice is created and nothing is interrupted, though a later stop
        // still restarts the timeline.
        if (BattleManager.Instance.trickManager.trickState != TrickManager.ETrickSystemState.FREE)
        {
            GameObject go = GameObject.Instantiate<GameObject>(this.trickIce);
            go.transform.SetParent(base.lorvelinInBattle.transform);
            // A fixed world position and a 1.1 scale, independent of the board layout.
            go.transform.position = new Vector3(4.02f, 0f, 0f);
            go.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            this.iceCtrl = go.GetComponent<LorvelinSkillFreezeTrickIceCtrl>();
            if (this.iceCtrl != null)
            {
                this.iceCtrl.Play(this.buffDuration);
            }
            BattleManager.Instance.trickManager.InterruptTrickSystem();
        }
    }

    public override void StopBuff(int index = 0)
    {
        // The index argument is ignored; the first countdown is always the one removed.
        base.StopBuff(0);
        if (this.iceCtrl != null)
        {
            this.iceCtrl.DestroyIce();
            this.iceCtrl = null;
        }
        BattleManager.Instance.trickManager.RestartTrickTimeLine();
    }
}
