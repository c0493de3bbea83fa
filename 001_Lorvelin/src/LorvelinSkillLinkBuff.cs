/*
 * Builds a chain of symbols from symbolListA with distinct symbol IDs, draws it with ring and line
 * VFX, and removes it after a linked elimination. CastBuff subscribes DoEliminate to the
 * controller's onEliminateSymbolsComplete event. It then grows the controller's shared
 * LinkSkillGOList through predicateLink and starts UpdateLinkLine to draw the new links one after
 * another. Symbol.isLinked marks which chain members already have VFX. Silencing, destroying the
 * buff or a linked elimination all end in InactivityLinkBuff, which resets those flags, the shared
 * list and the VFX.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LorvelinSkillLinkBuff : LorvelinSkillBuff
{
    /// <summary>
    /// Target chain length, from power parameter 0; for example 3 makes each cast try to bring the
    /// chain to three symbols with different symbolIDs.
    /// </summary>
    private int linkNum;

    private GameObject ringVFX;
    private GameObject lineVFX;

    private List<GameObject> linkVFX = new List<GameObject>();

    /// <summary>
    /// Keeps DoEliminate from being subscribed twice when CastBuff runs again; InactivityLinkBuff
    /// clears it so a later cast subscribes again.
    /// </summary>
    private bool isEventAdd;

    /// <summary>
    /// True while UpdateLinkLine runs, so DoEliminate knows whether PRIMITIVE_QUIT_EFFECT is still
    /// owed after it stops the coroutine.
    /// </summary>
    private bool isDrawingLink;

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);

        this.linkNum = Convert.ToInt32(lorvelinSkill.SkillProperty.powerParameters[0]);

        this.ringVFX = lorvelinInBattle.ringVFX;
        this.lineVFX = lorvelinInBattle.lineVFX;
    }

    public override void CastBuff()
    {
        base.CastBuff();
        if (!isEventAdd)
        {
            BattleManager.Instance.cardController.onEliminateSymbolsComplete += DoEliminate;
            isEventAdd = true;
        }
        ActivityLinkSkill();
    }

    public override void SilenceBuff()
    {
        base.SilenceBuff();
        InactivityLinkBuff();
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        InactivityLinkBuff();
    }

    private void ActivityLinkSkill()
    {
        CardController controller = BattleManager.Instance.cardController;
        // Seeds the chain: with an empty list predicateLink accepts any symbol, so the first
        // symbol of symbolListA is taken.
        if (controller.LinkSkillGOList.Count == 0)
        {
            GameObject LinkSymbol = controller.symbolListA.Find(predicateLink);
            if (LinkSymbol != null)
                controller.LinkSkillGOList.Add(LinkSymbol);
        }
        // Each pass takes the first symbol in symbolListA whose ID differs from every chained one.
        // With linkNum 3 and IDs A, A, B, C it adds B and then C. A pass that finds nothing adds
        // nothing.
        for (int i = 1; i < this.linkNum; i++)
        {
            GameObject LinkSymbol = controller.symbolListA.Find(predicateLink);
            if (!controller.LinkSkillGOList.Contains(LinkSymbol) && LinkSymbol != null)
                controller.LinkSkillGOList.Add(LinkSymbol);
        }
        StartCoroutine(UpdateLinkLine());
    }

    private IEnumerator UpdateLinkLine()
    {
        lorvelinSkill.PRIMITIVE_ENTER_EFFECT();
        isDrawingLink = true;

        List<GameObject> linkGOList = BattleManager.Instance.cardController.LinkSkillGOList;
        {
            Symbol symbol = linkGOList[0].GetComponent<Symbol>();
            // Only symbols not yet marked isLinked get VFX, so a repeat cast draws only the newly
            // added tail.
            if (!symbol.isLinked)
            {
                GameObject point = GameObject.Instantiate(ringVFX);
                point.transform.SetParent(lorvelinInBattle.transform);
                linkVFX.Add(point);
                LorvelinSkillLinkRingCtrl ringControl = point.GetComponent<LorvelinSkillLinkRingCtrl>();
                ringControl.GenerateRing(linkGOList[0].transform.position);
                symbol.isLinked = true;
            }
        }

        for (int i = 1; i < linkGOList.Count; i++)
        {
            Symbol symbol = linkGOList[i].GetComponent<Symbol>();
            if (!symbol.isLinked)
            {
                GameObject line = GameObject.Instantiate(lineVFX);
                line.transform.SetParent(lorvelinInBattle.transform);
                linkVFX.Add(line);
                LorvelinSkillLinkLineCtrl lineControl = line.GetComponent<LorvelinSkillLinkLineCtrl>();
                // Each new link gets a line from the previous chain symbol plus a ring on itself,
                // then waits DrawLineTime before drawing the next one.
                lineControl.GenerateLine(linkGOList[i - 1].transform.position, linkGOList[i].transform.position);

                GameObject point = GameObject.Instantiate(ringVFX);
                point.transform.SetParent(lorvelinInBattle.transform);
                linkVFX.Add(point);
                LorvelinSkillLinkRingCtrl ringControl = point.GetComponent<LorvelinSkillLinkRingCtrl>();
                ringControl.GenerateRing(linkGOList[i].transform.position);

                symbol.isLinked = true;

                yield return new WaitForSeconds(lineControl.DrawLineTime);
            }
        }

        isDrawingLink = false;
        lorvelinSkill.PRIMITIVE_QUIT_EFFECT();
    }

    /// <summary>
    /// Returns true only for a symbol that is not already chained and whose symbolID matches no
    /// chained symbol.
    /// </summary>
    private bool predicateLink(GameObject go)
    {
        CardController controller = BattleManager.Instance.cardController;
        bool _isInList = true;
        if (!controller.LinkSkillGOList.Contains(go))
        {
            foreach (GameObject item in controller.LinkSkillGOList)
            {
                if (item.GetComponent<Symbol>().symbolID == go.GetComponent<Symbol>().symbolID)
                {
                    _isInList = false;
                }
            }
        }
        else { _isInList = false; }
        return _isInList;
    }

    /// <summary>
    /// Unmarks every chained symbol, empties the shared LinkSkillGOList, destroys all ring and line
    /// VFX and clears isEventAdd.
    /// </summary>
    private void InactivityLinkBuff()
    {
        foreach (GameObject linked in BattleManager.Instance.cardController.LinkSkillGOList)
        {
            if (linked != null)
                linked.GetComponent<Symbol>().isLinked = false;
        }
        BattleManager.Instance.cardController.LinkSkillGOList.Clear();
        foreach (GameObject go in this.linkVFX)
        {
            Destroy(go);
        }
        this.linkVFX.Clear();
        this.isEventAdd = false;
    }

    /// <summary>
    /// Runs after every elimination but acts only when the controller reports a linked elimination.
    /// It then stops the drawing coroutine, balances PRIMITIVE_ENTER_EFFECT if drawing was cut
    /// short, unsubscribes and tears the chain down.
    /// </summary>
    private void DoEliminate()
    {
        CardController controller = BattleManager.Instance.cardController;
        if (controller.isLinkedEliminate)
        {
            StopAllCoroutines();
            if (isDrawingLink)
            {
                isDrawingLink = false;
                lorvelinSkill.PRIMITIVE_QUIT_EFFECT();
            }
            controller.onEliminateSymbolsComplete -= DoEliminate;
            InactivityLinkBuff();
        }
    }
}
