/*
 * Runs the classic two-card round. InitCards builds a top card and a middle card that share
 * matchNum symbols. TryToMatchSymbol checks a tapped symbol against the opposite card. On a match
 * it builds a third card under the middle one and tweens the middle card up to the top.
 * OnMoveMiddleCardToTopComplete then drops the old top card from cardList and parks it in
 * backupCard, so the next GenerateBackupCard reuses it instead of instantiating a new one.
 * RefreshMiddleCard swaps the middle card out in the same way, while GlobleStateController input
 * stays disabled during moves, and Update shows a hint once thinkingTime passes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardControllerClassic : MonoBehaviour {
	/// <summary>
	/// Count of symbols each new card copies from the card it is built against; passed to
	/// GenerateDuplicateSymbols.
	/// </summary>
	private int matchNum=1;
	private BattleData battleData;
	/// <summary>
	/// Live cards in display order: index 0 is the top card, index 1 the middle card, and briefly
	/// index 2 the card added by GenerateBackupCard until one of the others is removed.
	/// </summary>
	public List<GameObject> cardList;
	private GameObject CardContainer;
	/// <summary>
	/// Card that has left play, either the old top card or the swiped middle card, kept so
	/// GenerateBackupCard can reset and reuse it; null until the first match or refresh.
	/// </summary>
	private GameObject backupCard;

	public float upCardY=3.2f;
	public float middleCardY=-4.6f;
	public float hoverOffsetY=1f;
	private float outsideY=-13f;

	/// <summary>
	/// Full length of the middle-to-top move; TryToMatchSymbol splits it into a half-length lift
	/// and a half-length drop, with quarter-length scale and alpha steps inside the drop.
	/// </summary>
	private float moveCardDuration=0.5f; 
	private float removeCardDuration=0.5f; 

	//READING USER'S BEHAVIOR
	public bool isBeginTiming;
	/// <summary>
	/// Seconds without a match before ShowHint fires; InitCards may overwrite it from the HintTime
	/// config value.
	/// </summary>
	public float thinkingTime=5f;
	private float totalTime;
	/// <summary>
	/// Symbol ID shared by the top and middle cards. ClassicCard.GenerateDuplicateSymbols writes it
	/// for the first copied symbol, and ShowHint highlights symbols with this ID.
	/// </summary>
	public int matchIndex;

	/// <summary>
	/// Symbols currently showing hint effects, so DestroyHintVFX can remove them.
	/// </summary>
	private List<Symbol> needDestroyHintVFXSymbolList;
	/// <summary>
	/// Symbols showing match effects during the card move; cleared in OnMoveMiddleCardToTopComplete
	/// when the move lands.
	/// </summary>
	private List<Symbol> needDestroyClassicMatchVFXSymbolList=new List<Symbol>();

	private AudioSource hintSFX;

	void Awake(){
		CardContainer=GameObject.Find("CardContainer");
		needDestroyHintVFXSymbolList=new List<Symbol>();
	}

	/// <summary>
	/// The hint timer only advances while the battle is INGAME; in any other state leftover hint
	/// effects are removed.
	/// </summary>
	void Update(){
		if(BattleManager.Instance.gameState==BattleManager.EGameState.INGAME){
			if(isBeginTiming){
				totalTime+=Time.deltaTime;
				// With thinkingTime 5, the hint appears on the first frame the summed delta time
				// passes 5 s; the timer then stays off until ReSetSymbolCardIndex restarts it.
				if(totalTime>thinkingTime){
					isBeginTiming=false;
					totalTime=0;
					ShowHint();
				}
			}
		}else{
			if(needDestroyHintVFXSymbolList.Count>0){
				DestroyHintVFX();
			}
		}
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so childCount stays fixed while this
	/// loop runs and every child of CardContainer is visited.
	/// </summary>
	void Reset(){
		for(int cardIndex=0;cardIndex<CardContainer.transform.childCount;cardIndex++){
			GameObject card=CardContainer.transform.GetChild(cardIndex).gameObject;
			Destroy(card);
		}
	}

	/// <summary>
	/// Builds the opening pair with input disabled. Card 0 fills only from its own pool. Card 1
	/// first copies matchNum symbols from card 0, ordered by SortSymbolByDuplicatePercent, then
	/// fills the rest from card 0's pool.
	/// </summary>
	public void InitCards(){
		Reset();
		BattleConfigs.TryGetValue("HintTime",ref thinkingTime);
		battleData=BattleManager.Instance.battleData;
		BattleManager.Instance.symbolSpriteSet=Resources.Load<SpriteSet>(battleData.symbolTheme);
		MonoSingleton<GlobleStateController>.instance.currentState=GlobleStateController.GameStates.DISABLE_INPUT;
		if(cardList==null){
			cardList=new List<GameObject>();
		}else{
			cardList.Clear();
		}
		for(int cardIndex=0;cardIndex<2;cardIndex++){
			//create prefab
			var item=Resources.Load("Prefabs/Card");
			GameObject prefab = GameObject.Instantiate(item) as GameObject;
			prefab.name="Card"+cardIndex;
			prefab.transform.SetParent(CardContainer.transform);
			//init card
			ClassicCard card=prefab.AddComponent<ClassicCard>();
			card.InitCard(battleData,cardIndex);
			card.InitRandomPool();
			if(cardIndex==0){
				card.GenerateSymbolsFromPool(card.cardRandomPool);
			}else{
				ClassicCard previousCard=cardList[cardIndex-1].GetComponent<ClassicCard>();
				// Duplicates are placed before the pool fill because GenerateDuplicateSymbols
				// takes their positions out of cardPosList, so the fill only covers the positions
				// left over.
				var duplicateAvatorList=MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(previousCard.symbolList);
				card.GenerateDuplicateSymbols(matchNum,duplicateAvatorList,previousCard.cardRandomPool);
                card.GenerateSymbolsFromPool(previousCard.cardRandomPool);
			}

			//setup position
			if(cardIndex==0){
				prefab.transform.localPosition=new Vector3(0,upCardY,0);
				prefab.GetComponent<Card>().SetupSortingOrder("TopCard","Symbol","VFX");
			}else{
				prefab.transform.localPosition=new Vector3(0,middleCardY,-2);
				prefab.GetComponent<Card>().SetupSortingOrder("BottomCard","UpperSymbol","UpperVFX");
			}
			cardList.Add(prefab);
		}
		MonoSingleton<GlobleStateController>.instance.currentState=GlobleStateController.GameStates.ENABLE_INPUT;
	}

	/// <summary>
	/// Checks the tapped symbol against the other card: card index 0 pairs with 1 and 1 with 0. A
	/// miss changes nothing and returns false. A match disables input, clears hints, marks match
	/// effects, adds score, builds the third card and starts the move whose end re-enables input
	/// through ReSetSymbolCardIndex.
	/// </summary>
	public bool TryToMatchSymbol(Symbol symbol){
		int symbolID=symbol.symbolID;
		int cardIndex=symbol.cardIndex;
		int anotherCardIndex=(cardIndex==0)?1:0;
		List<GameObject> symbolList=cardList[anotherCardIndex].GetComponent<ClassicCard>().symbolList;
		bool isMatch=SymbolFreshCalculator.IsAvailableForMatch(symbol,symbolList,false);
		if(isMatch){
			MonoSingleton<GlobleStateController>.instance.currentState=GlobleStateController.GameStates.DISABLE_INPUT;
			DestroyHintVFX();
			symbol.ShowClassicMatchVFX();
			needDestroyClassicMatchVFXSymbolList.Add(symbol);
			// Match effects go on the tapped symbol and on every top-card symbol with the same ID.
			foreach(GameObject symbolGO in cardList[0].GetComponent<ClassicCard>().symbolList){
				Symbol symbolTemp=symbolGO.GetComponent<Symbol>();
				if(symbolTemp.symbolID==symbol.symbolID){
                    symbolTemp.ShowClassicMatchVFX();
                   	needDestroyClassicMatchVFXSymbolList.Add(symbolTemp); 
				}
			}
			AudioManager.Instance.PlaySFX("SFX_Eliminate",1);
			EventDispatcher.Instance.DispatchEvent("AddClassicScoreEvent",BattleManager.Instance.battleData.classicScore);

			// Built before the move so the new card already sits under the middle card; it takes
			// its duplicates from cardList[1], the card about to become the top.
			GenerateBackupCard(2);
			// First half of the move: the shadow drops by hoverOffsetY, fades toward the midpoint
			// of CardShadowEndAlpha and 180/255, and scales against CardHoverScale while the card
			// grows to that scale and lifts.
			LeanTween.moveLocalY(cardList[1].GetComponent<Card>().GetShadow(),-hoverOffsetY,moveCardDuration*0.5f).setEase(LeanTweenType.easeOutSine);

            LeanTween.scale(cardList[1], new Vector3(BattleConfigs.GetValue<float>("CardHoverScale"), BattleConfigs.GetValue<float>("CardHoverScale"), 1), moveCardDuration * 0.5f);
            LeanTween.scale(cardList[1].GetComponent<Card>().GetShadow(), new Vector3(1.4765f * (0.9608938f / BattleConfigs.GetValue<float>("CardHoverScale")), 1.4765f * (0.9209251f / BattleConfigs.GetValue<float>("CardHoverScale")), 1), moveCardDuration * 0.5f).setEase(LeanTweenType.easeOutCirc);
            LeanTween.alpha(cardList[1].GetComponent<Card>().GetShadow(), (BattleConfigs.GetValue<float>("CardShadowEndAlpha") + (180 / 255f)) * 0.5f, moveCardDuration * 0.5f);
            LeanTween.move(cardList[1], new Vector2(0, middleCardY + hoverOffsetY), moveCardDuration * 0.5f).setOnComplete(() =>
            {
                AudioManager.Instance.PlaySFX("SFX_CardMove", 1);

                // Second half: the card drops onto upCardY with an overshooting ease and its
                // completion runs OnMoveMiddleCardToTopComplete; scale and shadow alpha reach
                // their apex values in the first quarter and return in the second.
                LeanTween.move(cardList[1], new Vector2(0, upCardY), moveCardDuration * 0.5f).setOnComplete(OnMoveMiddleCardToTopComplete).setEase(LeanTweenType.easeOutBack);
                LeanTween.move(cardList[1].GetComponent<Card>().GetShadow(), new Vector2(0, upCardY), moveCardDuration * 0.5f).setEase(LeanTweenType.linear);
                LeanTween.alpha(cardList[1].GetComponent<Card>().GetShadow(), BattleConfigs.GetValue<float>("CardShadowEndAlpha"), moveCardDuration * 0.25f).setEase(LeanTweenType.linear).setOnComplete(() =>
                {
                    LeanTween.alpha(cardList[1].GetComponent<Card>().GetShadow(), (180 / 255f), moveCardDuration * 0.25f).setEase(LeanTweenType.linear);
                });
                LeanTween.scale(cardList[1], new Vector3(BattleConfigs.GetValue<float>("CardApexScale"), BattleConfigs.GetValue<float>("CardApexScale"), 1), moveCardDuration * 0.25f).setOnComplete(() =>
                {
                    LeanTween.scale(cardList[1], Vector3.one, moveCardDuration * 0.25f);

                });
                LeanTween.scale(cardList[1].GetComponent<Card>().GetShadow(), new Vector3(1.4765f * (0.9608938f / BattleConfigs.GetValue<float>("CardApexScale")), 1.4765f * (0.9209251f / BattleConfigs.GetValue<float>("CardApexScale")), 1), moveCardDuration * 0.25f).setEase(LeanTweenType.easeOutCirc).setOnComplete(() =>
                {
                    LeanTween.scale(cardList[1].GetComponent<Card>().GetShadow(), new Vector3(1.4187597f, 1.3597459f, 1), moveCardDuration * 0.25f).setEase(LeanTweenType.easeInCirc);
                });
            }).setEase(LeanTweenType.easeOutSine);
        }else{
			Debug.Log("not Elinimate");
		}
		return isMatch;
	}

	/// <summary>
	/// Finishes a match by clearing match effects and parking the old top card behind the middle
	/// position as backupCard. It then shifts the list so the moved card is index 0 and the new
	/// card index 1, and renumbers both, which restarts the hint timer and enables input.
	/// </summary>
	void OnMoveMiddleCardToTopComplete(){
		foreach(Symbol symbol in needDestroyClassicMatchVFXSymbolList){
			symbol.DestroyClassicMatchVFX();
		}
		needDestroyClassicMatchVFXSymbolList.Clear();
		// Play VFX 
		UIGamePlayControl.Instance.psCardLandingDust.Play(true);
		backupCard=cardList[0];
		backupCard.name="CardBackup";
		backupCard.transform.localPosition=new Vector3(0,middleCardY,1);
		// [oldTop, moved, new] becomes [moved, new].
		cardList.RemoveAt(0);
		cardList[0].GetComponent<Card>().SetupSortingOrder("TopCard","Symbol","VFX");
		ReSetSymbolCardIndex(0);
		ReSetSymbolCardIndex(1);
		//LOOP EliminateSymbol
		if(BattleManager.Instance.IsInHurrah){
			int leftRefreshTimes=UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.GetRefreshTimes();
			Debug.Log("leftRefreshTimes="+leftRefreshTimes);
			bool isLastAutoElinimate=false;
			if(leftRefreshTimes==0){
				isLastAutoElinimate=true;
			}
			StartCoroutine(AutoEliminateSymbol(isLastAutoElinimate));
		}
	}

	/// <summary>
	/// Waits 0.3 s, uses up one refresh time, then asks AutoEliminateCalculator for the next
	/// classic-mode match.
	/// </summary>
	IEnumerator  AutoEliminateSymbol(bool isLastAutoElinimate){
		yield return new WaitForSeconds(0.3f);
		UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut.ReduceRefreshTimes();
		AutoEliminateCalculator.Instance.AutoEliminateSymbolInClassicMode(isLastAutoElinimate);
	}

	/// <summary>
	/// Appends a card at cardList index 2, resetting backupCard or instantiating the Card prefab
	/// when none is parked. Duplicates normally come from cardList[1]. With isRefresh they come
	/// from cardList[0], whose pool is rebuilt first, since the middle card is leaving. Finally the
	/// top and middle positions are pinned again.
	/// </summary>
	void GenerateBackupCard(int cardIndex,bool isRefresh=false){
		//create backup card
		GameObject backupCard;
		ClassicCard card;
		if(this.backupCard==null){
			//new card
			var item=Resources.Load("Prefabs/Card");
			backupCard = GameObject.Instantiate(item) as GameObject;
			backupCard.name="Card"+cardIndex;
			backupCard.transform.SetParent(CardContainer.transform);
			card=backupCard.AddComponent<ClassicCard>();
			Debug.Log("===New card===");
		}else{
			//reuse card
			backupCard=this.backupCard;
			this.backupCard.name="Card"+cardIndex;
			this.backupCard.transform.SetParent(CardContainer.transform);
			card=this.backupCard.GetComponent<ClassicCard>();
			card.ResetCard();
			Debug.Log("===Resuse card===");
		}

		//init card
		card.InitCard(battleData,cardIndex);
		
		card.InitRandomPool();
		ClassicCard previousCard;
		// Always true here, so the copied and filled symbols are also removed from the reference
		// card's pool.
		bool isValidForRematch=true;
		if(isRefresh){
			previousCard=cardList[0].GetComponent<ClassicCard>();
			previousCard.InitRandomPool();
		}else{
			previousCard=cardList[1].GetComponent<ClassicCard>();
		}

		var duplicateAvatorList=MonoSingleton<SymbolFreshCalculator>.instance.SortSymbolByDuplicatePercent(previousCard.symbolList);
		card.GenerateDuplicateSymbols(matchNum,duplicateAvatorList,previousCard.cardRandomPool,isValidForRematch);
		card.GenerateSymbolsFromPool(previousCard.cardRandomPool,isValidForRematch);
		//setup position
		backupCard.transform.localPosition=new Vector3(0,middleCardY,0);
		cardList.Add(backupCard);
		cardList[0].transform.localPosition=new Vector3(0,upCardY,0);
		cardList[1].transform.localPosition=new Vector3(0,middleCardY,-2);
		// The outgoing middle card switches to the ThirdCard layers while the new card takes the
		// BottomCard layers it keeps as the middle card.
		cardList[1].GetComponent<Card>().SetupSortingOrder("ThirdCard","ThirdSymbol","ThirdVFX");
		backupCard.GetComponent<Card>().SetupSortingOrder("BottomCard","UpperSymbol","UpperVFX");

	}

	/// <summary>
	/// Renames the card at cardIndex and stamps that index on each of its symbols, so
	/// TryToMatchSymbol looks at the right opposite card after the list shifts. It also restarts
	/// the hint timer and enables input, making it the last step of every card transition.
	/// </summary>
	void ReSetSymbolCardIndex(int cardIndex){
		GameObject cardGO=cardList[cardIndex];
		cardGO.name="Card"+cardIndex;
		ClassicCard card=cardGO.GetComponent<ClassicCard>();
		foreach(GameObject symbolGO in card.symbolList){
			Symbol symbol=symbolGO.GetComponent<Symbol>();
			symbol.cardIndex=cardIndex;
		}

		isBeginTiming=true;
		totalTime=0;
		MonoSingleton<GlobleStateController>.instance.currentState=GlobleStateController.GameStates.ENABLE_INPUT;
	}

	public void RefreshMiddleCard(){
		MonoSingleton<GlobleStateController>.instance.currentState=GlobleStateController.GameStates.DISABLE_INPUT;
		GenerateBackupCard(2,true);
		// The old middle card slides out to x 12; the new card, built against the top card,
		// becomes the middle one once OnRemoveMiddleCardComplete runs.
		LeanTween.move(cardList[1],new Vector2(12,middleCardY),removeCardDuration).setOnComplete(OnRemoveMiddleCardComplete);
	}

	/// <summary>
	/// Parks the slid-out card as backupCard and removes index 1, so [top, old middle, new] becomes
	/// [top, new], then renumbers the new card as 1.
	/// </summary>
	void OnRemoveMiddleCardComplete(){
		MonoSingleton<GlobleStateController>.instance.currentState=GlobleStateController.GameStates.ENABLE_INPUT;
		backupCard=cardList[1];
		backupCard.name="CardBackup";
		if(needDestroyHintVFXSymbolList.Count>0){
			DestroyHintVFX();
		}
		cardList.RemoveAt(1);
		ReSetSymbolCardIndex(1);
	}

	/// <summary>
	/// Destroys the objects in cardList; the list keeps its entries and a parked backupCard is not
	/// touched.
	/// </summary>
	public void DestroyAllCards(){
		foreach(GameObject cardGO in cardList){
			Destroy(cardGO);
		}
	}


	/// <summary>
	/// Starts the looping prompt sound, kept in hintSFX so DestroyHintVFX can stop it, and
	/// highlights every top and middle card symbol whose ID equals matchIndex.
	/// </summary>
	void ShowHint(){
		hintSFX=AudioManager.Instance.PlaySFX("SFX_PROMPT",1,true);
		ClassicCard topCard=cardList[0].GetComponent<ClassicCard>();
		ClassicCard bottomCard=cardList[1].GetComponent<ClassicCard>();
		foreach(GameObject symbolGO in topCard.symbolList){
			Symbol symbol=symbolGO.GetComponent<Symbol>();
			if(symbol.symbolID==matchIndex){
				symbol.ShowHint();
				needDestroyHintVFXSymbolList.Add(symbol);
			}
		}
		foreach(GameObject symbolGO in bottomCard.symbolList){
			Symbol symbol=symbolGO.GetComponent<Symbol>();
			if(symbol.symbolID==matchIndex){
				symbol.ShowHint();
				needDestroyHintVFXSymbolList.Add(symbol);
			}
		}
	}

	/// <summary>
	/// Symbols whose objects were destroyed compare equal to null in Unity and are skipped. The
	/// timer is stopped too and only runs again after ReSetSymbolCardIndex.
	/// </summary>
	public void DestroyHintVFX(){
		foreach(Symbol symbol in needDestroyHintVFXSymbolList){
			if(symbol!=null)
				symbol.DestroyHint();
		}
		if(hintSFX!=null){
			AudioManager.Instance.StopSFX(hintSFX);
		}
		isBeginTiming=false;
		totalTime=0;
	}
}
