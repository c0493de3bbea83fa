using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public static class GameDataHelper
{
	/// <summary>
	/// Turns surplus symbol cards of a reward into gold at their template value: every copy of an
	/// owned symbol, all but one of a new one. The gold is added under "SC"; symbols gets the new
	/// symbols kept.
	/// </summary>
	public static void ExchangeExtraSymbolCardsWithGold(Dictionary<string, int> rewards, Dictionary<string, SymbolInfo> ownedSymbols, out Dictionary<string, int> symbols, out int gold)
	{
		symbols = new Dictionary<string, int>();
		gold = 0;
		foreach (var pair in new List<KeyValuePair<string, int>>(rewards))
		{
			SymbolTemplateInfo info;
			if (ItemTypeUtilty.GetType(pair.Key) != ItemType.Symbol || !GamePlayDataManager.instance.symbolInfos.TryGetValue(pair.Key, out info))
				continue;
			bool owned = ownedSymbols.ContainsKey(pair.Key);
			gold += (owned ? pair.Value : pair.Value - 1) * info.value;
			if (owned)
				rewards.Remove(pair.Key);
			else
				rewards[pair.Key] = symbols[pair.Key] = 1;
		}
		if (gold > 0)
			rewards["SC"] = (rewards.ContainsKey("SC") ? rewards["SC"] : 0) + gold;
	}

	/// <summary>
	/// Sets each public field or property of target named like an attribute of node from its
	/// text (invariant culture; arrays and lists comma-separated). Other attributes are skipped;
	/// text that does not convert throws.
	/// </summary>
	public static void Fill(object target, XmlNode node)
	{
		foreach (XmlAttribute attribute in node.Attributes)
		{
			var field = target.GetType().GetField(attribute.Name);
			var property = field == null ? target.GetType().GetProperty(attribute.Name) : null;
			Type type = field != null ? field.FieldType : property != null ? property.PropertyType : null;
			if (type == null)
				continue;
			object value = Convert(attribute.Value, type);
			if (field != null)
				field.SetValue(target, value);
			else
				property.SetValue(target, value, null);
		}
	}

	static object Convert(string text, Type type)
	{
		Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
		if (element == null)
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		// An empty list of numbers is empty; an empty list of strings holds one empty string.
		string[] parts = text.Length == 0 && element != typeof(string) ? new string[0] : text.Split(',');
		Array array = Array.CreateInstance(element, parts.Length);
		for (int i = 0; i < parts.Length; i++)
			array.SetValue(Convert(parts[i].Trim(), element), i);
		return type.IsArray ? array : Activator.CreateInstance(type, array);
	}
}
