/*
 * A scaling trick: when cast it shows the background cover and, after a short delay, sets the
 * "scaleDown" animator flag on each card symbol that is alive and not yet flagged. Symbols in the
 * two card lists are split by the side of x = 0, so that one half scales before the other. While
 * the trick is active it also handles bottom cards generated later, through an event subscription.
 * DestroyTrick clears the flags, hides the cover, unsubscribes and stops any pending delays.
 * CalculateTrickScaleOrder and TrickScaleSymbolOrder rank symbols by height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrickScale : Trick
{
	private const float probabilityFactor = 0.5f;

	private GameObject backgroundCover;

	private float symbolScaledProbability;

	/// <summary>
	/// This is the delay for the group that scales first; the other group waits delayInterval
	/// longer.
	/// </summary>
	private float delayScale;

	private readonly float delayInterval = 0.5f;

	#region Delegate Attribute
	public float SymbolScaledProbability
	{
		get { return symbolScaledProbability; }
		set
		{
			// Values outside 0 to 1 fall back to 0.5 and log an error.
			if (value >= 0f && value <= 1f)
			{
				symbolScaledProbability = value;
			}
			else
			{
				symbolScaledProbability = 0.5f;
				Debug.LogError("TrickColorFilter.cs:DestroyTrick()-->Wrong SymbolFiltedNum: " + value);
			}
		}
	}
	#endregion

	#region Virtual Function
	public override void InitTrick(TrickManager manager)
	{
		base.InitTrick(manager);

		backgroundCover = manager.backgroundCover;

		// Going through the property means an out-of-range manager value gets the fallback.
		SymbolScaledProbability = manager.SymbolScaledProbability;
	}

	public override void DestroyTrick()
	{
		base.DestroyTrick();

		backgroundCover.SetActive(false);

		// Clears scaleDown on every live symbol in both lists so they return to full size.
		foreach (GameObject symbol in BattleManager.Instance.cardController.symbolListA)
		{
			if (symbol)
			{
				symbol.GetComponent<Animator>().SetBool("scaleDown", false);
			}
		}
		foreach (GameObject symbol in BattleManager.Instance.cardController.symbolListB)
		{
			if (symbol)
			{
				symbol.GetComponent<Animator>().SetBool("scaleDown", false);
			}
		}
		// Unsubscribes so that bottom cards generated after the trick are not scaled.
		BattleManager.Instance.cardController.onGenerateBottomCardsComplete -= OnDelayInitCardsCompleteScaleTrick;

		// Stops pending DelayStartAnimation coroutines, so no flag is set after the trick has
		// ended.
		StopAllCoroutines();


	}

	public override void InterruptTrick()
	{
		base.InterruptTrick();

		DestroyTrick();
	}

	protected override void CastTrick()
	{
		AudioManager.Instance.PlaySFX("SFX_CHANGESCALE");
		base.CastTrick();
		backgroundCover.SetActive(true);

		// In list A, symbols left of x = 0 scale first and right ones 0.5 s later; list B below
		// uses the reverse order.
		int symbolStateCount = BattleManager.Instance.cardController.symbolListA.Count;

			for (int i = 0; i < symbolStateCount; i++)
			{
				// This is false for destroyed symbols and for ones already flagged, so neither
				// gets a coroutine.
				bool delayScaleDownFlag = BattleManager.Instance.cardController.symbolListA[i] && !BattleManager.Instance.cardController.symbolListA[i].GetComponent<Animator>().GetBool("scaleDown");

				if (BattleManager.Instance.cardController.symbolListA[i] && delayScaleDownFlag)
				{
					if (BattleManager.Instance.cardController.symbolListA[i].transform.position.x < 0f)
					{
						StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListA[i], delayScale));
					}
					else
					{
						StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListA[i], delayScale + delayInterval));
					}
				}
			}
			symbolStateCount = BattleManager.Instance.cardController.symbolListB.Count;
			for (int i = 0; i < symbolStateCount; i++)
			{
				bool delayScaleDownFlag = BattleManager.Instance.cardController.symbolListB[i] && !BattleManager.Instance.cardController.symbolListB[i].GetComponent<Animator>().GetBool("scaleDown");

				if (BattleManager.Instance.cardController.symbolListB[i] && delayScaleDownFlag)
				{
					if (BattleManager.Instance.cardController.symbolListB[i].transform.position.x >= 0f)
					{
						StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListB[i], delayScale));
					}
					else
					{
						StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListB[i], delayScale + delayInterval));
					}
				}
			}

		// Bottom cards generated while the trick is active get the same list B pass through
		// OnDelayInitCardsCompleteScaleTrick.
		BattleManager.Instance.cardController.onGenerateBottomCardsComplete += OnDelayInitCardsCompleteScaleTrick;
	}
	#endregion

	/// <summary>
	/// Applies the list B rule to a single Symbol: a symbol right of x = 0 scales first.
	/// </summary>
	private void OnSymbolSpawnScaleTrick(Symbol symbol)
	{
		bool delayScaleDownFlag = symbol && !symbol.GetComponent<Animator>().GetBool("scaleDown");

		if (symbol && delayScaleDownFlag)
		{
			if (symbol.transform.position.x >= 0f)
			{
				StartCoroutine(DelayStartAnimation(symbol, delayScale));
			}
			else
			{
				StartCoroutine(DelayStartAnimation(symbol, delayScale + delayInterval));
			}
		}
	}

	/// <summary>
	/// Reruns the list B pass after new bottom cards; symbols that are already flagged are skipped.
	/// </summary>
	private void OnDelayInitCardsCompleteScaleTrick()
	{
		int symbolStateCount = BattleManager.Instance.cardController.symbolListB.Count;
		for (int i = 0; i < symbolStateCount; i++)
		{
			bool delayScaleDownFlag = BattleManager.Instance.cardController.symbolListB[i] && !BattleManager.Instance.cardController.symbolListB[i].GetComponent<Animator>().GetBool("scaleDown");

			if (BattleManager.Instance.cardController.symbolListB[i] && delayScaleDownFlag)
			{
				if (BattleManager.Instance.cardController.symbolListB[i].transform.position.x >= 0f)
				{
					StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListB[i], delayScale));
				}
				else
				{
					StartCoroutine(DelayStartAnimation(BattleManager.Instance.cardController.symbolListB[i], delayScale + delayInterval));
				}
			}
		}
	}

	private System.Collections.IEnumerator DelayStartAnimation(GameObject symbol, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		// The symbol is checked again after the wait because it may have been destroyed in the
		// meantime.
		if (symbol)
		{
			symbol.GetComponent<Animator>().SetBool("scaleDown", true);
		}
	}

	private System.Collections.IEnumerator DelayStartAnimation(Symbol symbol, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		if (symbol)
		{
			symbol.GetComponent<Animator>().SetBool("scaleDown", true);
		}
	}
	/// <summary>
	/// The reverse of DelayStartAnimation: it clears scaleDown after the delay.
	/// </summary>
	private System.Collections.IEnumerator DelayStopAnimation(GameObject symbol, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		if (symbol)
		{
			symbol.GetComponent<Animator>().SetBool("scaleDown", false);
		}
	}
	private System.Collections.IEnumerator DelayStopAnimation(Symbol symbol, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		if (symbol)
		{
			symbol.GetComponent<Animator>().SetBool("scaleDown", false);
		}
	}

	List<TrickScaleSymbolOrder> CalculateTrickScaleOrder(List<Vector2> symbolPosList, List<GameObject> symbolList, bool isPositive)
	{
		List<TrickScaleSymbolOrder> sortList = null;
		// Returns null when the two lists differ in length; otherwise it pairs each position with
		// the symbol at the same index.
		if(symbolPosList.Count != symbolList.Count)
		{
			//in this case, this function should not be called
			return sortList;
		}

		sortList = new List<TrickScaleSymbolOrder>();
		for (int i = 0; i < symbolPosList.Count; i++)
		{
			//put data into the symbolSortList and wait for culled the same data
			TrickScaleSymbolOrder data = new TrickScaleSymbolOrder();
			data.position = symbolPosList[i];
			data.symbol = symbolList[i];
			sortList.Add(data);
		}
		//sort the symbolPos list by acsroder
		TrickScaleSymbolOrder temp = new TrickScaleSymbolOrder();
		// Sorts by ascending y: a later entry with a smaller y swaps into slot i. This takes O(n²)
		// steps and may change the order of entries with equal y.
		for (int i = 0; i < sortList.Count; i++)
		{
			for (int j = i + 1; j < sortList.Count; j++)
			{
				if (sortList[j].position.y < sortList[i].position.y)
				{
					temp = sortList[i];
					sortList[i] = sortList[j];
					sortList[j] = temp;
				}
			}
		}
		//go through ths sortList and check the order between order is the same order
		int orderCount = 0;
		// Equal y values share a rank. For example, ys [1, 1, 3] give orders 0, 0, 1, because the
		// counter steps back once for the repeated 1.
		sortList[0].order = orderCount++;
		for (int i = 1; i < sortList.Count; i++)
		{
			if (sortList[i].position.y == sortList[i - 1].position.y)
			{
				orderCount--;
			}
			sortList[i].order = orderCount++;
		}


		return sortList;
	}
}

/// <summary>
/// Holds one symbol, its position and its height rank from CalculateTrickScaleOrder.
/// </summary>
public class TrickScaleSymbolOrder
{
	public int order;
	public Vector2 position;
	public GameObject symbol;
}
