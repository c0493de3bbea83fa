/*
 * Holds the characters and skills equipped for one battle, builds them from LorvelinDataManager
 * data and drives them each tick. InitLorvelinInBattle asks the data manager to update, then
 * starts a coroutine. That coroutine waits for READY_TO_SHOW, copies the activated characters,
 * skills and equip entries, and sets the ready and empty flags. SetLorvelinInBattleWithChoice
 * turns each equip entry into a LorvelinCharacter with concrete skills, adds their buff components
 * to this GameObject, then empties the activated and skill lists. UpdateLorvelinInBattle runs
 * skills only in RUNING, while Stop, Destroy and ReTry tear down or rebuild these lists. Each buff
 * component made is tracked so ClearAllList can destroy it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// LorvelinInBattle就像玩家的特技箱与战士箱，战士在其中自我战斗，记录并向外提供record供UI显示
public class LorvelinInBattle : MonoSingleton<LorvelinInBattle> 
{
    /// <summary>
    /// States read by UpdateLorvelinInBattle: only RUNING lets skills update each tick; PAUSING and
    /// DESTROYED both freeze them.
    /// </summary>
    public enum ELorvelinInBattleState
    {
        /// <summary>
        /// Set by InitLorvelinInBattle and ReTryLorvelinInBattle while the lists are being loaded
        /// or rebuilt.
        /// </summary>
        INITING = 0,
        /// <summary>
        /// Set by both PauseLorvelinInBattle and StopLorvelinInBattle.
        /// </summary>
        PAUSING = 1,
        RUNING = 2,
        /// <summary>
        /// Set only by DestroyLorvelinInBattle; StartLorvelinInBattle or RestartLorvelinInBattle
        /// move straight out of it to RUNING.
        /// </summary>
        DESTROYED = 3,
    }

	// LorvelinData的控制器，申请装载或记录数据到本地
    [SerializeField]
    public LorvelinDataManager lorvelinDataManager;
	// UI控制
	public UILorvelinInBattle uidobbleInBattle;

    public LorvelinSkillTimeSlowerIceCtrl lorvelinSkillTimeSlowerIceCtrl;
    public LorvelinSkillTimeSlowerBigIceCtrl lorvelinSkillTimeSlowerBigIceCtrl;

    [Header("Skill's VFX")]
    // 技能的VFX
    public ParticleSystem addComboVFX1;
    public ParticleSystem addComboVFX2;
    public GameObject ringVFX;
    public GameObject lineVFX;
    public GameObject blackHole;
    public GameObject blackHole1;
    public GameObject mirrorBubble;
    public GameObject colorPaint;
    public GameObject trickIce;
    public GameObject gamebleLightSet;
    public GameObject gamebleCoin;

    //------------------------------------数据与属性--------------------------------------------
    public ELorvelinInBattleState lorvelinInBattleState {get;set;}
	// 暂停前的状态
    private ELorvelinInBattleState lastState;
    // 当前玩法下的桌宝数量限制
    private int maxLorvelinChose = 1;
    /// <summary>
    /// Fixed at 1; no method in this class changes it, so callers can only read it.
    /// </summary>
    public int MaxLorvelinChose { get { return maxLorvelinChose; } }
    // 当前玩法下的技能数量限制
    private int maxSkillChose = 2;
    /// <summary>
    /// Fixed at 2; no method in this class changes it.
    /// </summary>
    public int MaxSkillChose { get { return maxSkillChose; } }
    
    // 源数据-激活的DobbleCharacter列表
    [HideInInspector]
    public List<string> bossActivatedList = new List<string>();
    /// <summary>
    /// The HideInInspector above applies only to bossActivatedList. This list is replaced with the
    /// data manager's result by RefreshLorvelinPowerList and ParseLorvelinData, then emptied at the
    /// end of SetLorvelinInBattleWithChoice.
    /// </summary>
    public List<LorvelinCharacterSet> lorvelinActivatedList = new List<LorvelinCharacterSet>();
    // 源数据-激活的DobbleSkill列表
    public List<LorvelinSkillSet> lorvelinSkillList = new List<LorvelinSkillSet>();
    // 源数据-Equip的From
    public List<LorvelinInBattleSet> lorvelinInBattleEquiped = new List<LorvelinInBattleSet>();
    // 运行数据-装备的DobbleCharacter与对应Skill列表
    public List<LorvelinCharacter> lorvelinInBattleList = new List<LorvelinCharacter>();

    //Duel数据
    public List<string> rivalDobblesInBattle = new List<string>();
    /// <summary>
    /// Filled only by SetDuelLorvelinInBattle; ClearAllList leaves both rival lists untouched.
    /// </summary>
    public List<string> rivalPowersInBattle = new List<string>();

    // 装载所有的技能buff
    private List<LorvelinSkillBuff> lorvelinSkillBuffList = new List<LorvelinSkillBuff>();
    // 终判技能
    public List<LorvelinSkill> finalCastSkill = new List<LorvelinSkill>();

    /// <summary>
    /// Set true at the end of ParseLorvelinData and false in ClearAllList. If it is already true
    /// when ParseLorvelinData starts, that run first stops this object's coroutines.
    /// </summary>
    private bool isDataReady = false;
    public bool IsDataReady{get{ return isDataReady; } }
    /// <summary>
    /// True when either the activated character list or the skill list is empty; recomputed in both
    /// ParseLorvelinData and SetLorvelinInBattleWithChoice.
    /// </summary>
    private bool _isNoActivated = false;
    public bool isNoActivated { get { return _isNoActivated; } }
    /// <summary>
    /// True when there are no equip entries; computed at the same two points as isNoActivated.
    /// </summary>
    private bool _isNoEquiped = false;
    public bool isNoEquiped { get { return _isNoEquiped; } }

    //------------------------------------公开方法--------------------------------------------

    #region 逻辑大循环

    // Based on new logic--------
    // Init()-Ready()-Start()-Pause()-Restart()-Stop()-Destroy()-reInit()-Ready()-Start()---

    // 初始化DobbleInBattle的所有数据
    public void InitLorvelinInBattle()
    {
        // Set before the coroutine starts so UpdateLorvelinInBattle does no skill updates while data
        // is still loading.
        lorvelinInBattleState = ELorvelinInBattleState.INITING;
        // 组装数据
        lorvelinDataManager.UpdateLorvelinData();
        // The coroutine checks once per frame until the manager is ready, so the lists are not
        // filled when this method returns; callers should wait for IsDataReady.
        StartCoroutine(ParseLorvelinData());
    }

    // LorvelinInBattle空运行一遍
    public void StartLorvelinInBattle()
    {
        // Does not check IsDataReady; UpdateSkill runs over whatever lorvelinInBattleList holds,
        // which stays empty until SetLorvelinInBattleWithChoice builds it.
        lorvelinInBattleState = ELorvelinInBattleState.RUNING;
    }

    // LorvelinInBattle暂停运行, Pause Time
    public void PauseLorvelinInBattle()
    {
        // Saved so ResumeLorvelinInBattle returns to whatever state was active, not always RUNING; a
        // second Pause before Resume would save PAUSING and lose the earlier state.
        lastState = lorvelinInBattleState;
        lorvelinInBattleState = ELorvelinInBattleState.PAUSING;
    }

    // LorvelinInBattle继续运行
    public void ResumeLorvelinInBattle()
    {
        // If Pause was never called, lastState holds its default INITING (0), so skills would stay
        // frozen.
        lorvelinInBattleState = lastState;
    }

    // LorvelinInBattle重新开始, Resume Time
    public void RestartLorvelinInBattle()
    {
        // Unlike ResumeLorvelinInBattle, this forces RUNING and ignores the state saved by Pause.
        lorvelinInBattleState = ELorvelinInBattleState.RUNING;
    }

    // LorvelinInBattle停止运行
    public void StopLorvelinInBattle()
    {
        // PAUSING stops UpdateSkill from ticking the skills destroyed below.
        lorvelinInBattleState = ELorvelinInBattleState.PAUSING;

        // Only the first character's skills are destroyed here, and IsFinalPower skills are kept.
        // Both Count checks guard the [0] index against an empty list.
        if (lorvelinInBattleList.Count > 0 && lorvelinInBattleList[0].equipedSkill.Count > 0)
        {
            foreach (LorvelinSkill ds in lorvelinInBattleList[0].equipedSkill)
            {
                if (!ds.IsFinalPower)
                {
                    ds.DestroySkill();
                }
            }
        }

        // 隐藏所有的activeButton
        uidobbleInBattle.DisableActiveSkill();
    }

    // LorvelinInBattle销毁清除
    public void DestroyLorvelinInBattle()
    {
        lorvelinInBattleState = ELorvelinInBattleState.DESTROYED;
        // ClearAllList calls DestroySkill on every skill of every character, including
        // IsFinalPower ones, and destroys the buff components.
        ClearAllList();

        // 清除UI
        uidobbleInBattle.ClearLorvelinAndSkill();
    }

    // 强制退出不进行结算，作为用户离开游戏的处理
    public void ForceQuitGame()
    {
        // Stop hides the active-skill buttons first; Destroy then clears every list and the UI.
        StopLorvelinInBattle();
        DestroyLorvelinInBattle();
    }

    // LorvelinInBattle销毁重开
    public void ReTryLorvelinInBattle()
    {
        // 重新装载数据
        lorvelinInBattleState = ELorvelinInBattleState.INITING;
        // Reloads from the data manager because SetLorvelinInBattleWithChoice cleared the activated
        // and skill lists at the end of the last setup.
        RefreshLorvelinPowerList();

        // In classic battles the equip entries are dropped, so no characters are built and
        // isNoEquiped ends true.
        if(BattleManager.Instance.battleData != null && BattleManager.Instance.battleData.isClassic)
        {
            lorvelinInBattleEquiped.Clear();
        }

        lorvelinInBattleList.Clear();

        SetLorvelinInBattleWithChoice();
    }

    #endregion

    #region 数据操作

    // 清除所有的List数据
    private void ClearAllList()
    {
        // Skills are destroyed before lorvelinInBattleList is cleared, since clearing first would
        // lose the references needed to call DestroySkill.
        bossActivatedList.Clear();

        foreach (LorvelinCharacter dc in lorvelinInBattleList)
        {
            if (dc.equipedSkill.Count > 0)
            {
                foreach (LorvelinSkill ds in dc.equipedSkill)
                {
                    ds.DestroySkill();
                }
            }
        }

        lorvelinInBattleList.Clear();
        lorvelinActivatedList.Clear();
        lorvelinInBattleEquiped.Clear();

        lorvelinSkillList.Clear();
        foreach (LorvelinSkillBuff dsb in lorvelinSkillBuffList)
        {
            // Each buff is a component that ConcreteSkillBuff added to this GameObject, so Unity's
            // Destroy removes it from the object.
            Destroy(dsb);
        }
        lorvelinSkillBuffList.Clear();
        finalCastSkill.Clear();

        // IsDataReady stays false until ParseLorvelinData completes again.
        isDataReady = false; 
    }
    #endregion

    // 更新桌宝数据与技能属性数据
    public void RefreshLorvelinPowerList()
    {
		// 更新Dobble数据
        lorvelinActivatedList = lorvelinDataManager.GetActivatedCharacter();
        // 跟新可使用的技能数据
        lorvelinSkillList = lorvelinDataManager.GetActivatedSkillProperty();
        // 更新可使用的装备数据
        lorvelinInBattleEquiped = lorvelinDataManager.GetEquiped();
    }

    // 解析Dobble数据
    private IEnumerator ParseLorvelinData()
    {
        // 如果发现此次DobbleData已经录入则将上次的Coroutine关掉
        if(isDataReady)
        {
            StopAllCoroutines();
        }

        // 当DobbleData OK后复制数据
        while (lorvelinDataManager.DataState != LorvelinDataManager.ELorvelinDataState.READY_TO_SHOW)
        {
            // Yields one frame per check; the loop has no timeout and keeps waiting while the
            // manager never reaches READY_TO_SHOW.
            yield return 0;
        }

        // These are the same three calls as RefreshLorvelinPowerList, made only once the manager
        // is ready.
        lorvelinActivatedList = lorvelinDataManager.GetActivatedCharacter();
        lorvelinSkillList = lorvelinDataManager.GetActivatedSkillProperty();
        lorvelinInBattleEquiped = lorvelinDataManager.GetEquiped();

        // Example: 3 activated characters but 0 skills sets isNoActivated to true.
        if (lorvelinActivatedList.Count == 0 || lorvelinSkillList.Count == 0)
        {
            _isNoActivated = true;
        }
        else
        {
            _isNoActivated = false;
        }

        if (lorvelinInBattleEquiped.Count == 0)
        {
            _isNoEquiped = true;
        }
        else
        {
            _isNoEquiped = false;
        }

        if (lorvelinSkillList != null && lorvelinActivatedList != null)
        {
            Debug.Log("--------------LorvelinData load successful to lorvelinInBattle");
            // IsDataReady is how outside callers learn that this coroutine has finished.
            isDataReady = true;
        }
    }

    //------------------------------------私有方法--------------------------------------------

    #region 组建DobbleInBattle数据
    // 更新DobbleInBattle相关数据
    public void UpdateLorvelinInBattle()
    {
        if (lorvelinInBattleState == ELorvelinInBattleState.RUNING)
        {
            UpdateSkill();
        }
    }

    // 跟新Dobble身上的Skill
    private void UpdateSkill()
    {
        // Characters are ticked in the order they were built, which is equip-entry order.
        for (int i = 0; i < lorvelinInBattleList.Count; i++)
        {
            lorvelinInBattleList[i].UpdateSkills();
        }
    }

    // 保存装备
    public void SaveEquip()
    {
        // Passes the current equip entries to the data manager to save; after setup in a classic
        // battle this list is empty.
        lorvelinDataManager.SaveEquip(lorvelinInBattleEquiped);
    }

	// 是否存在DobbleSkill处于生效周期
	public bool IsSkillEffectProcess()
	{
        // Returns at the first character reporting a skill in effect; with no characters built it
        // returns false.
        for (int i = 0; i < lorvelinInBattleList.Count; i++)
        {
			if (lorvelinInBattleList[i].IsSkillEffectProcess())
			{
				return true;
			}
		}

		return false;
	}

    // 逐个判断FinalSkill是否到触发条件
    public void FinalCastSkill()
    {
        // This class never adds to finalCastSkill; the list is public and ClearAllList empties it.
        foreach (LorvelinSkill ds in finalCastSkill)
        {
            ds.OnBlockConditionReached();
        }
    }
    #endregion

    #region 设置DobbleInBattle的数据

    // 由用户选择的技能自动载入对应数据
    public void SetLorvelinInBattleWithChoice()
    {
        // Builds one LorvelinCharacter per equipped entry and attaches a skill plus its buff for
        // each skill ID in the entry.
        string id_D = string.Empty;
        int id_SO = 0;

        if (BattleManager.Instance.battleData != null && BattleManager.Instance.battleData.isClassic)
        {
            lorvelinInBattleEquiped.Clear();
        }

        lorvelinInBattleList.Clear();

        // Characters are built in equip-entry order, and index i here matches index i in
        // lorvelinInBattleList.
        for (int i = 0; i < lorvelinInBattleEquiped.Count; i++)
        {
            id_D = lorvelinInBattleEquiped[i].lorvelinID;
            LorvelinCharacter dc = new LorvelinCharacter();
            dc.SetPropertyData(lorvelinDataManager.GetCharacterProperty(id_D));
            lorvelinInBattleList.Add(dc);

            // Each key is a skill ID; the slot value is not read here.
            foreach (KeyValuePair<int, int> pair in lorvelinInBattleEquiped[i].skillIdSlotDic)
            {
                id_SO = pair.Key;
                // Example: key 1002 gives a LorvelinSkillTimeSlower and below a
                // LorvelinSkillTimeSlowerBuff component. An ID with no case gives null and only
                // logs an error.
                LorvelinSkill ds_temp = ConcreteSkill(id_SO);
                if (ds_temp != null)
                {
                    // If the skill ID is not in lorvelinSkillList, FindSkillProperty returns null
                    // and that null is what gets passed here.
                    ds_temp.TransferData(FindSkillProperty(id_SO));

                    // The buff is made only after the skill is made, so an unknown ID adds no
                    // component.
                    LorvelinSkillBuff dsb_temp = ConcreteSkillBuff(id_SO);
                    if (dsb_temp != null)
                    {
                        ds_temp.SetLorvelinSkillBuff(dsb_temp);
                        // A skill is attached only when both skill and buff were made; if the buff
                        // fails, the skill is dropped.
                        lorvelinInBattleList[i].AddSkill(ds_temp);
                    }
                    else
                    {
                        Debug.LogError("LorvelinInBattle.cs-->SetLorvelinInBattleWithChoice():Concrete lorvelin skill buff wrong!");
                    }
                }
                else
                {
                    Debug.LogError("LorvelinInBattle.cs-->SetLorvelinInBattleWithChoice():Concrete lorvelin skill wrong!");
                }
            }

            // InitSkill runs even when no skill was attached, and it receives this manager.
            lorvelinInBattleList[i].InitSkill(this);
        }

        // flags
        if (lorvelinActivatedList.Count == 0 || lorvelinSkillList.Count == 0)
            _isNoActivated = true;
        else
            _isNoActivated = false;

        if (lorvelinInBattleEquiped.Count == 0)
            _isNoEquiped = true;
        else
            _isNoEquiped = false;

        // These lists are emptied after setup, so FindSkillSet, FindCharacterSet and
        // FindSkillProperty return null until RefreshLorvelinPowerList or ParseLorvelinData runs
        // again.
        lorvelinActivatedList.Clear();
        lorvelinSkillList.Clear();
    }

    /// <summary>
    /// Adds the boss icon key at most once per battle, and only for battle data with a non-empty
    /// trickType; ClearAllList empties the list again.
    /// </summary>
    public void SetBossInBattle(BattleData data)
    {
        if (data != null && data.trickType != null && data.trickType.Length > 0 && bossActivatedList.Count == 0)
            bossActivatedList.Add("common_character_icon_boss");
    }

    /// <summary>
    /// Copies the entries, so later changes to the caller's lists don't show here; AddRange throws
    /// on a null argument.
    /// </summary>
    public void SetDuelLorvelinInBattle(List<string> rivalDobbles, List<string> rivalPowers)
    {
        rivalDobblesInBattle.Clear();
        rivalPowersInBattle.Clear();

        rivalDobblesInBattle.AddRange(rivalDobbles);
        rivalPowersInBattle.AddRange(rivalPowers);
    }

    // 具体化特定skill
    private LorvelinSkill ConcreteSkill(int skillID)
    {
        LorvelinSkill lorvelinSkill = null;

        // Skills are plain objects, not components; any ID without a case falls to default and
        // returns null.
        switch (skillID)
        {
            case 1001:  //combo
                lorvelinSkill = new LorvelinSkillAddCombo();
                break;
            case 1002:  //time
                lorvelinSkill = new LorvelinSkillTimeSlower();
                break;
            case 1003:  //gamble
                lorvelinSkill = new LorvelinSkillGamble();
                break;
            case 1004:  //link
                lorvelinSkill = new LorvelinSkillLink();
                break;
            case 1005:  //mirror
                lorvelinSkill = new LorvelinSkillMirror();
                break;
            case 1006:  //eater
                lorvelinSkill = new LorvelinSkillEater();
                break;
            case 1007:  //recover
                lorvelinSkill = new LorvelinSkillRecover();
                break;
            case 1008:  //activeHelper
                lorvelinSkill = new LorvelinSkillActiveHelper();
                break;
            case 1009:  //freeze
                lorvelinSkill = new LorvelinSkillFreezeTrick();
                break;
            case 1010:  //colorMatch
                lorvelinSkill = new LorvelinSkillColorMatch();
                break;

            case 2001:  //scoremaster
                lorvelinSkill = new LorvelinSkillScoreMaster();
                break;
            case 2002:  //timeExten
                lorvelinSkill = new LorvelinSkillTimeExten();
                break;
            case 2003:  //fureMaster
                lorvelinSkill = new LorvelinSkillFuryMaster();
                break;
            case 2004:  //furyCharge
                lorvelinSkill = new LorvelinSkillFuryCharge();
                break;
            case 2005:  //refreahBonus
                lorvelinSkill = new LorvelinSkillRefreshBonus();
                break;
            case 2006:  //luckSymbol
                lorvelinSkill = new LorvelinSkillLuckSymbol();
                break;
            case 2007:  //intervalChange
                lorvelinSkill = new LorvelinSkillTrickIntervalChange();
                break;
            case 2008: //lengthChange
                lorvelinSkill = new LorvelinSkillTrickLengthChange();
                break;
            case 2009://luckfeeling
                lorvelinSkill = new LorvelinSkillLuckFeeling();
                break;
            case 2010://goldenFinger
                lorvelinSkill = new LorvelinSkillGoldFinger();
                break;
            default:
                break;
        }

        return lorvelinSkill;
    }

    // 具体化特定skill状态Buff
    private LorvelinSkillBuff ConcreteSkillBuff(int skillID)
    {
        LorvelinSkillBuff lorvelinSkillBuff = null;

        // Unlike ConcreteSkill, each buff is a new component on this GameObject, and the IDs must
        // match ConcreteSkill's cases or setup logs an error and drops the skill.
        switch (skillID)
        {
            case 1001:  //combo
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillAddComboBuff>();
                break;
            case 1002:  //time
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillTimeSlowerBuff>();
                break;
            case 1003:  //gamble
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillGambleBuff>();
                break;
            case 1004:  //link
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillLinkBuff>();
                break;
            case 1005:  //mirror
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillMirrorBuff>();
                break;
            case 1006:  //eater
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillEaterBuff>();
                break;
            case 1007:  //recover
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillRecoverBuff>();
                break;
            case 1008:  //activeHelper
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillActiveHelperBuff>();
                break;
            case 1009://freeze
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillFreezeTrickBuff>();
                break;
            case 1010:  //colorMatch
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillColorMatchBuff>();
                break;
            case 2001:  //scoremaster
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillScoreMasterBuff>();
                break;
            case 2002:  //timeExten
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillTimeExtenBuff>();
                break;
            case 2003:  //fureMaster
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillFuryMasterBuff>();
                break;
            case 2004:  //furyCharge
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillFuryChargeBuff>();
                break;
            case 2005:  //refreahBonus
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillRefreshBonusBuff>();
                break;
            case 2006:  //luckSymbol
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillLuckSymbolBuff>();
                break;
            case 2007:  //intervalChange
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillTrickIntervalChangeBuff>();
                break;
            case 2008://lengthChange
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillTrickLengthChangeBuff>();
                break;
            case 2009://luckfeeling
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillLuckFeelingBuff>();
                break;
            case 2010://goldenFinger
                lorvelinSkillBuff = gameObject.AddComponent<LorvelinSkillGoldFingerBuff>();
                break;
            default:
                break;
        }

        // Recorded so that ClearAllList can Destroy every added component.
        if (lorvelinSkillBuff != null)
        {
            lorvelinSkillBuffList.Add(lorvelinSkillBuff);
        }

        return lorvelinSkillBuff;
    }

    // 根据技能等级获取对应的数据
    public LorvelinSkillProperty FindSkillProperty(int skillID)
    {
        // Uses the first matching entry's level. Example: an entry with id 1001 and level 3 asks
        // the manager for skill 1001 at level 3. It returns null once setup has emptied the skill
        // list.
        for (int i = 0; i < lorvelinSkillList.Count; i++)
        {
            if (lorvelinSkillList[i].id == skillID)
            {
                LorvelinSkillProperty dsp_temp = lorvelinDataManager.GetSkillProperty(skillID, lorvelinSkillList[i].level);
                return dsp_temp;
            }
        }
        return null;
    }

    // 根据技能ID获取对应的数据
    public LorvelinSkillSet FindSkillSet(int skillID)
    {
        // Linear search, and the first match wins; returns null after setup empties the list.
        for (int i = 0; i< lorvelinSkillList.Count; i++)
        {
            if (lorvelinSkillList[i].id == skillID)
            {
                return lorvelinSkillList[i];
            }
        }
        return null;
    }

    // 根据桌宝ID获取对应的数据
    public LorvelinCharacterSet FindCharacterSet(string lorvelinID)
    {
        // Same linear search over activated characters; null after setup empties the list.
        for (int i = 0; i < lorvelinActivatedList.Count; i++)
        {
            if (lorvelinActivatedList[i].id == lorvelinID)
            {
                return lorvelinActivatedList[i];
            }
        }
        return null;
    }
    #endregion

    //------------------------------------提供信息--------------------------------------------

    // 获取typeInBattle列表
    public List<string> GetLorvelinInBattleID()
    {
        List<string> lorvelinID_temp = new List<string>();
        
        // One ID per built character, in build order; duplicates are kept.
        for (int i = 0; i < lorvelinInBattleList.Count; i++)
        {
            lorvelinID_temp.Add(lorvelinInBattleList[i].property.id);
        }

        return lorvelinID_temp;
    }

    // 获取skillInBattle ID列表
    public List<int> GetLorvelinInBattleSkillID()
    {
        List<int> skillID_temp = new List<int>();

        // Flattens the skill IDs of all characters, ordered by character and then by each
        // character's skill order.
        for (int i = 0; i < lorvelinInBattleList.Count; i++)
        {
            for (int j = 0; j < lorvelinInBattleList[i].equipedSkill.Count; j++)
            {
                skillID_temp.Add(lorvelinInBattleList[i].equipedSkill[j].SkillProperty.id);
            }
        }
        return skillID_temp;
    }

    // 获取最高等级的桌宝
    public int GetHighestLevelOfLorvelin()
    {
        // Starts at 1, so an empty lorvelinInfos or all levels at 0 still returns 1.
        int level = 1;
        // Reads levels from the current user's profile, not from this battle's lists, so
        // characters that are not equipped count too. Example: levels 2, 5 and 3 give 5.
        Dictionary<string, LorvelinInfo> lorvelinInfos = UserProfile.current.gameInfo.lorvelinInfos;
        foreach (var pair in lorvelinInfos.Values)
        {
            if (pair.level > level)
            {
                level = pair.level;
            }
        }

        return level;  
    }

    // 使用Setter强制当前Dobble的ActiveSkill是满电的
    public void SetSkillStartWithFullyCharged()
    {
        // Uses WAITING as the starting state for a fully charged active skill.
        SetSkillStartWithState(LorvelinSkill.ESkillState.WAITING);
    }

    public void SetSkillStartWithCooling()
    {
        SetSkillStartWithState(LorvelinSkill.ESkillState.COOLING);
    }

    /// <summary>
    /// Only ACTIVE skills change; other skill types keep their state. With no characters built,
    /// nothing happens.
    /// </summary>
    private void SetSkillStartWithState(LorvelinSkill.ESkillState state)
    {
        if (lorvelinInBattleList.Count > 0)
        {
            foreach (LorvelinCharacter dc in lorvelinInBattleList)
            {
                if (dc.equipedSkill.Count > 0)
                {
                    foreach (LorvelinSkill ds in dc.equipedSkill)
                    {
                        if (ds.CurrSkillType == LorvelinSkill.ESkillType.ACTIVE)
                        {
                            ds.CurrSkillState = state;
                        }
                    }
                }
            }
        }
    }
}
