/*
 * Classic-mode card. InitCard sets pool size, symbol count and a layout. GenerateDuplicateSymbols
 * then places matchNum symbols copied from a reference card on random positions, and
 * GenerateSymbolsFromPool fills the positions still free; every symbol is scaled to 1.15.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ClassicCard : Card{
	public Symbol matchedSymbol;
	public override void InitCard(BattleData _battleData,int _cardIndex){
		gameObjShadow=transform.FindChild("shadow").gameObject;
        cardIndex=_cardIndex;
		battleData=_battleData;
		randomMax=battleData.poolSize;
		symbolNum=battleData.upCardSymbolNum;
		symbolList=new List<GameObject>();
		cardRandomPool=new List<int>();

		//Random layout
		int layoutIndex;
		// Layout options are 1-based, so option 2 selects TWO_IN_MIDDLE; with no options one of
		// the first three layouts is drawn, and a value outside 1 to 3 leaves cardPosType
		// unchanged.
		if(battleData.layoutOptions==null){
			layoutIndex=Random.Range(0,3);
		}else if(battleData.layoutOptions.Length==1){
			layoutIndex=battleData.layoutOptions[0]-1;
		}else{
			layoutIndex=battleData.layoutOptions[Random.Range(0,battleData.layoutOptions.Length)]-1;
		}
        switch (layoutIndex)
        {
            case 0:
                cardPosType = PosType.ONE_IN_MIDDLE;
                break;
            case 1:
                cardPosType = PosType.TWO_IN_MIDDLE;
                break;
            case 2:
                cardPosType = PosType.THR_IN_MIDDLE;
                break;
        }
        cardPosList = SymbolPosCalculator.GeneratePosByType(cardPosType, cardRadius, symbolNum);
	}

    /// <summary>
    /// Every pick is removed from cardRandomPool. When the source is another card's pool it is also
    /// removed there if shouldRemoveFromPool is true.
    /// </summary>
    public override void GenerateSymbolsFromPool(List<int> randomPool,bool shouldRemoveFromPool=true,List<SymbolDuplicateAvator> duplicateAvatorList=null){
        for(int i=0;i<cardPosList.Count;i++){
			int symbolID=randomPool[Random.Range(0,randomPool.Count)];
			if(randomPool==cardRandomPool){
				cardRandomPool.Remove(symbolID);
			}else{
				if(shouldRemoveFromPool)
					randomPool.Remove(symbolID);
				cardRandomPool.Remove(symbolID);
			}
			GameObject symbolGO=GenerateSymbolGOByID(symbolID);
			Vector2 pos=cardPosList[i];
			symbolGO.transform.localPosition=new Vector3(pos.x,pos.y,-1);
			initSymbolState(symbolGO);
			symbolList.Add(symbolGO);
			UpdateSymbolScale(symbolGO);

		}
	}

	/// <summary>
	/// Requires at least matchNum entries. Each copy takes a random position out of cardPosList so
	/// the later fill skips it, and the first copy sets the controller's matchIndex.
	/// </summary>
	public override void GenerateDuplicateSymbols(int matchNum,List<SymbolDuplicateAvator> duplicateAvatorList,List<int> referCardrandomPool,bool shouldRemoveFromPool=true){
		for(int i=0;i<matchNum;i++){
			SymbolDuplicateAvator dupAvator=duplicateAvatorList[i];
			GameObject symbolGO=GenerateSymbolGOByID(dupAvator.symbolType);
            matchedSymbol = symbolGO.GetComponent<Symbol>();
			if(shouldRemoveFromPool)
				referCardrandomPool.Remove(dupAvator.symbolType);
			cardRandomPool.Remove(dupAvator.symbolType);
			int randomPos=Random.Range(0,cardPosList.Count);
			Vector2 pos=cardPosList[randomPos];
			symbolGO.transform.localPosition=new Vector3(pos.x,pos.y,-1);
			initSymbolState(symbolGO);
			cardPosList.Remove(pos);
			symbolList.Add(symbolGO);
			UpdateSymbolScale(symbolGO);
			if(i==0){
				BattleManager.Instance.cardControllerClassic.matchIndex=dupAvator.symbolType;
			}
		}
	}

	void UpdateSymbolScale(GameObject symbolGO){
        float scale = 1.15f;
		symbolGO.transform.localScale=new Vector3(scale, scale, 1f);
	}
}
