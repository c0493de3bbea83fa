/*
 * One equip entry: a character ID and a skill-ID-to-slot map that the constructor creates empty.
 */
using System.Collections.Generic;
using UnityEngine;

// 桌宝激活状态信息[从本地DobbleData传出],传入DobbleDataManager中，再加工成DobbleCharacter数据
public class LorvelinInBattleSet
{
    public string lorvelinID; //桌宝ID
    public Dictionary<int, int> skillIdSlotDic;  //<技能ID,装备位置>

    public LorvelinInBattleSet()
    {
        skillIdSlotDic = new Dictionary<int, int>();
    }
}
