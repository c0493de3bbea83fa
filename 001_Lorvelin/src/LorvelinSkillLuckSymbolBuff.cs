/*
 * Marks randomly chosen symbols on the first card as lucky, one per cast, and unmarks them again.
 * Each CastBuff picks one symbol that is not yet lucky and appends it to luckySymbols, which is
 * kept index-aligned with the base class's buffDurationList. StopBuff passes an index in that
 * shared order to RemoveLuckSymbol. DestroyBuffEffect clears the flag on every symbol of the first
 * card, not only the recorded ones.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LorvelinSkillLuckSymbolBuff : LorvelinSkillBuff
{
    /// <summary>
    /// Static, so the last initialised instance sets one value shared by all instances; power
    /// parameter 0 is parsed as a float and truncated, so 2.7 becomes 2.
    /// </summary>
    public static int luckFactor;

    private List<Symbol> luckySymbols = new List<Symbol>();

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
        luckFactor = (int)Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0]);

    }

    public override void CastBuff()
    {
        base.CastBuff();
        GenerateLuckSymbol();
    }


    public override void StopBuff(int index)
    {
        base.StopBuff(index);
        RemoveLuckSymbol(index);
    }


    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();

        List<GameObject> symbolGOList = BattleManager.Instance.cardController.cardList[0].GetComponent<NormalCard>().symbolList;
        for (int i = 0; i < symbolGOList.Count; i++)
        {
            symbolGOList[i].GetComponent<Symbol>().isLucky = false;
        }
        luckySymbols.Clear();
    }

    #region 独立方法
    private void GenerateLuckSymbol()
    {
        List<int> normalIndexList = new List<int>();
        List<GameObject> symbolGOList = BattleManager.Instance.cardController.cardList[0].GetComponent<NormalCard>().symbolList;
        for (int i = 0; i < symbolGOList.Count; i++)
        {
            if (!symbolGOList[i].GetComponent<Symbol>().isLucky)
                normalIndexList.Add(i);
        }

        // If every symbol is already lucky, there is nothing left to mark.
        if (normalIndexList.Count == 0)
            return;
        int index = UnityEngine.Random.Range(0, normalIndexList.Count);
        Symbol luckySymbol = symbolGOList[normalIndexList[index]].GetComponent<Symbol>();
        luckySymbols.Add(luckySymbol);
        luckySymbol.isLucky = true;

    }

    private void RemoveLuckSymbol(int index)
    {
        // Drops entries whose symbol was destroyed, along with the duration at the same position,
        // and shifts index so it stays on the same entry. With [A, destroyed, C] and index 2,
        // index becomes 1 and C is unmarked. The i-- rechecks the slot the removal shifted into.
        for (int i = 0; i < luckySymbols.Count; i++)
        {
            if (luckySymbols[i] == null)
            {
                if (i < index)
                    index--;
                else if (i == index)
                    index = -1;
                luckySymbols.RemoveAt(i);
                if (i < buffDurationList.Count)
                {
                    buffDurationList.RemoveAt(i);
                }
                i--;
            }
        }
        // Returns when the indexed symbol was destroyed or the index is out of range.
        if (index < 0 || index >= luckySymbols.Count || luckySymbols[index] == null)
            return;
        luckySymbols[index].isLucky = false;
        luckySymbols.RemoveAt(index);
    }

    #endregion
}
