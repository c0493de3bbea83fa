/*
 * Decides which end-of-battle hint to show by comparing the player's equipped lorvelin and powers
 * with the preferences stored in the current battle data. Judge fills the JudgementResult struct
 * with four flags and a name list, and GetDynamicHintText reads those flags, so Judge must run
 * first for the text to match the battle. Judge first asks whether the preferred cards are
 * equipped, and only when they are does it compare their levels with the preferred levels. Each
 * unmet check has a matching "Has" flag that says whether owned cards and gold can fix it, which
 * callers use to choose between a collection hint and a shop hint.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DynamicEndGameHint
{
    /// <summary>
    /// Localization keys: the two equip keys have their {0} placeholder replaced by the missing
    /// card names, and the two upgrade keys are used as they are.
    /// </summary>
    private const string LOC_EQUIP = "LOC_HINTS_USE_DOBBLEPOWER_EQUIP";
    private const string LOC_EQUIP_SHOP = "LOC_HINTS_USE_DOBBLEPOWER_SHOP";
    private const string LOC_UPGRAD = "LOC_HINTS_UPGRADE_COLLECTION";
    private const string LOC_UPGRAD_SHOP = "LOC_HINTS_UPGRADE_SHOP";

    private const string REPLACE_STRING = "{0}";
    /// <summary>
    /// Appended after every name; the trailing one is removed once the list is built.
    /// </summary>
    private const string separator = ", ";

    /// <summary>
    /// A struct field, so Judge writes its members in place, and readers outside get a copy of the
    /// current values.
    /// </summary>
    public JudgementResult judgementResult;

    public void Judge()
    {
        // Resetting first means an early return leaves every flag false and the name text empty,
        // rather than keeping values from an earlier battle.
        SetDefaultResult();

        if (BattleManager.Instance.battleData == null)
        {
            return;
        }

        BattleData battleData = BattleManager.Instance.battleData;

        // Classic battles skip the preference check: both "prefer" flags are set true, which sends
        // GetDynamicHintText to a random general hint.
        if(battleData.isClassic)
        {
            judgementResult.isPreferEquip = true;
            judgementResult.isPreferEquipHas = false;
            judgementResult.isPreferLevel = true;
            judgementResult.isPreferLevelHas = false;
        }
        else
        { 
            string nowEquipLorvelinId = UserProfile.current.gameInfo.powerEquipedInfos.lorvelin;

            // Needs one fewer slot than there are powers. The first key in enumeration order is
            // skipped and key i + 1 fills slot i, so four keys give three IDs; none equipped gives none.
            string[] nowEquipPowerIDs = new string[Mathf.Max(0, UserProfile.current.gameInfo.powerEquipedInfos.powers.Count - 1)];
            List<int> PowerKeys = new List<int>();
            PowerKeys.AddRange(UserProfile.current.gameInfo.powerEquipedInfos.powers.Keys);
            for (int i = 0; i < PowerKeys.Count - 1; i++)
            {
                nowEquipPowerIDs[i] = MonoSingleton<LorvelinDataManager>.instance.GetStringSkillID(PowerKeys[i + 1]);
            }

            bool IsLorvelinHas = false;
            bool IsPowerHas = false;
            int EquipedLorvelinIndex = -1;
            // Maps each equipped power slot to the index of the preference it matches, so the
            // level check can read that preferred level; -1 marks a slot with no match.
            int[] EquipedPowerIndex = new int[nowEquipPowerIDs.Length];
            for (int i = 0; i < EquipedPowerIndex.Length; i++)
            {
                EquipedPowerIndex[i] = -1;
            }

            List<string> notEquipLorvelin = new List<string>();
            List<string> notEquipPower = new List<string>();

            // A preference list holding a single empty entry counts as no preference of that kind.
            bool hasLorvelin = !(battleData.preferLorvelinIDs.Length == 1 && battleData.preferLorvelinIDs[0] == string.Empty);
            bool hasPower = !(battleData.preferPowerIDs.Length == 1 && battleData.preferPowerIDs[0] == string.Empty);

            if (hasLorvelin)
            {
                // Stops at the first preferred ID equal to the equipped lorvelin. Preferred IDs
                // passed before the match are collected as missing, and with no match every
                // preferred ID is collected, e.g. preferences [A, B, C] with B equipped give
                // missing [A].
                for (int i = 0; i < battleData.preferLorvelinIDs.Length; i++)
                {
                    if (nowEquipLorvelinId == battleData.preferLorvelinIDs[i])
                    {
                        IsLorvelinHas = true;
                        EquipedLorvelinIndex = i;
                        break;
                    }
                    else
                    {
                        notEquipLorvelin.Add(battleData.preferLorvelinIDs[i]);
                    }
                }
            }

            if (hasPower)
            {
                // JudgePower checks that every entry of its first array appears in its second, so
                // the shorter list goes first. With two preferred and three equipped, both
                // preferred must be equipped; with three preferred and two equipped, both equipped
                // must be among the preferred.
                if (battleData.preferPowerIDs.Length <= nowEquipPowerIDs.Length)
                {
                    IsPowerHas = JudgePower(battleData.preferPowerIDs, nowEquipPowerIDs);
                }
                else
                {
                    IsPowerHas = JudgePower(nowEquipPowerIDs, battleData.preferPowerIDs);
                }

                // Separately from the check above, each preferred power is looked up among the
                // equipped slots: a match records its preference index in that slot, and a
                // preferred power found in no slot joins the missing list.
                for (int i = 0; i < battleData.preferPowerIDs.Length; i++)
                {
                    int j = 0;
                    for (j = 0; j < nowEquipPowerIDs.Length; j++)
                    {
                        if (battleData.preferPowerIDs[i] == nowEquipPowerIDs[j])
                        {
                            EquipedPowerIndex[j] = i;
                            break;
                        }
                    }

                    if (j >= nowEquipPowerIDs.Length)
                    {
                        notEquipPower.Add(battleData.preferPowerIDs[i]);
                    }
                }
            }

            // An absent preference kind does not count against equipping, and with neither kind,
            // equipping is satisfied.
            if (hasLorvelin && hasPower)
            {
                judgementResult.isPreferEquip = IsLorvelinHas && IsPowerHas;
            }
            else if (!hasLorvelin && hasPower)
            {
                judgementResult.isPreferEquip = IsPowerHas;
            }
            else if (hasLorvelin && !hasPower)
            {
                judgementResult.isPreferEquip = IsLorvelinHas;
            }
            else
            {
                judgementResult.isPreferEquip = true;
            }

            if (!judgementResult.isPreferEquip) //是否已装备过所需卡牌
            {
                for (int i = 0; i < notEquipLorvelin.Count; i++)
                {
                    // Builds the comma-separated names for the {0} placeholder, lorvelin names
                    // first and then powers.
                    judgementResult.equipReplaceText.Append(MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary[notEquipLorvelin[i]].name);
                    judgementResult.equipReplaceText.Append(separator);
                }

                for (int i = 0; i < notEquipPower.Count; i++)
                {
                    // Power names come from the level 1 entry of the power-up table, keyed by the
                    // power's skill ID and level.
                    Skill_ID_Level skill_ID_Level = new Skill_ID_Level(MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary[notEquipPower[i]], 1);
                    judgementResult.equipReplaceText.Append(MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary[skill_ID_Level].name);
                    judgementResult.equipReplaceText.Append(separator);
                }

                // Drops the separator after the last name, e.g. "A, B, " becomes "A, B".
                judgementResult.equipReplaceText.Remove(judgementResult.equipReplaceText.Length - separator.Length, separator.Length);

                // Owning any single missing card, lorvelin or power, is enough to set
                // isPreferEquipHas.
                foreach (var item in notEquipLorvelin)
                {
                    if (judgementResult.isPreferEquipHas)
                    {
                        break;
                    }

                    // Ownership is a key match in the owned lorvelin table, whatever level that
                    // card has.
                    foreach (var item2 in UserProfile.current.gameInfo.lorvelinInfos.Keys)
                    {
                        if (judgementResult.isPreferEquipHas)
                        {
                            break;
                        }

                        if (item == item2)
                        {
                            judgementResult.isPreferEquipHas = true;
                            break;
                        }
                    }
                }

                foreach (var item in notEquipPower)
                {
                    if (judgementResult.isPreferEquipHas)
                    {
                        break;
                    }

                    foreach (var item2 in UserProfile.current.gameInfo.powerInfos.Keys)
                    {
                        if (judgementResult.isPreferEquipHas)
                        {
                            break;
                        }

                        if (item == item2)
                        {
                            judgementResult.isPreferEquipHas = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                bool isLorvelinLevel = false;
                // One flag per equipped power slot, each checked against the level of the
                // preference that slot matched.
                bool[] isPowerLevel = new bool[nowEquipPowerIDs.Length];
                for (int i = 0; i < isPowerLevel.Length; i++)
                {
                    isPowerLevel[i] = false;
                }


                // This branch needs isPreferEquip, which with a lorvelin preference means a match
                // set EquipedLorvelinIndex, so the level lookup has a valid index.
                if (hasLorvelin && UserProfile.current.gameInfo.lorvelinInfos[nowEquipLorvelinId].level >= battleData.preferLorvelinLevels[EquipedLorvelinIndex])
                {
                    isLorvelinLevel = true;
                }

                if (hasPower)
                {
                    for (int i = 0; i < nowEquipPowerIDs.Length; i++)
                    {
                        // Only slots that matched a preference are held to a level; an equipped
                        // power outside the preferences passes.
                        if (EquipedPowerIndex[i] >= 0)
                        {
                            if (UserProfile.current.gameInfo.powerInfos[nowEquipPowerIDs[i]].level >= battleData.preferPowerLevels[EquipedPowerIndex[i]])
                            {
                                isPowerLevel[i] = true;
                            }
                        }
                        else
                        {
                            isPowerLevel[i] = true;
                        }
                    }
                }

                // All checked flags must hold, and as with equipping, an absent preference kind
                // counts as met.
                if (hasLorvelin && hasPower)
                {
                    judgementResult.isPreferLevel = isLorvelinLevel;
                    for (int i = 0; i < isPowerLevel.Length; i++)
                    {
                        judgementResult.isPreferLevel = judgementResult.isPreferLevel && isPowerLevel[i];
                    }
                }
                else if (!hasLorvelin && hasPower)
                {
                    judgementResult.isPreferLevel = true;
                    for (int i = 0; i < isPowerLevel.Length; i++)
                    {
                        judgementResult.isPreferLevel = judgementResult.isPreferLevel && isPowerLevel[i];
                    }
                }
                else if (hasLorvelin && !hasPower)
                {
                    judgementResult.isPreferLevel = isLorvelinLevel;
                }
                else
                {
                    judgementResult.isPreferLevel = true;
                }

                if (!judgementResult.isPreferLevel)
                {
                    // The upgrade counts as affordable when the character property's level is
                    // below 10 and the player holds at least the card count and gold that the
                    // skill property asks for. At level 10 or above the flag stays false.
                    if (hasLorvelin)
                    {
                        var lorvelinCardInventoryItem = GetLorvelinCardInventory(nowEquipLorvelinId);
                        var lorvelinProperty = MonoSingleton<LorvelinDataManager>.instance.GetCharacterProperty(nowEquipLorvelinId);
                        // The level-up cost comes from the skill property found by the character's
                        // power-up ID and level.
                        var dobbleskillProperty = MonoSingleton<LorvelinDataManager>.instance.GetSkillProperty(lorvelinProperty.powerUpID, lorvelinProperty.level);

                        int lorvelinCarddNum = lorvelinCardInventoryItem == null ? 0 : lorvelinCardInventoryItem.count;

                        if (lorvelinProperty.level < 10)
                        {
                            judgementResult.isPreferLevelHas = lorvelinCarddNum >= dobbleskillProperty.levelUpCard && !(UserProfile.current.gameInfo.gold < dobbleskillProperty.levelUpGold);
                        }
                    }

                    if (hasPower)
                    {
                        for (int i = 0; i < nowEquipPowerIDs.Length; i++)
                        {
                            // One affordable upgrade ends the search. A power can still set it
                            // when the lorvelin could not.
                            if (judgementResult.isPreferLevelHas)
                            {
                                break;
                            }

                            // The power-up entry for the power's current level gives the cost, and
                            // its characterID is the ID used to find the power's cards in the
                            // inventory.
                            Skill_ID_Level skill_ID_Level = new Skill_ID_Level(MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary[nowEquipPowerIDs[i]], UserProfile.current.gameInfo.powerInfos[nowEquipPowerIDs[i]].level);
                            LorvelinSkillProperty lorvelinSkillProperty;
                            MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(skill_ID_Level, out lorvelinSkillProperty);

                            var powerCardInventoryItem = GetPowerCardInventory(lorvelinSkillProperty.characterID);
                            int powerCardNum = powerCardInventoryItem == null ? 0 : powerCardInventoryItem.count;

                            if (lorvelinSkillProperty.level < 10)
                            {
                                judgementResult.isPreferLevelHas = powerCardNum >= lorvelinSkillProperty.levelUpCard && !(UserProfile.current.gameInfo.gold < lorvelinSkillProperty.levelUpGold);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks one localized string by priority: equipping first, then levels, and only when both are
    /// met a random entry from the battle's other hints. With no battle data it returns an empty
    /// string.
    /// </summary>
    public string GetDynamicHintText()
    {
        if (BattleManager.Instance.battleData == null)
        {
            return string.Empty;
        }

        if (!judgementResult.isPreferEquip)
        {
            if (judgementResult.isPreferEquipHas)
            {
                // Both equip hints use the same name list; only the key differs, depending on
                // whether the player already owns a missing card.
                return LocalizationManager.Get(LOC_EQUIP).Replace(REPLACE_STRING, judgementResult.equipReplaceText.ToString());
            }
            else
            {
                return LocalizationManager.Get(LOC_EQUIP_SHOP).Replace(REPLACE_STRING, judgementResult.equipReplaceText.ToString());
            }
        }
        else if (!judgementResult.isPreferLevel)
        {
            if (judgementResult.isPreferLevelHas)
            {
                return LocalizationManager.Get(LOC_UPGRAD);
            }
            else
            {
                return LocalizationManager.Get(LOC_UPGRAD_SHOP);
            }
        }
        else
        {
            // The integer overload of Random.Range excludes its upper bound, so the index falls
            // between 0 and Length − 1.
            int randomInd = Random.Range(0, BattleManager.Instance.battleData.otherHints.Length);
            return LocalizationManager.Get(BattleManager.Instance.battleData.otherHints[randomInd]);
        }
    }

    private void SetDefaultResult()
    {
        judgementResult.isPreferEquip = false;
        judgementResult.isPreferEquipHas = false;
        judgementResult.isPreferLevel = false;
        judgementResult.isPreferLevelHas = false;
        // A new builder on each judgement keeps names from the previous one out of the text; 50 is
        // only the starting capacity.
        judgementResult.equipReplaceText = new StringBuilder(string.Empty, 50);
    }

    /// <summary>
    /// Returns the first inventory item whose card template belongs to this lorvelin, or null. Items
    /// with no lorvelin card template are skipped.
    /// </summary>
    private InventoryItem GetLorvelinCardInventory(string lorvelinId)
    {
        InventoryItem result = null;
        foreach (var inventoryItem in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            LorvelinCardTemplateInfo lorvelinCard;
            GamePlayDataManager.instance.lorvelinCardInfos.TryGetValue(inventoryItem.id, out lorvelinCard);
            if (lorvelinCard != null)
            {
                if (lorvelinCard.lorvelinId == lorvelinId)
                {
                    result = inventoryItem;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Same search as GetLorvelinCardInventory, but over power card templates: returns the first
    /// inventory item whose power card template names this power, or null.
    /// </summary>
    private InventoryItem GetPowerCardInventory(string powerId)
    {
        InventoryItem result = null;
        foreach (var inventoryItem in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            PowerCardTemplateInfo powerCard;
            GamePlayDataManager.instance.powerCardInfos.TryGetValue(inventoryItem.id, out powerCard);
            if (powerCard != null)
            {
                if (powerCard.powerId == powerId)
                {
                    result = inventoryItem;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns true when every entry of shortList occurs in longList. The result starts from the
    /// first flag and is ANDed with the rest, e.g. flags [true, false] give false.
    /// </summary>
    private bool JudgePower(string[] shortList, string[] longList)
    {
        bool[] powerIn = new bool[shortList.Length];
        for (int i = 0; i < powerIn.Length; i++)
        {
            powerIn[i] = false;
        }

        for (int i = 0; i < shortList.Length; i++)
        {
            int j = 0;

            for (j = 0; j < longList.Length; j++)
            {
                if (shortList[i] == longList[j])
                {
                    powerIn[i] = true;
                    break;
                }
            }
        }

        bool result = powerIn[0];

        for (int i = 1; i < powerIn.Length; i++)
        {
            result = result && powerIn[i];
        }

        return result;
    }

    /// <summary>
    /// Holds Judge's outcome. isPreferEquip and isPreferLevel say whether the preferences are met,
    /// the "Has" flags say whether owned items can meet an unmet one, and equipReplaceText lists
    /// the missing card names.
    /// </summary>
    public struct JudgementResult
    {
        public bool isPreferEquip;
        public bool isPreferEquipHas;
        public bool isPreferLevel;
        public bool isPreferLevelHas;

        public StringBuilder equipReplaceText;
    }
}
