/*
 * Replaces a set of symbols on cards A and B with new ones carrying the last eliminated symbol ID,
 * placed where the removed symbols were. ActivityRecoverSkill disables input and works out how
 * many symbols to replace from the controller's last-elimination records plus recoverOffset. It
 * picks them into GOListInCardA and GOListInCardB and stores their positions on the controller.
 * Two coroutines then run side by side: RecoverSkillDestroyOldSymbol spirals the chosen symbols
 * away under black-hole VFX. RecoverSkillNewSymbol, after a delay, spawns the replacements,
 * rewrites the controller's records for the next cast and re-enables input.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LorvelinSkillRecoverBuff : LorvelinSkillBuff
{
    const float spiralStrengthMin = 0.0f;
    const float spiralStrengthMax = 2.0f;
    const float totalTime = 0.6f;

    const float singleSymbolWaitDuration = 0.1f;
    const float generateWaitTime = 0.5f;

    const float blackHoleDestroyTime = 2.5f;

    //回收范围增加值（设计上可正可负，消除范围不应小于1）
    private int recoverOffset;

    private List<GameObject> GOListInCardA = new List<GameObject>();
    private List<GameObject> GOListInCardB = new List<GameObject>();

    //黑洞VFX
    private GameObject blackHole;
    private GameObject blackHole1;
    private List<GameObject> blackHoleList = new List<GameObject>();

    //initial function
    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);

        this.recoverOffset = Convert.ToInt32(lorvelinSkill.SkillProperty.powerParameters[0]);
        this.blackHole = lorvelinInBattle.blackHole;
        this.blackHole1 = lorvelinInBattle.blackHole1;
    }

    /// <summary>
    /// CastBuff is a must implemented function inherited from LorvelinSkillBuff. This function cast the buff effect of skill.
    /// </summary>
    public override void CastBuff()
    {
        base.CastBuff();

        ActivityRecoverSkill();

    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        GOListInCardA.Clear();
        GOListInCardB.Clear();

        foreach (GameObject go in blackHoleList)
        {
            Destroy(go);
        }
        blackHoleList.Clear();
    }

    #region

    private void ActivityRecoverSkill()
    {
        //停止消除line scale动画残留出现，输入禁用必须在此方法开始执行
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;


        CardController cardController = BattleManager.Instance.cardController;

        //满怒气保证新图案与消除图案不重复
        int _recovertNum = BattleManager.Instance.furyModeController.needEliminatedNum;
        // In fury mode the last needEliminatedNum recorded A symbols are dropped, so they are
        // neither picked nor counted; 4 recorded with needEliminatedNum 1 leaves 3.
        if (_recovertNum > 0)
        {
            cardController.lastEliminatedPosSymbolInCardA.RemoveRange(cardController.lastEliminatedPosSymbolInCardA.Count - _recovertNum, _recovertNum);
        }

        //确定将要生成的图案数
        int newSymbolNum = cardController.lastEliminatedPosSymbolInCardA.Count + cardController.lastEliminatedSymbolNumInCardB + recoverOffset;

        GOListInCardA.Clear();
        GOListInCardB.Clear();

        // Symbols still in symbolListA that appear in lastEliminatedPosSymbolInCardA; these are
        // taken before any random picks.
        List<GameObject> theGetterList = cardController.symbolListA.FindAll(s => cardController.lastEliminatedPosSymbolInCardA.Contains(s.GetComponent<Symbol>()));

        if (0 < theGetterList.Count)
        {
            //必然回收A卡的Combo图案（战斗失败保留图案安全移除时）
            GOListInCardA.Add(theGetterList[0]);
        }
        if (2 <= newSymbolNum)
        {
            //必然回收B卡的Combo图案（战斗开始为空）
            GOListInCardB.Add(FindRandomSymbolInList(cardController.symbolListB, GOListInCardB));
        }

        // A gets up to newSymbolNum - 1 symbols and B gets one. With newSymbolNum 5, nine symbols
        // on A and two in theGetterList, A takes both of those plus two random ones. If
        // theGetterList is empty, slot 0 stays unfilled and A gets one fewer.
        for (int i = 1; i < newSymbolNum - 1 && i < cardController.symbolListA.Count; i++)
        {
            if (theGetterList.Count - i > 0)
            {
                GOListInCardA.Add(theGetterList[i]);
            }
            else
            {
                GOListInCardA.Add(FindRandomSymbolInList(cardController.symbolListA, GOListInCardA));
            }
        }

        // Runs only when newSymbolNum exceeds A's symbol count. With 3 symbols on A, newSymbolNum
        // 6 and theGetterList not empty, it adds two more from B, giving 3 on each card.
        for (int i = 1; i < newSymbolNum - cardController.symbolListA.Count && i < cardController.symbolListB.Count; i++)
        {
            GOListInCardB.Add(FindRandomSymbolInList(cardController.symbolListB, GOListInCardB));
        }

        // Positions are captured now because the chosen symbols are destroyed before the
        // replacements spawn at these spots.
        cardController.lastEliminatedSymbolPosInCardA.Clear();
        for (int i = 0; i < GOListInCardA.Count; i++)
        {
            cardController.lastEliminatedSymbolPosInCardA.Add(GOListInCardA[i].transform.position);
        }

        cardController.lastEliminatedSymbolPosInCardB.Clear();
        for (int i = 0; i < GOListInCardB.Count; i++)
        {
            cardController.lastEliminatedSymbolPosInCardB.Add(GOListInCardB[i].transform.position);
        }

        StartCoroutine(RecoverSkillDestroyOldSymbol(cardController));
        StartCoroutine(RecoverSkillNewSymbol(cardController));

        AudioManager.Instance.PlaySFX("SFX_POWER_06", 1, false);
    }

    /// <summary>
    /// Each chosen symbol leaves its list at once, gets a black hole, and spirals until
    /// DestroyWithSpiral removes it. Symbols go 0.1 s apart, A before B. The loops are bounded by
    /// the recorded position lists, which were filled one-to-one from the GO lists.
    /// </summary>
    private IEnumerator RecoverSkillDestroyOldSymbol(CardController cardController)
    {
        //切换VFX优先级
        lorvelinSkill.PRIMITIVE_ENTER_EFFECT();

        yield return null;

        for (int i = 0; i < cardController.lastEliminatedSymbolPosInCardA.Count; i++)
        {
            cardController.symbolListA.Remove(GOListInCardA[i]);
            Symbol symbol = GOListInCardA[i].GetComponent<Symbol>();

            GameObject blackHoleVfx = GameObject.Instantiate(blackHole);
            blackHoleVfx.transform.SetParent(lorvelinInBattle.transform);
            blackHoleVfx.transform.position = symbol.transform.position;
            blackHoleVfx.transform.localScale = Vector3.one;
            blackHoleList.Add(blackHoleVfx);
            Destroy(blackHoleVfx, blackHoleDestroyTime);

            symbol.ChangeSpiralMaterial();
            StartCoroutine(RecoverSkillSpiralShader(symbol));
            symbol.DestroyWithSpiral();

            yield return new WaitForSeconds(singleSymbolWaitDuration);
        }


        for (int i = 0; i < cardController.lastEliminatedSymbolPosInCardB.Count; i++)
        {
            cardController.symbolListB.Remove(GOListInCardB[i]);
            Symbol symbol = GOListInCardB[i].GetComponent<Symbol>();

            GameObject blackHoleVfx = GameObject.Instantiate(blackHole1);
            blackHoleVfx.transform.SetParent(lorvelinInBattle.transform);
            blackHoleVfx.transform.position = symbol.transform.position;
            blackHoleVfx.transform.localScale = Vector3.one;
            blackHoleList.Add(blackHoleVfx);
            Destroy(blackHoleVfx, blackHoleDestroyTime);

            symbol.ChangeSpiralMaterial();
            StartCoroutine(RecoverSkillSpiralShader(symbol));
            symbol.DestroyWithSpiral();

            yield return new WaitForSeconds(singleSymbolWaitDuration);
        }

        //图案销毁至恢复优先级变更
        StartCoroutine(DelayDestroyVFXList());

    }

    /// <summary>
    /// Waits one frame and then 0.5 s so the old symbols start vanishing first. It then spawns one
    /// symbol of lastEliminatedSymbolID per stored position at z -1, 0.1 s apart, card A before
    /// card B.
    /// </summary>
    private IEnumerator RecoverSkillNewSymbol(CardController cardController)
    {
        //等待旧图案销毁特效销毁
        yield return null;

        List<Symbol> tempList = new List<Symbol>();

        //等待旧图案销毁
        yield return new WaitForSeconds(generateWaitTime);

        foreach (Vector3 pos in cardController.lastEliminatedSymbolPosInCardA)
        {
            GameObject symbolGO = cardController.cardList[0].GetComponent<NormalCard>().GenerateSymbolGOByID(cardController.lastEliminatedSymbolID);
            symbolGO.transform.position = new Vector3(pos.x, pos.y, -1);
            cardController.symbolListA.Add(symbolGO);
            tempList.Add(symbolGO.GetComponent<Symbol>());
            yield return new WaitForSeconds(singleSymbolWaitDuration);
        }

        foreach (Vector3 pos in cardController.lastEliminatedSymbolPosInCardB)
        {
            GameObject symbolGO = cardController.cardList[1].GetComponent<NormalCard>().GenerateSymbolGOByID(cardController.lastEliminatedSymbolID);
            symbolGO.transform.position = new Vector3(pos.x, pos.y, -1);
            cardController.symbolListB.Add(symbolGO);
            yield return new WaitForSeconds(singleSymbolWaitDuration);
        }

        yield return null;

        // Records are rewritten for the next cast: B keeps only a count, and A's record becomes
        // the newly spawned symbols, which the next cast's theGetterList picks first.
        cardController.lastEliminatedSymbolNumInCardB = cardController.lastEliminatedSymbolPosInCardB.Count;
        cardController.lastEliminatedSymbolPosInCardB.Clear();

        cardController.lastEliminatedPosSymbolInCardA = tempList;

        StartCoroutine(cardController.DelayEnableInput());
    }

    /// <summary>
    /// Raises the spiral strength linearly from 0 to 2 over 0.6 s, giving 1.0 at 0.3 s, and stops
    /// once the symbol has been destroyed.
    /// </summary>
    private IEnumerator RecoverSkillSpiralShader(Symbol symbol)
    {
        yield return null;

        float time = 0;
        while (time <= totalTime)
        {
            if (symbol)
            {
                time += Time.deltaTime;
                float spiralStrength = Mathf.Lerp(spiralStrengthMin, spiralStrengthMax, time / totalTime);
                symbol.UpdateSpiralMaterial(spiralStrength);
            }
            else
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Runs 0.1 s after the black holes' own timed destruction, removes whatever remains, and ends
    /// the PRIMITIVE_ENTER_EFFECT started in RecoverSkillDestroyOldSymbol.
    /// </summary>
    private IEnumerator DelayDestroyVFXList()
    {
        yield return new WaitForSeconds(blackHoleDestroyTime + 0.1f);
        foreach (GameObject go in blackHoleList)
        {
            Destroy(go);
        }
        blackHoleList.Clear();
        lorvelinSkill.PRIMITIVE_QUIT_EFFECT();
    }

    /// <summary>
    /// Redraws random indexes until one lands on an element not already in selectList; targetList
    /// needs at least one such element for this to return.
    /// </summary>
    private GameObject FindRandomSymbolInList(List<GameObject> targetList, List<GameObject> selectList)
    {
        bool _isNotInList = false;
        int index = 0;
        while (!_isNotInList)
        {
            index = UnityEngine.Random.Range(0, targetList.Count);
            _isNotInList = true;
            for (int i = 0; i < selectList.Count; i++)
            {
                if (selectList[i] == targetList[index])
                {
                    _isNotInList = false;
                    break;
                }
            }
        }
        return targetList[index];
    }
    #endregion
}
