/*
 * Fury variant that, during fury, turns up to two symbols of card list A into the symbol just
 * matched. The chance of converting two is read from the controller's extra-eliminate number at
 * start. Each conversion rewrites the chosen symbols' symbolID, reports the count through
 * needEliminatedNum and drains fury time via DecreaseTime.
 */
using System.Collections.Generic;
using UnityEngine;

public class FuryModeExtra : FuryMode
{
    private float extraElminateChance;
    private List<GameObject> canExtraEliminateList;

    public override void StartFuryModeType()
    {
        base.StartFuryModeType();
        extraElminateChance = furyModeController.GetExtraEliminateNumPerSymbol();
    }

    public override void DestroyFuryModeType()
    {
        base.DestroyFuryModeType();
        // Unity destroys the component only after the current frame's updates, so
        // StopAllCoroutines on the next line still runs.
        Destroy(this);
        StopAllCoroutines();
    }

    public override void ShowEnterAnimation()
    {
        base.ShowEnterAnimation();
    }

    public override void ShowQuitAnimation()
    {
        base.ShowQuitAnimation();
    }

    public override void FuryModeOperation(int symbolID)
    {
        base.FuryModeOperation(symbolID);
        TryGenerateExtraEliminateList(symbolID);
    }

    public void TryGenerateExtraEliminateList(int symbolID)
    {
        if (furyModeController.FuryState.Equals(EFuryState.FURY_FURYING))
        {
            // The generator always returns a list, so time is drained on every call during fury,
            // even when nothing could be converted.
            canExtraEliminateList = GenerateExtraEliminateList();
            if (canExtraEliminateList != null)
            {
                
                foreach (GameObject go in canExtraEliminateList)
                {
                    go.GetComponent<Symbol>().symbolID = symbolID;
                }
                
                furyModeController.DecreaseTime();
            }
        }
    }

    private List<GameObject> GenerateExtraEliminateList()
    {
        List<GameObject> lA = BattleManager.Instance.cardController.symbolListA;
        int listALength = lA.Count;

        List<GameObject> lB = BattleManager.Instance.cardController.symbolListB;
        int listBLength = lB.Count;

        List<int> index2 = new List<int>();

        List<GameObject> eliminateList = new List<GameObject>();

        // Marks indices in A whose ID also occurs elsewhere in A: IDs [3,5,3,7,9] mark indices 0
        // and 2.
        for (int i = 0; i < listALength - 1; i++)
        {
            int ID = lA[i].GetComponent<Symbol>().symbolID;
            for (int j = i + 1; j < listALength; j++)
            {
                int secID = lA[j].GetComponent<Symbol>().symbolID;
                if (secID == ID)
                {
                    if (!index2.Contains(i))
                    {
                        index2.Add(i);
                    }
                    index2.Add(j);
                }
            }
        }

        // Also marks A entries whose ID appears anywhere in B: with B [7,1], index 3 is marked.
        for (int k = 0; k < listALength; k++)
        {
            int thisID = lA[k].GetComponent<Symbol>().symbolID;
            for (int l = 0; l < listBLength; l++)
            {
                int thatID = lB[l].GetComponent<Symbol>().symbolID;
                if (thatID == thisID && !index2.Contains(k))
                {
                    index2.Add(k);
                }
            }
        }
        int canBeWritedNum = listALength;
        // Random.Range with floats includes both ends, so a chance of 1 or more always picks 2 and
        // a negative chance always picks 1.
        furyModeController.needEliminatedNum = Random.Range(0f, 1f) <= extraElminateChance ? 2 : 1;

        int tmpNNum = furyModeController.needEliminatedNum;
        // Takes the first unmarked indices in order: continuing the example, a need of 2 picks
        // indices 1 and 4.
        for (int m = 0; m < canBeWritedNum && tmpNNum > 0; m++)
        {
            if (!index2.Contains(m))
            {
                eliminateList.Add(lA[m]);
                tmpNNum--;
            }
        }
        // Subtracts the shortfall, so with one free index and a need of 2 the count drops to 1.
        furyModeController.needEliminatedNum -= tmpNNum;

        return eliminateList;
    }
}
