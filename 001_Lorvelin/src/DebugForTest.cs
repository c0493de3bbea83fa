/*
 * Draws two test buttons, only while the Debugger toggle is on, that unlock content in the current
 * user profile.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugForTest : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Runs on each GUI event; returning early hides the buttons whenever the debug toggle is off.
    /// </summary>
    void OnGUI()
    {
        if (!Debugger.ShowDebug)
        {
            return;
        }

        // Activates each character and power not yet activated and absent from the profile, adding
        // each to the profile at level 1, then activates every power-up entry of level 1.
        if (GUI.Button(new Rect(0, 100, 100, 50), "ActLorvelin"))
        {
            foreach (var kvp in MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary)
            {
                if (!kvp.Value.isActivated && !UserProfile.current.gameInfo.lorvelinInfos.ContainsKey(kvp.Key))
                {
                    kvp.Value.isActivated = true;
                    UserProfile.current.gameInfo.lorvelinInfos[kvp.Key] = new LorvelinInfo(kvp.Key, 1);
                }
            }

            foreach (var kvp in MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionaryForCollection)
            {
                if (!kvp.Value.isActivated && !UserProfile.current.gameInfo.powerInfos.ContainsKey(kvp.Key))
                {
                    kvp.Value.isActivated = true;
                    UserProfile.current.gameInfo.powerInfos[kvp.Key] = new PowerInfo(kvp.Key, 1);
                }
            }

            foreach (LorvelinSkillProperty dbsp in MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.Values)
            {
                if (dbsp.level == 1)
                {
                    dbsp.isActivated = true;
                }
            }
        }

        // Replaces all campaign progress with an unlocked three-star entry per battle, keyed by
        // mission ID, plus one empty reward record per chapter list.
        if (GUI.Button(new Rect(0, 150, 100, 50), "ClearMission"))
        {
            UserProfile.current.gameInfo.pveChapterRewardRecords.Clear();
            UserProfile.current.gameInfo.pveProgressInfos.Clear();

            foreach (List<BattleData> list in PVEDataManager.instance.chapterList)
            {
                PVEProgressInfo pveProgressInfo = null;
                foreach (BattleData bd in list)
                {
                    pveProgressInfo = new PVEProgressInfo();
                    pveProgressInfo.missionId = bd.missionId;
                    pveProgressInfo.chapter = bd.chapter;
                    pveProgressInfo.level = bd.level;
                    pveProgressInfo.star = 3;
                    pveProgressInfo.locked = false;
                    pveProgressInfo.starRecord = 3;

                    UserProfile.current.gameInfo.pveProgressInfos.Add(bd.missionId, pveProgressInfo);
                }

                PVEChapterRewardRecordInfo recordInfo = new PVEChapterRewardRecordInfo();

                // The reward record is keyed by the chapter of the list's last battle.
                UserProfile.current.gameInfo.pveChapterRewardRecords.Add(pveProgressInfo.chapter, recordInfo);
            }
        }
    }
}
