/*
 * On cast, picks a random symbol from both card lists, tints its icon cyan, and gives the card
 * controller that symbol's ID and the configured probability. Stopping resets these to -1 and 0
 * and tints every current symbol white again. Silencing goes through StopBuff, so it also removes
 * the first countdown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LorvelinSkillInspireBuff : LorvelinSkillBuff
{
    private float probability;
    private List<GameObject> curSymbolList = new List<GameObject>();
    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
        probability = Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters [0]);
    }

    public override void CastBuff() {
        base.CastBuff();
        this.ActivateInspire(this.probability);
    }

    public override void StopBuff(int index = 0)
    {
        base.StopBuff(0);
        this.InActivateInspire();
    }

    public override void SilenceBuff()
    {
        base.SilenceBuff();
        // base.SilenceBuff clears isCast, but StopBuff then sets it again from the remaining
        // countdowns, so it ends true if others are left.
        this.StopBuff(0);
    }
    
    private void ActivateInspire(float probability)
    {
        CardController cardController = BattleManager.Instance.cardController;
        this.curSymbolList.Clear();
        this.curSymbolList.AddRange(cardController.symbolListA);
        this.curSymbolList.AddRange(cardController.symbolListB);
        // The upper bound of Random.Range is exclusive for ints; with both lists empty it returns
        // 0 and the index throws.
        GameObject symbolGO = this.curSymbolList[UnityEngine.Random.Range(0, this.curSymbolList.Count)];
        int matchSymbolID = symbolGO.GetComponent<Symbol>().symbolID;
        // Expects each symbol to have a child named "icon" that carries a SpriteRenderer.
        symbolGO.transform.Find("icon").GetComponent<SpriteRenderer>().color = new Color(0f, 1f, 1f);
        cardController.InspireSymbolID = matchSymbolID;
        cardController.InspireGenProbability = probability;
    }
    
    private void InActivateInspire()
    {
        CardController cardController = BattleManager.Instance.cardController;
        cardController.InspireSymbolID = -1;
        cardController.InspireGenProbability = 0;
        // Rebuilt from the current lists, so symbols that replaced the tinted one are also reset
        // to white.
        this.curSymbolList.Clear();
        this.curSymbolList.AddRange(cardController.symbolListA);
        this.curSymbolList.AddRange(cardController.symbolListB);
        foreach (GameObject symbol in this.curSymbolList)
        {
            symbol.transform.Find("icon").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
        }
    }
}
