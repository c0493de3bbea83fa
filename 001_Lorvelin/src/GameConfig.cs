/*
 * Static key/value store of game settings read from a "GameConfig" XML text. LoadXml first asks
 * ResourceManager for the text and falls back to a Resources TextAsset of the same name. Values
 * are kept as strings and converted to the requested type on each read. GetValue only works after
 * a successful load; EnergyManager's Awake triggers one.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class GameConfig
{
    const string filePath = "GameConfig";

    static Dictionary<string, string> gameConfigs = new Dictionary<string, string>();
    public static bool LoadXml()
    {
        var content = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(filePath, true);
        if (content == null)
        {
            var textAsset = Resources.Load<TextAsset>(filePath);
            if (textAsset != null)
                return Load(textAsset.text);

        }
        else
        {
            return Load(content);
        }

        return false;
    }
    public static bool Load(string content)
    {
        try
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(content);
            // Clearing happens only after parsing succeeds, so malformed XML keeps the previous
            // values. A node without Key or Value throws after the clear, which leaves a partial
            // set and returns false.
            gameConfigs.Clear();

            // Settings are the children of the document's last top-level node, and each must carry
            // Key and Value attributes.
            foreach (XmlNode configNode in doc.LastChild.ChildNodes)
            {
                var key = configNode.Attributes["Key"].Value;
                var value = configNode.Attributes["Value"].Value;
                // With duplicate keys, the last one wins.
                gameConfigs[key] = value;
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Leaves result unchanged when the key is absent. A value that cannot convert to T still
    /// throws.
    /// </summary>
    public static bool TryGetValue<T>(string key, ref T result)
    {
        if (gameConfigs.ContainsKey(key))
        {
            result = (T)System.Convert.ChangeType(gameConfigs[key], typeof(T));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an absent key, and a conversion exception for a value that
    /// cannot convert.
    /// </summary>
    public static T GetValue<T>(string key)
    {
        return (T)System.Convert.ChangeType(gameConfigs[key], typeof(T));
    }
}
