/*
 * Eats symbols on the board by setting their IDs to -1, preferring symbols that have no entry in
 * AllMatchedSymbolDic. CastBuff turns on the power elimination VFX and starts
 * CoroutineActivityEaterSkillNew, which caps the count at the smaller of upCardSymbolNum and
 * eatCount and marks at most one fewer than that from card A. It then fills the rest from card B
 * and passes the first marked card B symbol to TryToEliminateSymbol. ActivityEaterSkill is a
 * different routine: it removes the chosen symbols from the lists itself, builds
 * eliminateSymbolList and scores it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LorvelinSkillEaterBuff : LorvelinSkillBuff
{
    private int eatCount;

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
        // Parsed as a float and truncated toward zero, so a value of 2.9 gives 2.
        this.eatCount = (int)Convert.ToSingle(lorvelinSkill.SkillProperty.powerParameters[0]);
    }

    public override void CastBuff()
    {
        base.CastBuff();
        BattleManager.Instance.cardController.SetEliminationVFXByLorvelinPower(true);
        base.StartCoroutine(this.CoroutineActivityEaterSkillNew());
    }

    private void ActivityEaterSkill(int eatCount)
    {
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        CardController obj = BattleManager.Instance.cardController;
        // These calls fill Asc_SymbolListInCardA and AllMatchedSymbolDic, which all the passes
        // below read.
        SymbolCalculateUtil.FindAndSortAllSymbolList(obj.symbolListA, obj.symbolListB);
        SymbolCalculateUtil.FindAndSortAllMatchedSymbol(obj.symbolListA, obj.symbolListB);
        obj.eliminateSymbolList = new List<GameObject>();
        int count = 0;
        // First pass: unmatched card A symbols in ascending order, until eatCount is reached.
        for (int i = 0; i < SymbolCalculateUtil.Asc_SymbolListInCardA.Count; i++)
        {
            if (count >= eatCount)
            {
                break;
            }
            Symbol item = SymbolCalculateUtil.Asc_SymbolListInCardA[i];
            if (!SymbolCalculateUtil.AllMatchedSymbolDic.ContainsKey(item.symbolID))
            {
                obj.symbolListA.Remove(item.gameObject);
                obj.eliminateSymbolNum++;
                obj.eliminateSymbolList.Add(item.gameObject);
                obj.cardList[0].GetComponent<NormalCard>().eliminatePosList.Add(new Vector2(item.transform.position.x, item.transform.position.y));
                count++;
            }
        }
        // Card B picks are collected first and removed after the loop so that symbolListB is not
        // changed while it is being indexed.
        List<Symbol> removeList = new List<Symbol>();
        for (int j = 0; j < obj.symbolListB.Count; j++)
        {
            if (count >= eatCount)
            {
                break;
            }
            Symbol symbol = obj.symbolListB[j].GetComponent<Symbol>();
            if (!SymbolCalculateUtil.AllMatchedSymbolDic.ContainsKey(symbol.symbolID))
            {
                removeList.Add(symbol);
                count++;
            }
        }
        foreach (var item2 in removeList)
        {
            obj.symbolListB.Remove(item2.gameObject);
            obj.eliminateSymbolNum++;
            obj.eliminateSymbolList.Add(item2.gameObject);
            obj.cardList[1].GetComponent<NormalCard>().eliminatePosList.Add(new Vector2(item2.transform.position.x, item2.transform.position.y));
        }
        removeList.Clear();
        int k = 0;
        int index = 0;
        // Last pass: fills any shortfall from card A in ascending order, matched or not, and skips
        // symbols that were already taken. Example: with eatCount 4 and 3 taken so far, this takes
        // one more.
        while (k + count < eatCount)
        {
            var symbol = SymbolCalculateUtil.Asc_SymbolListInCardA[index++];
            if (!obj.eliminateSymbolList.Contains(symbol.gameObject))
            {
                obj.symbolListA.Remove(symbol.gameObject);
                obj.eliminateSymbolNum++;
                obj.eliminateSymbolList.Add(symbol.gameObject);
                obj.cardList[0].GetComponent<NormalCard>().eliminatePosList.Add(new Vector2(symbol.transform.position.x, symbol.transform.position.y));
                k++;
            }
        }
        // The counter is set again from the list so that it matches the symbols actually gathered.
        obj.eliminateSymbolNum = obj.eliminateSymbolList.Count;
        obj.cardStateController.currentState = CardStateController.CardStates.CLEAR_MATCHED_SYMBOLS_BEGIN;
        BattleManager.Instance.scoreManager.CalculateScore(obj.eliminateSymbolList, false, 0, false);
    }

    private void ActivityEaterSkillNew()
    {
        base.StartCoroutine(this.CoroutineActivityEaterSkillNew());
    }

    private IEnumerator CoroutineActivityEaterSkillNew()
    {
        lorvelinSkill.PRIMITIVE_ENTER_EFFECT();
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        CardController cardController = BattleManager.Instance.cardController;
        SymbolCalculateUtil.FindAndSortAllSymbolList(cardController.symbolListA, cardController.symbolListB);
        // Yields a frame after each sort.
        yield return 0;
        SymbolCalculateUtil.FindAndSortAllMatchedSymbol(cardController.symbolListA, cardController.symbolListB);
        yield return 0;

        int uselessSymbolNum = 0;
        Symbol firstSymbol = null;

        // Example: with upCardSymbolNum 6 and eatCount 4, four symbols are eaten.
        int shouldEatNum = Mathf.Min(BattleManager.Instance.battleData.upCardSymbolNum, this.eatCount);

        //A卡片
        foreach (var symbolObj in cardController.symbolListA)
        {
            // Card A takes at most shouldEatNum - 1, leaving room for card B to provide
            // firstSymbol. With shouldEatNum 4, card A gives at most 3; with shouldEatNum 0 or 1
            // it gives none.
            if (uselessSymbolNum >= shouldEatNum - 1)
            {
                break;
            }
            var symbol = symbolObj.GetComponent<Symbol>();
            if (symbol != null)
            {
                var id = symbol.symbolID;
                if (!SymbolCalculateUtil.AllMatchedSymbolDic.ContainsKey(id))
                {
                    uselessSymbolNum++;
                    // -1 marks a symbol as eaten; the fallback pass below relies on this mark to
                    // skip it.
                    symbol.symbolID = -1;
                }
            }
        }

        // Second pass: unmatched card B symbols fill the count up to shouldEatNum.
        foreach (var symbolObj in cardController.symbolListB)
        {
            if (uselessSymbolNum >= shouldEatNum)
            {
                break;
            }
            var symbol = symbolObj.GetComponent<Symbol>();
            if (symbol != null)
            {
                var id = symbol.symbolID;
                if (!SymbolCalculateUtil.AllMatchedSymbolDic.ContainsKey(id))
                {
                    if (firstSymbol == null)
                    {
                        firstSymbol = symbol;
                    }
                    uselessSymbolNum ++;
                    symbol.symbolID = -1;
                }
            }
        }

        // Fallback: if there are too few unmatched symbols, any card B symbol not yet marked is
        // taken, even a matched one.
        if (uselessSymbolNum < shouldEatNum)
        {
            foreach (var symbolObj in cardController.symbolListB)
            {
                if (uselessSymbolNum >= shouldEatNum)
                {
                    break;
                }
                var symbol = symbolObj.GetComponent<Symbol>();
                if (symbol != null)
                {
                    var id = symbol.symbolID;
                    if (symbol.symbolID != -1)
                    {
                        if (firstSymbol == null)
                        {
                            firstSymbol = symbol;
                        }
                        uselessSymbolNum ++;
                        symbol.symbolID = -1;
                    }
                }
            }
        }

        // firstSymbol is still null when no card B symbol was marked, and it is passed on
        // unchanged in that case.
        cardController.TryToEliminateSymbol(firstSymbol);
        cardController.cardList[1].GetComponent<NormalCard>().preferMoveSymbolList.Clear();
        lorvelinSkill.PRIMITIVE_QUIT_EFFECT();
        yield break;
    }
}
