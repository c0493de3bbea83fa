/*
 * Loads battle settings from an XML text of key/value entries into a static string dictionary and
 * hands them out converted to any type through System.Convert.ChangeType. LoadXml has to run
 * first. It fetches the text and passes it to Load, which refills the dictionary and then turns
 * the SymbolRandomList entry into symbolIDList.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class BattleConfigs {
  const string filePath = "BattleConfigs";
  public static List<int> symbolIDList = new List<int>();

  public BattleConfigs() {

  }
  private static Dictionary<string, string> battleConfigs = new Dictionary<string, string>();

  public static bool LoadXml() {
    string text = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(filePath,true);
    // Resources is tried only when the resource manager returns null. A text that then fails to
    // parse is not retried from Resources.
    if (text == null) {
        TextAsset asset = Resources.Load<TextAsset>(filePath);
        if(asset != null)
        {
            return Load(asset.text);
        }
    }
    else
    {
      return Load(text);
    }

    return false;
  }

  public static bool Load(string content) {
        try {
          XmlDocument document = new XmlDocument();
          document.XmlResolver = null;
          document.LoadXml(content);
          battleConfigs.Clear();
          // Every child of the document's last top-level node is one entry and needs Key and Value
          // attributes. A missing attribute throws and makes Load return false. A repeated key
          // keeps its last value.
          foreach (XmlNode xmlNode in document.LastChild.ChildNodes) {
            string key = xmlNode.Attributes["Key"].Value;
            string value = xmlNode.Attributes["Value"].Value;

            battleConfigs[key] = value;
          }
          ParseSymbolIDs();
          return true;
        }
        catch {
          return false;
        }
  }

  public static void ParseSymbolIDs() {
    string content = GetValue<string>("SymbolRandomList");
    // For example, "3,,7" yields 3 and 7, because empty entries are dropped.
    List<string> list = new List<string>(content.Split(new string[]{ "," }, System.StringSplitOptions.RemoveEmptyEntries));

    foreach (var item in list) {
      symbolIDList.Add(System.Convert.ToInt32(item));
    }
  }

  public static bool TryGetValue<T>(string key, ref T result) {
        if (battleConfigs.ContainsKey(key)) {
            result = (T)System.Convert.ChangeType(battleConfigs[key], typeof(T));
            return true;
        }
        return false;
  }
  /// <summary>
  /// This throws when the key is absent. TryGetValue instead leaves result untouched and returns
  /// false, but a value ChangeType cannot convert still throws there.
  /// </summary>
  public static T GetValue<T>(string key) {
        return (T)System.Convert.ChangeType(battleConfigs[key], typeof(T));
  }
}
