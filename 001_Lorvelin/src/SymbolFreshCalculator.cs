using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Duplicate avator.
/// </summary>
public class SymbolDuplicateAvator
{
	public int symbolType;
	public int duplicateNum = 1;
}

/// <summary>
/// Sorts the symbol list by duplicate.
/// </summary>
public class SymbolFreshCalculator: MonoSingleton<SymbolFreshCalculator>
{
	List<SymbolDuplicateAvator> duplicateList = new List<SymbolDuplicateAvator> ();

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Gets the match number by percent.
	/// </summary>
	/// <returns>The match number by percent.</returns>
	/// <param name="match2Percent">Match2 percent.</param>
	public static int GetMatchNumByPercent (float match2Percent)
	{
		// Always returns 1 or 2; a percent of 1 or more always gives 2, and a negative percent
		// always gives 1.
		int matchedNum = 1;
		float randomPercent = Random.Range (0, 1f);
		if (match2Percent >= randomPercent) {
			matchedNum = 2;
		}
		return matchedNum;
	}

	/// <summary>
	/// Determines whether is move pre symbol the specified movePrePercent.
	/// </summary>
	/// <returns><c>true</c> if this is move pre symbol; otherwise, <c>false</c>.</returns>
	/// <param name="movePrePercent">Move pre percent.</param>
	public static bool IsMovePreSymbol (float movePrePercent)
	{
		bool isMovePre = false;
		// Random.Range with floats includes both ends, so a percent of 0 can still pass when the
		// roll is exactly 0.
		float randomPercent = Random.Range (0, 1f);
		if (movePrePercent >= randomPercent) {
			isMovePre = true;
		}
		return isMovePre;
	}

	/// <summary>
	/// Determines by chance whether the target symbol should be duplicated.</summary>
	/// <returns><c>true</c> if the target symbol is duplicated; otherwise, <c>false</c>.</returns>
	/// <param name="duplicatedPercent">Duplicated percent.</param>
	public static bool IsDuplicatedTargetSymbol (float duplicatedPercent)
	{
		bool isDuplicated = false;
		// The same roll rule as above: the chance is a fraction in 0..1, and the check passes when
		// it is at least the roll.
		float randomPercent = Random.Range (0, 1f);
		if (duplicatedPercent >= randomPercent) {
			isDuplicated = true;
		}
		return isDuplicated;
	}

	/// <summary>
	/// Determines whether this instance is available for eliminate the specified symbolID isCardA symbolListA symbolListB.
	/// </summary>
	/// <returns><c>true</c> if this instance is available for eliminate the specified symbolID isCardA symbolListA symbolListB; otherwise, <c>false</c>.</returns>
	/// <param name="symbolID">Symbol I.</param>
	/// <param name="isCardA">If set to <c>true</c> is card a.</param>
	/// <param name="symbolListA">Symbol list a.</param>
	/// <param name="symbolListB">Symbol list b.</param>
	public static bool IsAvailableForEliminate (int symbolID, bool isCardA, List<GameObject> symbolListA, List<GameObject> symbolListB)
	{
		bool isAvailable = false;
		// Checks against the opposite card's list: a symbol on card A must appear on card B, and a
		// symbol on card B must appear on card A.
		List<GameObject> targetList = isCardA ? symbolListB : symbolListA;
		for (int i = 0; i < targetList.Count; i++) {
			GameObject item = targetList [i];
			Symbol itemSym = item.GetComponent<Symbol> ();
			if (itemSym.symbolID == symbolID) {
				isAvailable = true;
				break;
			}
		}
		return isAvailable;
	}

	/// <summary>
	/// Determines whether the symbol matches any symbol in the check list, by ID or optionally by color.
	/// </summary>
	/// <returns><c>true</c> if a matching symbol is found; otherwise, <c>false</c>.</returns>
	/// <param name="symbol">Symbol.</param>
	/// <param name="checkSymbolList">Check symbol list.</param>
	/// <param name="isColorMatched">If set to <c>true</c> symbols with the same color also match.</param>
	public static bool IsAvailableForMatch (Symbol symbol, List<GameObject> checkSymbolList, bool isColorMatched = false)
	{
		bool isAvailable = false;
		for (int i = 0; i < checkSymbolList.Count; i++) {
			GameObject item = checkSymbolList [i];
			Symbol itemSym = item.GetComponent<Symbol> ();
			if (itemSym.symbolID == symbol.symbolID) {
				isAvailable = true;
				break;
			}
			// A colour match counts only when the IDs differ and the caller has asked for colour
			// matching; an ID match always counts.
			if (isColorMatched) {
				if (itemSym.SymbolIconColor == symbol.SymbolIconColor) { // 对比颜色是否一致
					isAvailable = true;
					break;
				}
			}
		}
		return isAvailable;
	}

	/// <summary>
	/// Sorts the symbol list by the duplicates.
	/// </summary>
	/// <returns>The symbol list.</returns>
	/// <param name="symbolList">Symbol list.</param>
	public List<SymbolDuplicateAvator> SortSymbolByDuplicatePercent (List<GameObject> symbolList)
	{
		// The returned list is this instance's shared field, so the next call clears and refills
		// what an earlier caller received.
		duplicateList.Clear ();
		foreach (GameObject item in symbolList) {
			Symbol sym = item.GetComponent<Symbol> ();
			SymbolDuplicateAvator avator = getAlreadyInDuplicatedList (sym.symbolID);
			if (avator != null) {
				avator.duplicateNum++;
			} else {
				SymbolDuplicateAvator duplicateAvator = new SymbolDuplicateAvator ();
				duplicateAvator.symbolType = sym.symbolID;
				// A new entry starts with duplicateNum 1, so a list holding IDs 3,3,5 gives [3:2,
				// 5:1].
				duplicateList.Add (duplicateAvator);
			}
		}
		// 排序
		duplicateList.Sort ((SymbolDuplicateAvator a, SymbolDuplicateAvator b) => {
			return b.duplicateNum.CompareTo (a.duplicateNum);
		}
		);
		return duplicateList;
	}

	SymbolDuplicateAvator getAlreadyInDuplicatedList (int type)
	{
		SymbolDuplicateAvator avator = null;
		foreach (SymbolDuplicateAvator item in duplicateList) {
			if (item.symbolType == type) {
				avator = item;
				break;
			}
		}
		return avator;
	}
}
