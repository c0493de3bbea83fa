/*
 * Normal-mode card. Symbols come from a pool, from duplicates copied from a reference card (in
 * list order or by weight), from an explicit ID list, or as inspire symbols, and copied duplicates
 * are also tracked in preferMoveSymbolList. CollectMatchSymbols pulls matching symbols out of
 * symbolList and, on the top card, records their spots in eliminatePosList so
 * GenerateSymbolsByEliminatePosList can refill them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class NormalCard : Card{
	/// <summary>
	/// World positions freed by collected top-card symbols; refilled and then cleared by
	/// GenerateSymbolsByEliminatePosList.
	/// </summary>
	public List<Vector2> eliminatePosList=new List<Vector2>();
	/// <summary>
	/// Symbols copied from a reference card; collected symbols on a non-top card are taken out of
	/// it.
	/// </summary>
	public List<GameObject> preferMoveSymbolList=new List<GameObject>();
	List<GameObject> tempRandomList=new List<GameObject>();
	private int eliminateSymbolNum;
	/// <summary>
	/// InspireSymbol runs first so inspire symbols claim positions before the fill. For each
	/// remaining position a roll with percentDuplicateWhenSwitch chooses a random entry from
	/// duplicateAvatorList, consumed as used, or a random pool ID.
	/// </summary>
	public override void GenerateSymbolsFromPool(List<int> randomPool,bool shouldRemoveFromPool=true,List<SymbolDuplicateAvator> duplicateAvatorList=null){
		InspireSymbol();
		for(int i=0;i<cardPosList.Count;i++){
			int symbolID;
			bool randomGenerate=SymbolFreshCalculator.IsDuplicatedTargetSymbol(battleData.percentDuplicateWhenSwitch);
			if(randomGenerate && duplicateAvatorList!=null && duplicateAvatorList.Count>0){
				int avatorIndex=Random.Range(0,duplicateAvatorList.Count);
				symbolID=duplicateAvatorList[avatorIndex].symbolType;
				duplicateAvatorList.RemoveAt(avatorIndex);
				// A duplicate no longer in the pool is dropped and the same slot retried; each
				// retry shrinks the list, so once it is empty the pool branch takes over.
				if(shouldRemoveFromPool && !randomPool.Contains(symbolID)){
					i--;
					continue;
				}
			}else{
				symbolID=randomPool[Random.Range(0,randomPool.Count)];
			}

			if(shouldRemoveFromPool)
				randomPool.Remove(symbolID);
			GameObject symbolGO=GenerateSymbolGOByID(symbolID);
			
			Vector2 pos=cardPosList[i];
			symbolGO.transform.localPosition=new Vector3(pos.x,pos.y,-1);
            initSymbolState(symbolGO);
			symbolList.Add(symbolGO);
		}
	}

    /// <summary>
    /// Places a random cardRandomPool ID at each freed world position without removing it from the
    /// pool.
    /// </summary>
    public void GenerateSymbolsByEliminatePosList()
    {
        for (int i = 0; i < eliminatePosList.Count; i++)
        {

            int symbolID = cardRandomPool[Random.Range(0, cardRandomPool.Count)];
            GameObject symbolGO = GenerateSymbolGOByID(symbolID);
			
            Vector2 pos = eliminatePosList[i];
			symbolGO.transform.position=new Vector3(pos.x,pos.y,-1);
			initSymbolState(symbolGO);
			symbolList.Add(symbolGO);
        }
        eliminatePosList.Clear();
    }
	/// <summary>
	/// Places up to matchNum duplicates, each on a random free position. When the list is shorter
	/// than matchNum every iteration uses entry 0: matchNum 3 with two entries places two symbols
	/// of entry 0's ID.
	/// </summary>
	public override void GenerateDuplicateSymbols(int matchNum,List<SymbolDuplicateAvator> duplicateAvatorList,List<int> referCardrandomPool,bool shouldRemoveFromPool=true){
		for(int i=0;i<Mathf.Min(matchNum,duplicateAvatorList.Count);i++){
			SymbolDuplicateAvator dupAvator;
			if(duplicateAvatorList.Count<matchNum){
				dupAvator=duplicateAvatorList[0];
			}else{
				dupAvator=duplicateAvatorList[i];
			}
			GameObject symbolGO=GenerateSymbolGOByID(dupAvator.symbolType);
			if(shouldRemoveFromPool){
				referCardrandomPool.Remove(dupAvator.symbolType);
			}
			int randomPos=Random.Range(0,cardPosList.Count);
			Vector2 pos=cardPosList[randomPos];
			symbolGO.transform.position=new Vector3(pos.x,pos.y,-1);
			cardPosList.Remove(pos);
			initSymbolState(symbolGO);
			symbolList.Add(symbolGO);
			preferMoveSymbolList.Add(symbolGO);
			if(i==0){
				BattleManager.Instance.cardController.matchIndex=dupAvator.symbolType;
			}
		}
	}

    /// <summary>
    /// Each avatar weighs 1000 × duplicateNum^weightPower, cut to int; with weightPower 2,
    /// duplicateNum 1 and 2 give 1000 and 4000. A picked avatar's weight is then set to 0.
    /// </summary>
    public override void GenerateDuplicateSymbolsByWeights(int matchNum, float weightPower, List<SymbolDuplicateAvator> duplicateAvatorList, List<int> referCardrandomPool, bool shouldRemoveFromPool = true)
    {
		
        RandomSelector<SymbolDuplicateAvator> selector=new RandomSelector<SymbolDuplicateAvator>();
        foreach (var avator in duplicateAvatorList)
        {
      
            selector.AddOption(avator, (int)(1000*Mathf.Pow(avator.duplicateNum, weightPower)));
        }
        for (int i = 0; i < Mathf.Min(matchNum, duplicateAvatorList.Count); i++)
        {
            SymbolDuplicateAvator dupAvator=selector.RandomSelect();
            selector.SetOptionWeight(dupAvator, 0);
            GameObject symbolGO = GenerateSymbolGOByID(dupAvator.symbolType);
            if (shouldRemoveFromPool)
            {
                referCardrandomPool.Remove(dupAvator.symbolType);
            }
            int randomPos = Random.Range(0, cardPosList.Count);
            Vector2 pos = cardPosList[randomPos];
            symbolGO.transform.localPosition = new Vector3(pos.x, pos.y, -1);
            cardPosList.Remove(pos);
            initSymbolState(symbolGO);
            symbolList.Add(symbolGO);
            preferMoveSymbolList.Add(symbolGO);
            if (i == 0)
            {
                BattleManager.Instance.cardController.matchIndex=dupAvator.symbolType;
            }
        }

    }

    /// <summary>
    /// Gathers symbols with the tapped ID, or the same icon color when isColorMatched, then removes
    /// them in a second pass because the first pass cannot change the list it walks; entries in
    /// eliminateSymbolList from other cards are not in symbolList and Remove leaves it unchanged.
    /// </summary>
    public void CollectMatchSymbols(Symbol symbol,List<GameObject> eliminateSymbolList,bool isTopCard=false,bool isColorMatched=false){
		//1.Collect
		eliminateSymbolNum=0;
		foreach(GameObject symbolGO in symbolList){
			Symbol gameSymbol=symbolGO.GetComponent<Symbol>();
            if (gameSymbol.symbolID == symbol.symbolID || (isColorMatched && gameSymbol.SymbolIconColor == symbol.SymbolIconColor))
            {
				
				eliminateSymbolNum++;
				eliminateSymbolList.Add(symbolGO);
				if(isTopCard){
					eliminatePosList.Add(new Vector2(symbolGO.transform.position.x,symbolGO.transform.position.y));
				}else if(preferMoveSymbolList!=null){
					preferMoveSymbolList.Remove(symbolGO);
				}
			}
		}

		//2.Remove
		foreach(GameObject symbolGO in eliminateSymbolList){
			symbolList.Remove(symbolGO);
		}
	}

	/// <summary>
	/// With percentRefill exactly 0 it picks only among symbols whose ID matches no symbol in the
	/// given prefer list; otherwise any symbol. Returns null when nothing qualifies.
	/// </summary>
	public GameObject GetRandomSymbolFromList(float percentRefill,List<GameObject> preferMoveSymbolList){
		tempRandomList.Clear();
		int lenth=0;
		if(percentRefill==0){
			foreach(GameObject symbolGO in symbolList){
				bool hasSameID=false;
				foreach(GameObject preferSymbolGO in preferMoveSymbolList){
					if(symbolGO.GetComponent<Symbol>().symbolID==preferSymbolGO.GetComponent<Symbol>().symbolID){
						hasSameID=true;
                        break;
					}
				}
				if(!hasSameID){
					tempRandomList.Add(symbolGO);
				}
			}
			lenth=tempRandomList.Count;
		}else{
			lenth=symbolList.Count;
		}

		GameObject returnSymbolGO;

		if(lenth>0){
			int randomIndex= Random.Range(0,lenth);
			if(percentRefill==0){
				returnSymbolGO=tempRandomList[randomIndex];
			}else{
				returnSymbolGO=symbolList[randomIndex];
			}
		}else{
			Debug.Log("symbolGO is null");
			returnSymbolGO = null;
		}
		return returnSymbolGO;
	}

	/// <summary>
	/// Moves each symbol to the reordered position at its own index, so there must be at least as
	/// many positions as symbols.
	/// </summary>
	public void ReOrderPosList(){
		cardPosList=SymbolPosCalculator.ReOrderPosList(cardPosList);
		for(int i=0;i<symbolList.Count;i++){
			GameObject symbolGO=symbolList[i];
			Symbol symbol=symbolGO.GetComponent<Symbol>();
			Vector2 pos=cardPosList[i];
			symbol.MoveBetweenCards(new Vector3(pos.x,pos.y,0));
		}
	}

	/// <summary>
	/// ID -1 with probability 0 means inspire is off.
	/// </summary>
	private int InspireSymbolID = -1;
	private float InspireGenProbability = 0f;
	/// <summary>
	/// Rolls once per free position; each success puts InspireSymbolID on a random free position,
	/// removes that position from the later fill and tints the icon cyan. Probability 0.25 over 8
	/// free positions gives 2 expected.
	/// </summary>
	private void InspireSymbol() {
		int genNum=cardPosList.Count;
		for (int i = 0; i < genNum; i++)
		{
			if(InspireGenProbability>Random.Range(0f,1f))
			{
				int randomPos = Random.Range(0, cardPosList.Count);
				Vector2 pos = cardPosList[randomPos];
				GameObject symbolGO = GenerateSymbolGOByID(InspireSymbolID);

				initSymbolState(symbolGO);
				
                cardPosList.Remove(pos);
                symbolList.Add(symbolGO);
				symbolGO.transform.position = new Vector3(pos.x, pos.y, -1);
                symbolGO.transform.Find("icon").GetComponent<SpriteRenderer>().color = new Color(0f, 1f, 1f);
			}
		}

	}

	/// <summary>
	/// Inspire the specified id and probability.
	/// </summary>
	/// <param name="id">The symbol id to generate</param>
	/// <param name="probability">The chance per position that the symbol is generated</param>
	public void SetInspire(int id, float probability) {
		InspireSymbolID = id;
		InspireGenProbability = probability;
	}

	public void QuitInspire() {
		InspireSymbolID = -1;
		InspireGenProbability = 0f;
	}

    /// <summary>
    /// Places the IDs in order on positions from the start of cardPosList without touching any
    /// pool; needs no more IDs than positions.
    /// </summary>
    public void GenerateCardBySymbolList(List<int> symbolIDList)
    {
        
        int posIndex = 0;

        foreach (var symbolID in symbolIDList)
        {
            GameObject symbolGO = GenerateSymbolGOByID(symbolID);
            Vector2 pos = cardPosList[posIndex];
            symbolGO.transform.localPosition = new Vector3(pos.x, pos.y, -1);
            initSymbolState(symbolGO);
            symbolList.Add(symbolGO);
            posIndex++;
        }
       
    }
   


}
