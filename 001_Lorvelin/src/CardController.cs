/*
 * Runs one round of the two-card mode. InitCards deals the top card A and then the bottom card B
 * against it. A successful tap in TryToEliminateSymbol sets CardStateController to
 * CLEAR_MATCHED_SYMBOLS_BEGIN, and EliminateSymbols, OnEliminateComplete and AddSymbolForTopCard
 * are the steps of that turn. Update waits for MOVE_AND_CLEAR_BOTTOM_END, then FillBottomCard
 * re-deals B, gives input back and, during the hurrah, queues the next automatic tap. The same
 * Update runs the idle hint timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The card mode of non-classic rounds. cardList[0] is the top card A, cardList[1] the bottom card B.
/// Tapping a B symbol whose ID (or colour, under the colour power) is on A clears those symbols from
/// both cards; CardStateController then runs the turn: the clear, B's symbols flying into A's freed
/// places (AddSymbolForTopCard), and a new B dealt with a match to A.
/// </summary>
public class CardController : MonoBehaviour
{
	public delegate void OnTryToEliminateSymbol(bool isSuccess);
	public delegate void OnCardsChanged();
	/// <summary>
	/// onTryToEliminateSymbol reports every tap: false when nothing matched, true once the turn has
	/// started. onGenerateBottomCardsComplete fires right after B is re-dealt, and
	/// onEliminateSymbolsComplete fires only after input is enabled again.
	/// </summary>
	public event OnTryToEliminateSymbol onTryToEliminateSymbol;
	public event OnCardsChanged onEliminateSymbolsComplete;
	public event OnCardsChanged onGenerateBottomCardsComplete;

	// Fixed symbol IDs for the first top and bottom card (set by the tutorial); null deals at random.
	public static List<int> symbolListForTopCard;
	public static List<int> symbolListForBottomCard;

	/// <summary>
	/// Usually holds two entries, A at 0 and B at 1. During RefreshMiddleCard the new B sits at 2
	/// until ResetCardList removes the old one.
	/// </summary>
	public List<GameObject> cardList = new List<GameObject>();
	public GameObject CardContainer;
	public GameObject symbolPool;
	public CardStateController cardStateController;
	public BattleData TheBattleData { get; private set; }

	public float upCardY = 3.2f;
	public float middleCardY = -4.6f;
	/// <summary>
	/// Used both as the slide-off tween time and as ResetCardList's wait, so the old B is destroyed
	/// just as its slide ends.
	/// </summary>
	public float removeCardDuration = 0.5f;

	/// <summary>
	/// The hint timer is armed at the end of each turn and after a refresh, counted in Update only
	/// while the game is INGAME, and disarmed by DestroyHintVFX. thinkingTime is passed by ref to
	/// the HintTime lookup in InitCards.
	/// </summary>
	public bool isBeginTiming;
	public float thinkingTime = 5f;
	private float totalTime;
	/// <summary>
	/// ShowHint highlights this symbol ID on both cards. A fixed deal sets it to the first fixed ID
	/// that is also on A.
	/// </summary>
	public int matchIndex;
	public HintType hintType;
	private List<Symbol> hintSymbols = new List<Symbol>();
	private AudioSource hintSFX;

	/// <summary>
	/// Rebuilt on every successful tap with A's symbols first, linked ones included, and B's after
	/// them. eliminateSymbolNum is its size, and totalEliminations is the running sum over the
	/// successful taps.
	/// </summary>
	public List<GameObject> eliminateSymbolList = new List<GameObject>();
	public int eliminateSymbolNum;
	public int totalEliminations;
	public bool isGoldenFinger;
	public bool isLinkedEliminate { get; private set; }
	/// <summary>
	/// When any collected symbol is in this list, every entry still on A is cleared along with it.
	/// </summary>
	public List<GameObject> LinkSkillGOList = new List<GameObject>();
	public bool ShouldElimateSameColor { get; private set; }
	public ComboVFXLevel CurrentComboVFXLevel { get; private set; }
	/// <summary>
	/// When set, this replaces the computed combo level. isLorvelinPowerVFX is cleared by
	/// FillBottomCard, so its effect lasts one turn.
	/// </summary>
	private ComboVFXLevel? gambleVFXLevel;
	private bool isLorvelinPowerVFX;
	public int InspireSymbolID = -1;
	public float InspireGenProbability;

	public int lastEliminatedSymbolID;
	public int lastEliminatedSymbolNumInCardB;
	public List<Symbol> lastEliminatedPosSymbolInCardA = new List<Symbol>();
	public List<Vector3> lastEliminatedSymbolPosInCardA = new List<Vector3>();
	public List<Vector3> lastEliminatedSymbolPosInCardB = new List<Vector3>();

	/// <summary>
	/// Looked up on every access, so they follow whichever cards sit at index 0 and 1 after
	/// ResetCardList shifts the list.
	/// </summary>
	public List<GameObject> symbolListA { get { return cardList[0].GetComponent<NormalCard>().symbolList; } }
	public List<GameObject> symbolListB { get { return cardList[1].GetComponent<NormalCard>().symbolList; } }

	void Awake()
	{
		CardContainer = GameObject.Find("CardContainer");
		cardStateController = GetComponent<CardStateController>();
	}

	void Update()
	{
		// FillBottomCard leaves the state at IDLE before returning, so it runs once per turn end.
		if (cardStateController.currentState == CardStateController.CardStates.MOVE_AND_CLEAR_BOTTOM_END)
		{
			FillBottomCard();
		}
		// Outside INGAME the hint is cleared and the timer does not advance. With thinkingTime 5,
		// the hint appears in the first INGAME frame where the summed frame times pass 5 seconds;
		// disarming first makes it show only once.
		if (BattleManager.Instance.gameState != BattleManager.EGameState.INGAME)
		{
			if (hintSymbols.Count > 0) DestroyHintVFX();
		}
		else if (isBeginTiming && (totalTime += Time.deltaTime) > thinkingTime)
		{
			isBeginTiming = false;
			totalTime = 0;
			ShowHint();
		}
	}

	public void InitCards()
	{
		for (int i = 0; i < CardContainer.transform.childCount; i++)
		{
			Destroy(CardContainer.transform.GetChild(i).gameObject);
		}
		BattleConfigs.TryGetValue("HintTime", ref thinkingTime);
		TheBattleData = BattleManager.Instance.battleData;
		BattleManager.Instance.symbolSpriteSet = Resources.Load<SpriteSet>(TheBattleData.symbolTheme);
		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
		cardList.Clear();
		NormalCard top = NewCard(0);
		top.InitRandomPool();
		if (symbolListForTopCard != null) top.GenerateCardBySymbolList(symbolListForTopCard);
		else top.GenerateSymbolsFromPool(top.cardRandomPool);
		top.transform.localPosition = new Vector3(0, upCardY, 0);
		top.SetupSortingOrder("TopCard", "Symbol", "VFX");
		// A must be in cardList before B is dealt, because DealBottomCard reads A's symbols
		// through symbolListA.
		cardList.Add(top.gameObject);
		cardList.Add(DealBottomCard(NewCard(1), symbolListForBottomCard).gameObject);
		symbolListForTopCard = symbolListForBottomCard = null;   // the tutorial's fixed first deal is used once
		cardStateController.currentState = CardStateController.CardStates.IDLE;
		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
	}

	NormalCard NewCard(int cardIndex)
	{
		GameObject go = Instantiate(Resources.Load("Prefabs/Card")) as GameObject;
		go.name = "Card" + cardIndex;
		go.transform.SetParent(CardContainer.transform);
		NormalCard card = go.AddComponent<NormalCard>();
		card.InitCard(TheBattleData, cardIndex);
		return card;
	}

	/// <summary>
	/// Deals B again: one or two symbols copied from A (matchIndex is the first), the rest from a
	/// pool without A's IDs, so only the copies match.
	/// </summary>
	NormalCard DealBottomCard(NormalCard card, List<int> fixedIDs = null)
	{
		card.InitRandomPool();
		card.SetInspire(InspireSymbolID, InspireGenProbability);
		if (fixedIDs != null)
		{
			card.GenerateCardBySymbolList(fixedIDs);
			// The method-group predicate picks the first fixed ID that A also holds;
			// FirstOrDefault gives 0 when no fixed ID is on A.
			matchIndex = fixedIDs.FirstOrDefault(symbolListA.Select(go => go.GetComponent<Symbol>().symbolID).Contains);
		}
		else
		{
			// Removing A's IDs keeps the random filler from matching A. With a pool of IDs 1 to 8
			// and A holding 2 and 5, the filler comes from 1, 3, 4, 6, 7 and 8.
			List<int> pool = card.cardRandomPool.Except(symbolListA.Select(go => go.GetComponent<Symbol>().symbolID)).ToList();
			int matchNum = SymbolFreshCalculator.GetMatchNumByPercent(TheBattleData.percentHave2Matchable);
			card.GenerateDuplicateSymbols(matchNum, MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(symbolListA), pool);
			card.GenerateSymbolsFromPool(pool);
		}
		card.transform.localPosition = new Vector3(0, middleCardY, -2);
		card.SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
		return card;
	}

	/// <summary>
	/// The tap on a bottom-card symbol. A match collects the symbols to clear, scores them and starts
	/// the turn (CLEAR_MATCHED_SYMBOLS_BEGIN); input stays off until the turn ends.
	/// </summary>
	public bool TryToEliminateSymbol(Symbol symbol)
	{
		BattleManager battle = BattleManager.Instance;
		// A miss only counts a non-elimination step and reports false; the card state stays as it
		// was.
		if (!SymbolFreshCalculator.IsAvailableForMatch(symbol, symbolListA, ShouldElimateSameColor))
		{
			battle.gameResult.gameplayNotEliminationStep++;
			if (onTryToEliminateSymbol != null) onTryToEliminateSymbol(false);
			return false;
		}
		DestroyHintVFX();
		bool isFurying = battle.furyModeController.FuryState == EFuryState.FURY_FURYING;
		if (isFurying && battle.furyModeController.furyModeInstance != null)
		{
			battle.furyModeController.furyModeInstance.FuryModeOperation(symbol.symbolID);
		}
		NormalCard cardA = cardList[0].GetComponent<NormalCard>();
		eliminateSymbolList = new List<GameObject>();
		cardA.CollectMatchSymbols(symbol, eliminateSymbolList, true, ShouldElimateSameColor);
		isLinkedEliminate = eliminateSymbolList.Any(LinkSkillGOList.Contains);
		// Linked symbols are taken off A's list here and their positions recorded, so
		// AddSymbolForTopCard refills their places as well.
		foreach (GameObject go in isLinkedEliminate ? LinkSkillGOList.Where(symbolListA.Contains).ToList() : new List<GameObject>())
		{
			symbolListA.Remove(go);
			eliminateSymbolList.Add(go);
			cardA.eliminatePosList.Add(go.transform.position);
		}
		int numInCardA = eliminateSymbolList.Count;
		cardList[1].GetComponent<NormalCard>().CollectMatchSymbols(symbol, eliminateSymbolList, false, ShouldElimateSameColor);
		lastEliminatedSymbolID = symbol.symbolID;
		// B's share is whatever the second collection added. With two symbols from A and one from
		// B, eliminateSymbolNum is 3 and this is 1.
		lastEliminatedSymbolNumInCardB = eliminateSymbolList.Count - numInCardA;
		eliminateSymbolNum = eliminateSymbolList.Count;
		totalEliminations += eliminateSymbolNum;
		// The gamble level wins first, then the Lorvelin power level. Otherwise the level goes by
		// count: 1 or 2 symbols give ONE, 3 gives TWO, and 4 or more give THREE.
		CurrentComboVFXLevel = gambleVFXLevel ?? (isLorvelinPowerVFX ? ComboVFXLevel.DOBLE_NORMAL_POWER :
			eliminateSymbolNum <= 2 ? ComboVFXLevel.ONE : eliminateSymbolNum == 3 ? ComboVFXLevel.TWO : ComboVFXLevel.THREE);

		GameResult result = battle.gameResult;
		result.gameplayEliminationStep++;
		// Counts taps per cleared size; a second 3-symbol clear raises entry 3 from 1 to 2.
		result.gameplayComboStorage[eliminateSymbolNum] = result.gameplayComboStorage.TryGetValue(eliminateSymbolNum, out int times) ? times + 1 : 1;
		result.gameplayComboMax = Mathf.Max(result.gameplayComboMax, eliminateSymbolNum);
		// A COMBO goal counts matches of at least combType symbols, an ITEM goal the items a match finds (at generatePercent).
		foreach (KeyValuePair<EExtraGoal, Object> goal in TheBattleData.extraGoalDic)
		{
			GoalData goalData = (GoalData)goal.Value;
			// A non-COMBO goal rolls Random.value against generatePercent on each tap, so a
			// generatePercent of 0.3 counts on about three taps in ten.
			if (goal.Key == EExtraGoal.COMBO ? eliminateSymbolNum < goalData.combType : Random.value >= goalData.generatePercent) continue;
			goalData.currentCount++;
			EventDispatcher.Instance.DispatchEvent(goal.Key == EExtraGoal.COMBO ? "FlyGoalComboCompleteEvent" : "FlyGoalItemCompleteEvent", goalData);
		}

		battle.scoreManager.CalculateScore(eliminateSymbolList, isFurying, isFurying ? battle.furyModeController.needEliminatedNum : 0, isGoldenFinger);
		cardStateController.currentState = CardStateController.CardStates.CLEAR_MATCHED_SYMBOLS_BEGIN;
		if (onTryToEliminateSymbol != null) onTryToEliminateSymbol(true);
		return true;
	}

	public void EliminateSymbols()
	{
		cardStateController.currentState = CardStateController.CardStates.CLEAR_MATCHED_SYMBOLS_DURATION;
		bool isFurying = BattleManager.Instance.furyModeController.FuryState == EFuryState.FURY_FURYING;
		for (int i = 0; i < eliminateSymbolList.Count; i++)
		{
			eliminateSymbolList[i].GetComponent<Symbol>().EliminateSymbol(eliminateSymbolList.Count, true, i, i == eliminateSymbolList.Count - 1, CurrentComboVFXLevel, isFurying);
		}
		// With nothing to clear, no symbol is told it is the last one, so the step completes at
		// once.
		if (eliminateSymbolList.Count == 0) OnEliminateComplete();
	}

	// The last cleared symbol's animation has ended.
	public void OnEliminateComplete()
	{
		cardStateController.currentState = CardStateController.CardStates.CLEAR_MATCHED_SYMBOLS_END;
		cardStateController.isScorePopUpComplete = true;
	}

	// B's symbols fly into the places cleared on A.
	public void AddSymbolForTopCard()
	{
		NormalCard cardA = cardList[0].GetComponent<NormalCard>();
		NormalCard cardB = cardList[1].GetComponent<NormalCard>();
		// Either 1 or 0 for the whole refill, chosen once by percentRefillForDuplication.
		float percentRefill = SymbolFreshCalculator.IsDuplicatedTargetSymbol(TheBattleData.percentRefillForDuplication) ? 1 : 0;
		lastEliminatedPosSymbolInCardA = new List<Symbol>();
		foreach (Vector2 pos in cardA.eliminatePosList)
		{
			// If the draw gives nothing, it is retried with 1. A second null means B has no symbol
			// to give, and the remaining places stay empty.
			GameObject go = cardB.GetRandomSymbolFromList(percentRefill, cardB.preferMoveSymbolList) ?? cardB.GetRandomSymbolFromList(1, cardB.preferMoveSymbolList);
			if (go == null) break;
			cardB.symbolList.Remove(go);
			cardB.preferMoveSymbolList.Remove(go);
			go.transform.SetParent(cardA.transform);
			Symbol symbol = go.GetComponent<Symbol>();
			symbol.cardIndex = 0;
			symbol.MoveBetweenCards(new Vector3(pos.x, pos.y, 0));
			cardA.symbolList.Add(go);
			lastEliminatedPosSymbolInCardA.Add(symbol);
		}
		// Cleared even after an early break, so the next turn collects positions afresh.
		cardA.eliminatePosList.Clear();
		cardA.SetupSortingOrder("TopCard", "Symbol", "VFX");
	}

	// Ends the turn: B is dealt again and input comes back.
	void FillBottomCard()
	{
		cardStateController.currentState = CardStateController.CardStates.FILL_BOTTOM;
		NormalCard cardB = cardList[1].GetComponent<NormalCard>();
		cardB.ResetCard();
		cardB.preferMoveSymbolList.Clear();
		cardB.InitCard(TheBattleData, 1);
		DealBottomCard(cardB);
		if (onGenerateBottomCardsComplete != null) onGenerateBottomCardsComplete();
		cardStateController.currentState = CardStateController.CardStates.IDLE;
		isLorvelinPowerVFX = false;
		isBeginTiming = true;
		totalTime = 0;
		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
		if (onEliminateSymbolsComplete != null) onEliminateSymbolsComplete();
		if (BattleManager.Instance.IsInHurrah)
		{
			// The tap is flagged as the last one when no refreshes remain at this moment. Each
			// automatic tap starts a new turn that ends back here, so the chain goes on until
			// AutoEliminateCalculator clears IsInHurrah.
			StartCoroutine(AutoEliminateSymbol(UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.GetRefreshTimes() == 0));
		}
	}

	IEnumerator AutoEliminateSymbol(bool isLastAutoEliminate)
	{
		yield return new WaitForSeconds(0.3f);
		UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.ReduceRefreshTimes();
		AutoEliminateCalculator.Instance.AutoEliminateSymbol(isLastAutoEliminate);
	}

	// Deals a new B and slides the old one off to the right.
	public void RefreshMiddleCard()
	{
		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
		DestroyHintVFX();
		// Moving the old B onto the third layers keeps it drawn apart from the new B, which is
		// dealt on B's layers.
		cardList[1].GetComponent<Card>().SetupSortingOrder("ThirdCard", "ThirdSymbol", "ThirdVFX");
		LeanTween.move(cardList[1], new Vector2(12, middleCardY), removeCardDuration);
		cardList.Add(DealBottomCard(NewCard(1)).gameObject);
		StartCoroutine(ResetCardList());
	}

	// Once the old B has slid off, the card after it becomes B.
	public IEnumerator ResetCardList()
	{
		yield return new WaitForSeconds(removeCardDuration);
		// Destroying index 1 and removing it shifts the new B from 2 down to 1.
		Destroy(cardList[1]);
		cardList.RemoveAt(1);
		cardList[1].name = "Card1";
		foreach (GameObject go in symbolListB) go.GetComponent<Symbol>().cardIndex = 1;
		isBeginTiming = true;
		totalTime = 0;
		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
	}

	public IEnumerator DelayEnableInput()
	{
		yield return null;
		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
	}

	void ShowHint()
	{
		hintSFX = AudioManager.Instance.PlaySFX("SFX_PROMPT", 1, true);
		// Every symbol with matchIndex on either card is highlighted and remembered, so
		// DestroyHintVFX can clear it.
		foreach (GameObject go in symbolListA.Concat(symbolListB).Where(go => go.GetComponent<Symbol>().symbolID == matchIndex))
		{
			go.GetComponent<Symbol>().ShowHint();
			hintSymbols.Add(go.GetComponent<Symbol>());
		}
	}

	public void DestroyHintVFX()
	{
		foreach (Symbol symbol in hintSymbols.Where(s => s != null)) symbol.DestroyHint();
		hintSymbols.Clear();
		if (hintSFX != null) AudioManager.Instance.StopSFX(hintSFX);
		hintSFX = null;
		isBeginTiming = false;
		totalTime = 0;
	}

	public CardStateController.CardStates GetCardState()
	{
		return cardStateController.currentState;
	}

	public void EnableColorElimate() { ShouldElimateSameColor = true; }
	public void DisableColorElimate() { ShouldElimateSameColor = false; }
	public void EnableSkillGamble(ComboVFXLevel level) { gambleVFXLevel = level; }
	public void DisableSkillGamble() { gambleVFXLevel = null; }
	public void SetEliminationVFXByLorvelinPower(bool isLorvelinPower) { isLorvelinPowerVFX = isLorvelinPower; }
}
