/*
 * When TryToEliminate gets true and the card controller's ShouldElimateSameColor is set, places a
 * paint effect at each symbol in its eliminateSymbolList, tinted with the symbol's color and using
 * its sorting layer. GeneratePaint copies the list first, waits 0.1 s, then places one paint per
 * symbol, spaced by the SymbolEliminateDelay config value. Each paint is kept in paintVFXList so
 * that DestroyBuffEffect can remove it after stopping any pending coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LorvelinSkillColorMatchBuff : LorvelinSkillBuff
{
    private const float destroy_time = 2.5f;

    private GameObject paintVFX;

    public List<GameObject> paintVFXList = new List<GameObject>();

    /// <summary>
    /// Set the first time SkillBlockBuffExpression runs and reset by DestroyBuffEffect.
    /// </summary>
    private bool isEventAdd;

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
        this.paintVFX = lorvelinInBattle.colorPaint;
    }

    public override void CastBuff()
    {
        base.CastBuff();
    }

    public override void SkillBlockBuffExpression()
    {
        base.SkillBlockBuffExpression();
        if (!this.isEventAdd)
        {
            this.isEventAdd = true;
        }
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        // Stops any GeneratePaint still running so that it adds no paint after the list is
        // cleared.
        base.StopAllCoroutines();
        this.isEventAdd = false;
        foreach (GameObject go in this.paintVFXList)
        {
            UnityEngine.Object.Destroy(go);
        }
        this.paintVFXList.Clear();
    }

    private void TryToEliminate(bool isEliminated)
    {
        if (isEliminated)
        {
            if (BattleManager.Instance.cardController.ShouldElimateSameColor)
            {
                base.StartCoroutine(this.GeneratePaint());
            }
        }
    }

    private IEnumerator GeneratePaint()
    {
        List<GameObject> eliminateSymbolList = new List<GameObject>();
        // A snapshot, so the controller can replace or change its own list during the waits
        // without affecting this loop.
        eliminateSymbolList.AddRange(BattleManager.Instance.cardController.eliminateSymbolList);
        float delaytime = BattleConfigs.GetValue<float>("SymbolEliminateDelay");
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < eliminateSymbolList.Count; i++)
        {
            GameObject paint = UnityEngine.Object.Instantiate<GameObject>(this.paintVFX);
            paint.transform.SetParent(base.lorvelinInBattle.transform);
            paint.transform.position = eliminateSymbolList[i].transform.position;
            // Drawn at 1.5 times its scale, larger than the symbol under it.
            paint.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            this.paintVFXList.Add(paint);
            LorvelinSkillColorMatchPaintCtrl paintCtrl = paint.GetComponent<LorvelinSkillColorMatchPaintCtrl>();
            SymbolColor symbolColor = eliminateSymbolList[i].GetComponentInChildren<SymbolColor>();
            Symbol symbolCrtl = eliminateSymbolList[i].GetComponentInChildren<Symbol>();
            // If any of the three components is missing, the paint stays in place without being
            // played or timed out, and only DestroyBuffEffect removes it.
            if (paintCtrl != null && symbolColor != null && symbolCrtl != null)
            {
                paintCtrl.SetColor(symbolColor.GetColor());
                paintCtrl.SetSort(symbolCrtl.sortingLayer);
                paintCtrl.Play();
                // Each paint removes itself after 2.5 s through its own controller.
                paintCtrl.DestroyByTime(destroy_time);
            }
            yield return new WaitForSeconds(delaytime);
        }
        yield break;
    }
}
