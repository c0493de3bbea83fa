/*
 * Replaces up to addComboNum symbols of symbolListA with fresh symbols that all share one ID, read
 * from the last entry of the second symbol list, and animates the swap. ActivityAddComboSkill
 * disables input, records each slot's position, detaches the old symbol from symbolListA and keeps
 * its Symbol component. NewSymbolAddComboSkillVFX then flies one projectile per slot, while
 * NewSymbolAddComboSkill, started alongside it, spawns each replacement, adds it to symbolListA
 * and destroys the old one. The three slot lists share index i and must stay the same length.
 * DelayDestroyVFXList ends the skill effect, and DestroyBuffEffect stops all coroutines and clears
 * the same state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LorvelinSkillAddComboBuff : LorvelinSkillBuff
{
    /// <summary>
    /// Replacement ID for each slot; every entry is the same matchSymbolID, one per replaced
    /// symbol.
    /// </summary>
    private List<int> maxCountSymbolIDInCardAList = new List<int>();

    /// <summary>
    /// World positions of the replaced symbols, read before they leave symbolListA, so the
    /// replacements land in the same spots.
    /// </summary>
    private List<Vector3> minCountGOsPos = new List<Vector3>();

    /// <summary>
    /// Old symbols are kept until their replacement exists so that its scale and rotation can be
    /// copied from them.
    /// </summary>
    private List<Symbol> comboSymbol = new List<Symbol>();

    /// <summary>
    /// Equals the hard-coded 0.3 s wait in NewSymbolAddComboSkill, so the first replacement appears
    /// as the first projectile arrives.
    /// </summary>
    private const float fly_vfx_move_time = 0.3f;

    private const float destroy_time = 1f;

    /// <summary>
    /// Staggers both loops; with three slots the launches happen at 0, 0.1 and 0.2 s.
    /// </summary>
    private const float wait_duration = 0.1f;

    private List<GameObject> buffVFXList = new List<GameObject>();

    private Vector3 lorvelinChracterPosition = new Vector3(-3.85f, 0f, 0f);

    /// <summary>
    /// Requested slot count; the slots actually filled are capped by the size of cardAList.
    /// </summary>
    private int addComboNum;

    private const float move_ease_control_offset = 1.5f;

    private ParticleSystem vfx1;

    private ParticleSystem vfx2;

    public override void InitLorvelinSkillBuff(LorvelinInBattle lorvelinInBattle, LorvelinSkill lorvelinSkill)
    {
        base.InitLorvelinSkillBuff(lorvelinInBattle, lorvelinSkill);
        // An empty powerParameters makes this index fail, and the buff is then left without VFX
        // references.
        this.addComboNum = Convert.ToInt32(lorvelinSkill.SkillProperty.powerParameters[0]);
        this.vfx1 = lorvelinInBattle.addComboVFX1;
        this.vfx2 = lorvelinInBattle.addComboVFX2;
    }

    public override void CastBuff()
    {
        base.CastBuff();
        this.ActivityAddComboSkill();
    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        // Stopping the coroutines before the lists are cleared keeps a pending step from indexing
        // the emptied lists or adding to buffVFXList later.
        base.StopAllCoroutines();
        this.maxCountSymbolIDInCardAList.Clear();
        this.minCountGOsPos.Clear();
        this.comboSymbol.Clear();
        foreach (GameObject go in this.buffVFXList)
        {
            UnityEngine.Object.Destroy(go);
        }
        this.buffVFXList.Clear();
    }

    private void ActivityAddComboSkill()
    {
        // Input stays blocked until DelayEnableInput runs at the end of NewSymbolAddComboSkillVFX.
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
        CardController cardController = BattleManager.Instance.cardController;
        // Cleared before refilling so that a second cast does not append to leftovers.
        this.maxCountSymbolIDInCardAList.Clear();
        this.minCountGOsPos.Clear();
        this.comboSymbol.Clear();
        List<GameObject> cardAList = SymbolCalculateUtil.GetSymbolGOList(true, false);
        List<GameObject> symbolList = SymbolCalculateUtil.GetSymbolGOList(true, true);
        // An empty symbolList makes this index throw before anything is changed.
        int matchSymbolID = symbolList[symbolList.Count - 1].GetComponent<Symbol>().symbolID;
        for (int i = 0; i < this.addComboNum; i++)
        {
            // Example: with addComboNum 5 and three symbols in cardAList, only indices 0 to 2
            // become slots and the other iterations do nothing.
            if (i < cardAList.Count)
            {
                this.maxCountSymbolIDInCardAList.Add(matchSymbolID);
                this.minCountGOsPos.Add(cardAList[i].transform.position);
                // Only the list entry is removed here; the GameObject stays visible until
                // NewSymbolAddComboSkill destroys it.
                cardController.symbolListA.Remove(cardAList[i]);
                this.comboSymbol.Add(cardAList[i].GetComponent<Symbol>());
            }
        }
        base.StartCoroutine(this.NewSymbolAddComboSkillVFX());
    }

    private IEnumerator NewSymbolAddComboSkillVFX()
    {
        base.lorvelinSkill.PRIMITIVE_ENTER_EFFECT();
        // Yields one frame after the enter effect before the work starts.
        yield return null;
        CardController cardController = BattleManager.Instance.cardController;
        // Runs at the same time as this loop; its 0.3 s wait starts counting here.
        base.StartCoroutine(this.NewSymbolAddComboSkill());
        for (int i = 0; i < this.maxCountSymbolIDInCardAList.Count; i++)
        {
            Vector3 symbolPosition = new Vector3(this.minCountGOsPos[i].x, this.minCountGOsPos[i].y, -1f);
            GameObject flyVFX = UnityEngine.Object.Instantiate<GameObject>(this.vfx1.gameObject);
            flyVFX.transform.SetParent(base.lorvelinInBattle.transform);
            flyVFX.transform.localScale = Vector3.one;
            flyVFX.transform.position = this.lorvelinChracterPosition;
            // Even slots arc upward out of the start and come in from the left of the target; odd
            // slots leave to the right and come in from below. With the start at (-3.85, 0), even
            // i gives (-3.85, 1.5, 0) and odd i gives (-2.35, 0, 0).
            Vector3 controlPoint = (i % 2 != 0) ? new Vector3(this.lorvelinChracterPosition.x + move_ease_control_offset, this.lorvelinChracterPosition.y, 0f) : new Vector3(this.lorvelinChracterPosition.x, this.lorvelinChracterPosition.y + move_ease_control_offset, 0f);
            Vector3 controlPoint2 = (i % 2 != 0) ? new Vector3(symbolPosition.x, symbolPosition.y - move_ease_control_offset, symbolPosition.z) : new Vector3(symbolPosition.x - move_ease_control_offset, symbolPosition.y, symbolPosition.z);
            // LeanTween reads bezier points as start, end control, start control, end, which is
            // why controlPoint2 (near the target) comes before controlPoint.
            LTBezierPath ltPath = new LTBezierPath(new Vector3[]
            {
            flyVFX.transform.position,
            controlPoint2,
            controlPoint,
            symbolPosition
            });
            LeanTween.move(flyVFX, ltPath, fly_vfx_move_time).setOrientToPath(true).setEase(LeanTweenType.easeInOutQuad);
            this.buffVFXList.Add(flyVFX);
            // Also tracked in buffVFXList so it can be removed early if the buff is destroyed;
            // otherwise it removes itself after 1 s.
            UnityEngine.Object.Destroy(flyVFX, destroy_time);
            yield return new WaitForSeconds(wait_duration);
        }
        // Starts only after the last projectile has launched, so input is not re-enabled
        // mid-animation.
        base.StartCoroutine(cardController.DelayEnableInput());
        yield break;
    }

    private IEnumerator NewSymbolAddComboSkill()
    {
        yield return new WaitForSeconds(0.3f);
        CardController cardController = BattleManager.Instance.cardController;
        for (int i = 0; i < this.maxCountSymbolIDInCardAList.Count; i++)
        {
            Vector3 symbolPosition = new Vector3(this.minCountGOsPos[i].x, this.minCountGOsPos[i].y, -1f);
            // The first card's NormalCard builds each replacement from the stored ID.
            GameObject symbolGO = cardController.cardList[0].GetComponent<NormalCard>().GenerateSymbolGOByID(this.maxCountSymbolIDInCardAList[i]);
            symbolGO.transform.position = symbolPosition;
            // Copying the old symbol's pose makes the swap keep the same size and angle.
            symbolGO.transform.localScale = this.comboSymbol[i].transform.localScale;
            symbolGO.transform.localRotation = this.comboSymbol[i].transform.localRotation;
            cardController.symbolListA.Add(symbolGO);
            GameObject blinkVFX = UnityEngine.Object.Instantiate<GameObject>(this.vfx2.gameObject);
            blinkVFX.transform.SetParent(base.lorvelinInBattle.transform);
            blinkVFX.transform.localScale = Vector3.one;
            blinkVFX.transform.position = symbolPosition;
            this.buffVFXList.Add(blinkVFX);
            UnityEngine.Object.Destroy(blinkVFX, destroy_time);
            // The old and new symbols overlap for 0.1 s before the old one is removed.
            yield return new WaitForSeconds(wait_duration);
            // The old symbol is destroyed in two steps: DestroySymbol on its component, then
            // Destroy on its GameObject.
            this.comboSymbol[i].DestroySymbol(false, 0, false);
            UnityEngine.Object.Destroy(this.comboSymbol[i].gameObject);
        }
        // All slots are handled at this point, so the shared state is reset for the next cast.
        this.maxCountSymbolIDInCardAList.Clear();
        this.minCountGOsPos.Clear();
        this.comboSymbol.Clear();
        base.StartCoroutine(this.DelayDestroyVFXList());
        yield break;
    }

    private IEnumerator DelayDestroyVFXList()
    {
        // The 1.1 s wait is longer than destroy_time (1 s), so the timed destroys should already
        // have fired before this sweep and the quit effect.
        yield return new WaitForSeconds(1.1f);
        foreach (GameObject go in this.buffVFXList)
        {
            Destroy(go);
        }
        this.buffVFXList.Clear();
        base.lorvelinSkill.PRIMITIVE_QUIT_EFFECT();
        yield break;
    }
}
