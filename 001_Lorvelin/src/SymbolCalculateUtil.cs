using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Counts over the symbols of the two cards for the powers and the tutorial: which IDs show on both
/// cards (matched) and card A's symbols ordered by how often their ID shows.
/// </summary>
public static class SymbolCalculateUtil
{
	// Matched ID -> number of symbols with that ID on both cards.
	public static Dictionary<int, int> AllMatchedSymbolDic = new Dictionary<int, int>();
	// Matched IDs, fewest symbols first.
	public static List<int> AscSort2MatchedSymbolID = new List<int>();
	// Card A's symbols, those whose ID shows least often on the cards first.
	public static List<Symbol> Asc_SymbolListInCardA = new List<Symbol>();

	static Dictionary<int, int> CountIDs(List<GameObject> listA, List<GameObject> listB)
	{
		var counts = new Dictionary<int, int>();
		foreach (GameObject go in listA.Concat(listB))
		{
			int id = go.GetComponent<Symbol>().symbolID;
			counts[id] = counts.TryGetValue(id, out int n) ? n + 1 : 1;
		}
		return counts;
	}

	public static void FindAndSortAllSymbolList(List<GameObject> listA, List<GameObject> listB)
	{
		var counts = CountIDs(listA, listB);
		Asc_SymbolListInCardA = listA.Select(go => go.GetComponent<Symbol>()).OrderBy(s => counts[s.symbolID]).ToList();
	}

	public static void FindAndSortAllMatchedSymbol(List<GameObject> listA, List<GameObject> listB)
	{
		var counts = CountIDs(listA, listB);
		var idsB = new HashSet<int>(listB.Select(go => go.GetComponent<Symbol>().symbolID));
		AllMatchedSymbolDic = listA.Select(go => go.GetComponent<Symbol>().symbolID).Where(idsB.Contains).Distinct().ToDictionary(id => id, id => counts[id]);
		AscSort2MatchedSymbolID = AllMatchedSymbolDic.OrderBy(p => p.Value).Select(p => p.Key).ToList();
	}

	public static List<GameObject> GetSymbolGOList(bool cardA, bool cardB)
	{
		CardController controller = BattleManager.Instance.cardController;
		var list = new List<GameObject>();
		if (cardA) list.AddRange(controller.symbolListA);
		if (cardB) list.AddRange(controller.symbolListB);
		return list;
	}
}
