/*
 * Loads the login-reward table from XML into a static map keyed by login day, and serves per-day
 * reward lists from that map. LoadXml fetches the text, first through ResourceManager and then
 * from a Resources TextAsset, and hands it to Load, which rebuilds the map. GetLoginReward only
 * reads the map, so it must run after a successful load.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using UnityEngine;

public class LoginRewardDataManager {
    private const string filePath = "LoginReward";
    /// <summary>
    /// Maps a day number to the rewards for that day, kept in document order; one day can hold
    /// several entries.
    /// </summary>
    static Dictionary<int, List<LoginReward>> sLoginRewards = new Dictionary<int, List<LoginReward>>();

    public class LoginReward {
        public LoginReward(int dayIndex, string itemId, int itemAmount) {
            DayIndex = dayIndex;
            ItemId = itemId;
            ItemAmount = itemAmount;
        }

        public int DayIndex { get; private set; }
        public string ItemId { get; private set; }
        public int ItemAmount { get; private set; }
    }

    /// <summary>
    /// Throws KeyNotFoundException for a day with no entries, such as any day before loading or
    /// past the last configured day.
    /// </summary>
    public static List<LoginReward> GetLoginReward(int dayIndex) {
        return sLoginRewards[dayIndex];
    }

    public static bool LoadXml() {
        string text = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(filePath);
        // A null text means ResourceManager had no such asset, so the bundled Resources copy is
        // tried instead; the result is false when neither exists.
        if (text == null) {
            var textAsset = Resources.Load<TextAsset>(filePath);
            if (textAsset != null) {
                return Load(textAsset.text);
            }
        } else {
            return Load(text);
        }

        return false;
    }

    public static bool Load(string content) {
        try {
            XmlDocument doc = new XmlDocument();
            // Turns off resolution of external resources such as DTDs while parsing.
            doc.XmlResolver = null;
            doc.LoadXml(content);

            sLoginRewards.Clear();
            // Each child of the document's last node (the root element when nothing follows it) is
            // one reward record whose child elements are read by name; unknown elements are
            // ignored.
            foreach (XmlNode loginRewardNode in doc.LastChild.ChildNodes) {
                int dayIndex = 0;
                string itemId = "INVALID_ITEM_ID";
                int itemAmount = 0;
                foreach (XmlNode entryNode in loginRewardNode.ChildNodes) {
                    switch (entryNode.Name) {
                        case "LoginDayNum":
                            dayIndex = Convert.ToInt32(entryNode.InnerText);
                            break;
                        case "ItemID":
                            itemId = entryNode.InnerText;
                            break;
                        case "ItemNum":
                            itemAmount = Convert.ToInt32(entryNode.InnerText);
                            break;
                    }
                }

                // Records without a positive LoginDayNum are dropped. The item id defaults to
                // INVALID_ITEM_ID and the amount to 0 when their elements are missing.
                if (dayIndex > 0) {
                    if (!sLoginRewards.ContainsKey(dayIndex))
                        sLoginRewards[dayIndex] = new List<LoginReward>();

                    sLoginRewards[dayIndex].Add(new LoginReward(dayIndex, itemId, itemAmount));
                }
            }   

            return true;
        } catch {
        }

        // Reached only after an exception, for example a LoginDayNum that is not an integer.
        return false;
    }


}
