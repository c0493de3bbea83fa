/*
 * Adds a third card built as a vertical mirror of the first card, where a set number of symbols
 * keep the first card's symbol and the rest are rerolled. CastBuff starts ActivityMirrorSkill,
 * which disables input, clones the first card and flips each symbol's local y. It then chooses
 * which positions stay mirrored and replaces the others through ReplaceRandomSymbol. Finally it
 * shifts the cards, slides the second card out and starts the controller's ResetCardList.
 * GeneratePairBubble marks each kept pair with bubbles, and DestroyBuffEffect removes any bubbles
 * still alive.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LorvelinSkillMirrorBuff : LorvelinSkillBuff
{
    /// <summary>
    /// Lifetime of each bubble in seconds; wait_duration staggers the pairs, so the third kept pair
    /// appears after 0.2 s.
    /// </summary>
    const float destroy_time = 2.0f;
    const float wait_duration = 0.1f;
    /// <summary>
    /// Number of positions on the new card that keep the first card's symbol, from power parameter
    /// 0.
    /// </summary>
    private int mirroredNum;

    private GameObject bubbleVFX;
    private List<GameObject> bubbleVFXList = new List<GameObject>();

    //initial function
    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);

        this.mirroredNum = Convert.ToInt32(lorvelinSkill.SkillProperty.powerParameters[0]);
        this.bubbleVFX = lorvelinInBattle.mirrorBubble;
    }

    /// <summary>
    /// CastBuff is a must implemented function inherited from LorvelinSkillBuff. This function cast the buff effect of skill.
    /// </summary>
    public override void CastBuff()
    {
        base.CastBuff();
        StartCoroutine(ActivityMirrorSkill());
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();

        foreach (GameObject bubble in bubbleVFXList)
        {
            Destroy(bubble);
        }
        bubbleVFXList.Clear();
    }

    #region

    private IEnumerator ActivityMirrorSkill()
    {
        //控制输入
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;

        //等待一帧以保证进场动画层级正确
        yield return null;

        //Instantiate new card 
        CardController cardController = BattleManager.Instance.cardController;
        NormalCard card_0 = cardController.cardList[0].GetComponent<NormalCard>();
        // The second card moves to the third sorting layers while the clone takes its place at
        // middleCardY.
        cardController.cardList[1].GetComponent<Card>().SetupSortingOrder("ThirdCard", "ThirdSymbol", "ThirdVFX");
        GameObject newCardGO = GameObject.Instantiate(cardController.cardList[0]);
        newCardGO.name = "Card" + 2;
        NormalCard newCard = newCardGO.GetComponent<NormalCard>();
        newCard.battleData = BattleManager.Instance.cardController.TheBattleData;
        newCardGO.transform.SetParent(cardController.CardContainer.transform);

        //generate card GE
        cardController.cardList.Add(newCardGO);
        newCardGO.transform.localPosition = new Vector3(0, cardController.middleCardY, 0);

        foreach (GameObject symbol in newCard.symbolList)
        {
            symbol.GetComponent<Symbol>().DestroyHint();
        }

        int mirrorCount = 0;
        for (int i = 0; i < newCard.symbolList.Count; i++)
        {
            newCard.symbolList[i].transform.localPosition = new Vector3(newCard.symbolList[i].transform.localPosition.x, -newCard.symbolList[i].transform.localPosition.y, newCard.symbolList[i].transform.localPosition.z);
            // Keeps exactly mirroredNum positions, or all of them if mirroredNum reaches the
            // symbol count. The first test forces a keep once the remaining positions are just
            // enough to reach mirroredNum. The second keeps at random with chance
            // mirroredNum/Count until the quota is met. With 8 symbols and mirroredNum 3, if none
            // were kept before i = 5, then 8 - 5 + 0 <= 3 forces positions 5, 6 and 7.
            if (newCard.symbolList.Count - i + mirrorCount <= mirroredNum || (mirrorCount < mirroredNum && UnityEngine.Random.RandomRange(0f, 1f) < (float)mirroredNum / (float)newCard.symbolList.Count))
            {
                StartCoroutine(GeneratePairBubble(card_0.symbolList[i].gameObject, newCard.symbolList[i].gameObject, mirrorCount * wait_duration));
                mirrorCount++;
            }
            else
            {
                // A position that is not kept gets a new symbol from the card's random pool, and
                // the list slot is pointed at it because the old symbol is destroyed.
                newCardGO.GetComponent<NormalCard>().symbolList[i] = ReplaceRandomSymbol(newCard.symbolList[i].GetComponent<Symbol>(), newCardGO.GetComponent<NormalCard>());
            }
        }

        // tween
        cardController.cardList[0].transform.localPosition = new Vector3(0, cardController.upCardY, 0);
        cardController.cardList[1].transform.localPosition = new Vector3(0, cardController.middleCardY, -1);
        newCardGO.GetComponent<Card>().SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");

        LeanTween.move(cardController.cardList[1], new Vector2(10, cardController.middleCardY), cardController.removeCardDuration);

        StartCoroutine(cardController.ResetCardList());

        //等待一帧以保证进场动画层级正确
        yield return null;

        AudioManager.Instance.PlaySFX("SFX_POWER_04_01", 1, false);
        yield return new WaitForSeconds(0.2f);
        AudioManager.Instance.PlaySFX("SFX_POWER_04_01", 1, false);

        // Input returns after the first pair of sounds; the remaining sounds play while the player
        // can act.
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
        yield return new WaitForSeconds(0.95f);//等待0.95s，让玩家有时间看到单卡牌
        AudioManager.Instance.PlaySFX("SFX_POWER_04_02", 1, false);
        yield return new WaitForSeconds(0.2f);
        AudioManager.Instance.PlaySFX("SFX_POWER_04_02", 1, false);
    }

    /// <summary>
    /// The new symbol copies the old one's world position, rotation and local scale, so it sits
    /// exactly where the rerolled symbol was.
    /// </summary>
    private GameObject ReplaceRandomSymbol(Symbol oldSymbol, NormalCard card)
    {
        int symbolID = card.cardRandomPool[UnityEngine.Random.Range(0, card.cardRandomPool.Count)];

        GameObject go = card.GenerateSymbolGOByID(symbolID);
        go.transform.position = oldSymbol.transform.position;
        go.transform.rotation = oldSymbol.transform.rotation;
        go.transform.localScale = oldSymbol.transform.localScale;

        GameObject.Destroy(oldSymbol.gameObject);

        return go;
    }

    private IEnumerator GeneratePairBubble(GameObject top, GameObject bottom, float delayTime)
    {
        // Brackets the bubble pair with PRIMITIVE_ENTER_EFFECT and PRIMITIVE_QUIT_EFFECT, once per
        // kept pair; bubble2 appears one frame after bubble1.
        lorvelinSkill.PRIMITIVE_ENTER_EFFECT();

        yield return new WaitForSeconds(delayTime);

        GameObject bubble1 = GameObject.Instantiate(bubbleVFX);

        bubble1.transform.SetParent(lorvelinInBattle.transform);

        bubble1.transform.position = top.transform.position;
        bubbleVFXList.Add(bubble1);
        Destroy(bubble1, destroy_time);

        yield return null;

        GameObject bubble2 = GameObject.Instantiate(bubbleVFX);

        bubble2.transform.position = bottom.transform.position;
        bubble2.transform.SetParent(lorvelinInBattle.transform);

        bubbleVFXList.Add(bubble2);
        Destroy(bubble2, destroy_time);

        lorvelinSkill.PRIMITIVE_QUIT_EFFECT();
    }

    private IEnumerator DelayDestroyVFXList()
    {
        yield return new WaitForSeconds(destroy_time + 0.1f);
        foreach (GameObject go in bubbleVFXList)
        {
            Destroy(go);
        }
        bubbleVFXList.Clear();
    }
    #endregion
}
