using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The gameplay templates, by item id: reward boxes, character cards, power cards and symbols.
/// Read from "GamePlayData", one row per template, its attributes named as the template's fields.
/// </summary>
public class GamePlayDataManager
{
	const string filePath = "GamePlayData";

	private static readonly GamePlayDataManager _instance = new GamePlayDataManager();
	public static GamePlayDataManager instance { get { return _instance; } }

	public Dictionary<string, RewardBoxTemplateInfo> rewardBoxInfos = new Dictionary<string, RewardBoxTemplateInfo>();
	public Dictionary<string, LorvelinCardTemplateInfo> lorvelinCardInfos = new Dictionary<string, LorvelinCardTemplateInfo>();
	public Dictionary<string, PowerCardTemplateInfo> powerCardInfos = new Dictionary<string, PowerCardTemplateInfo>();
	public Dictionary<string, SymbolTemplateInfo> symbolInfos = new Dictionary<string, SymbolTemplateInfo>();

	public bool LoadData()
	{
		string text = MonoSingleton<ResourceManager>.instance.GetText(filePath);
		bool loaded = text != null && Load(text);
		if (!loaded)
			Debug.LogError("GamePlayDataManager: " + filePath + " failed to load");
		return loaded;
	}

	/// <summary>
	/// All four tables are replaced only when the whole text parses; otherwise the old ones stay.
	/// </summary>
	public bool Load(string content)
	{
		var boxes = new Dictionary<string, RewardBoxTemplateInfo>();
		var lorvelinCards = new Dictionary<string, LorvelinCardTemplateInfo>();
		var powerCards = new Dictionary<string, PowerCardTemplateInfo>();
		var symbols = new Dictionary<string, SymbolTemplateInfo>();
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(content);
			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				switch (node.Name)
				{
					case "RewardBox": Add(boxes, new RewardBoxTemplateInfo(), node); break;
					case "LorvelinCard": Add(lorvelinCards, new LorvelinCardTemplateInfo(), node); break;
					case "PowerCard": Add(powerCards, new PowerCardTemplateInfo(), node); break;
					case "Symbol": Add(symbols, new SymbolTemplateInfo(), node); break;
				}
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("GamePlayDataManager: bad row. " + e.Message);
			return false;
		}
		rewardBoxInfos = boxes;
		lorvelinCardInfos = lorvelinCards;
		powerCardInfos = powerCards;
		symbolInfos = symbols;
		return true;
	}

	// Every row needs an id, unique within its kind.
	static void Add<T>(Dictionary<string, T> table, T template, XmlNode node)
	{
		GameDataHelper.Fill(template, node);
		table.Add(node.Attributes["id"].Value, template);
	}
}

/// <summary>
/// A symbol card's template: the gold one surplus card is worth.
/// </summary>
public class SymbolTemplateInfo
{
	public string id;
	public int value;
}
