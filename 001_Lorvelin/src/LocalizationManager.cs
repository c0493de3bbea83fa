using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text table of one language, read from Localization/&lt;language&gt; (lines KEY=text), the
/// downloaded copy first. Get answers the key itself for a key not in the table.
/// </summary>
public class LocalizationManager
{
    private static Dictionary<string, string> table;

    public string AppLanguage = "English";

    public void Load()
    {
        string path = "Localization/" + AppLanguage;
        string text = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path);
        if (text == null)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            text = asset != null ? asset.text : string.Empty;
        }
        Dictionary<string, string> lines = new Dictionary<string, string>();
        foreach (string line in text.Split('\n'))
        {
            int i = line.IndexOf('=');
            if (i > 0)
                lines[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
        }
        table = lines;
    }

    public static string Get(string key)
    {
        if (table == null)
            new LocalizationManager().Load();
        string value;
        return key != null && table.TryGetValue(key, out value) ? value : key;
    }
}

/// <summary>
/// Holds the scene's LocalizationManager; it sits on the object tagged "Localization".
/// </summary>
public class LocalizationUniverse : MonoBehaviour
{
    public LocalizationManager localizationManager = new LocalizationManager();

    void Awake()
    {
        localizationManager.Load();
    }

    public void ReloadLocalization()
    {
        localizationManager.Load();
    }
}

/// <summary>
/// A Text whose assigned text is looked up in the localisation table.
/// </summary>
public class LocalText : Text
{
    public override string text
    {
        get { return base.text; }
        set { base.text = LocalizationManager.Get(value); }
    }
}
