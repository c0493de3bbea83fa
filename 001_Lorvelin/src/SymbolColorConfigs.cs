/*
 * Loads an XML table that maps a theme and symbol ID to a symbol colour into a static two-level
 * dictionary. LoadXml takes the text from ResourceManager, or from a Resources TextAsset when that
 * returns null, and hands it to Load, which parses each row and reports success as a bool.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

//@desc:符号颜色在不同主题下的匹配表
public class SymbolColorConfigs
{
    /// <summary>
    /// The same name is used for the ResourceManager lookup and the Resources fallback.
    /// </summary>
    private const string filePath = "SymbolColorConfigs";
    //key:theme,Symbol Color Type; value: the color of the symbol
    static public Dictionary<string, Dictionary<int, ESymbolColor>> symbolColorMatchDic = new Dictionary<string, Dictionary<int, ESymbolColor>>();

    public static bool LoadXml()
    {
        // The Resources fallback is tried only when this returns null. If neither source has the
        // file, the result is false and the dictionary is untouched.
        string text = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(filePath);
        if (text == null)
        {
            TextAsset asset = Resources.Load<TextAsset>(filePath);
            if (asset != null)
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

    //load XML file
    public static bool Load(string content)
    {
        try
        {
            XmlDocument toLoad = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched.
            toLoad.XmlResolver = null;
            toLoad.LoadXml(content);
            // Cleared only after the text parses. If a later row throws, the method returns false
            // with the rows read so far left in place.
            symbolColorMatchDic.Clear();
            // Rows are the children of the document's last top-level node. Each row needs Theme,
            // ID and Color attributes, and a missing one or a non-numeric ID throws.
            foreach (XmlNode node in toLoad.LastChild.ChildNodes)
            {
                string theme = node.Attributes["Theme"].Value;
                int symbolId = System.Convert.ToInt32(node.Attributes["ID"].Value);
                string colorStr = node.Attributes["Color"].Value;
                ESymbolColor colorValue;
                // Matching is exact and case-sensitive; any other text becomes UNKNOWN.
                switch (colorStr)
                {

                    case ("BLUE"):
                        colorValue = ESymbolColor.BLUE;
                        break;
                    case ("GREEN"):
                        colorValue = ESymbolColor.GREEN;
                        break;
                    case ("GREY"):
                        colorValue = ESymbolColor.GREY;
                        break;
                    case ("ORANGE"):
                        colorValue = ESymbolColor.ORANGE;
                        break;
                    case ("PURPLE"):
                        colorValue = ESymbolColor.PURPLE;
                        break;

                    case ("RED"):
                        colorValue = ESymbolColor.RED;
                        break;
                    case ("YELLOW"):
                        colorValue = ESymbolColor.YELLOW;
                        break;
                    case ("FURY_GRADIENT"):
                        colorValue = ESymbolColor.FURY_GRADIENT;
                        break;
                    default:
                        colorValue = ESymbolColor.UNKNOWN;
                        break;
                }

                if (symbolColorMatchDic.ContainsKey(theme))
                {
                    // A repeated ID within one theme makes Add throw, so Load returns false.
                    symbolColorMatchDic[theme].Add(symbolId, colorValue);
                    
                }
                else
                {
                    Dictionary<int, ESymbolColor> symbolId2ColorMatch = new Dictionary<int, ESymbolColor>();
                    symbolId2ColorMatch.Add(symbolId, colorValue);
                    symbolColorMatchDic[theme] = symbolId2ColorMatch;
                }
            }
            return true;

        }
        catch
        {
            return false;
        }

    }
}
