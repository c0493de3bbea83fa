/*
 * Builds one card of symbols and manages the symbols' lifecycle on it. InitCard must run first: it
 * stores the battle settings and card index, and picks a layout that fixes where symbols may sit.
 * Subclasses fill the card through the virtual Generate methods, which rely on
 * GenerateSymbolGOByID to obtain each symbol object and initSymbolState to randomise it. ResetCard
 * parks the current symbols in a private backup list that GenerateSymbolGOByID reuses before any
 * shared pool. SetupSortingOrder stores the layer names that every later symbol receives.
 */
using UnityEngine;
using System.Collections.Generic;

public class Card : MonoBehaviour
{
	public List<GameObject> symbolList;
	public List<Vector2> cardPosList;
	public List<SymbolPos> cardSymbolPosList;
	public List<int> cardRandomPool;
	public int randomMax = 51;
	public int symbolNum;
	public float cardRadius = 2.4f;
	protected int cardIndex;
	protected PosType cardPosType;
	public BattleData battleData;
    private string sortingLayer;
    private string vfxSortingLayer;
	
	[SerializeField]
	protected GameObject gameObjShadow;

	public virtual void InitCard(BattleData _battleData,int _cardIndex)
	{
        //shadow
        gameObjShadow = transform.FindChild("shadow").gameObject;
        gameObjShadow.transform.localPosition = new Vector3(0, 0, 0.5f);

		cardIndex = _cardIndex;
		battleData = _battleData;
		randomMax = battleData.poolSize;
		symbolNum = battleData.upCardSymbolNum;
		this.symbolList =new List<GameObject>();
		cardRandomPool = new List<int>();

		//Caculate Symbol Position
		int cardPosTypeInt;
		// With no layout options, one of the three layouts is picked at random (Random.Range with
		// int bounds excludes 3). Otherwise the 1-based option is turned into a 0-based case:
		// option 2 becomes 1, which selects TWO_IN_MIDDLE.
		if(battleData.layoutOptions==null)
		{
			cardPosTypeInt = Random.Range(0, 3);
		}
		else if(battleData.layoutOptions.Length==1)
		{
			cardPosTypeInt = battleData.layoutOptions[0]-1;
		}
		else
		{
			cardPosTypeInt = battleData.layoutOptions[Random.Range(0, battleData.layoutOptions.Length)]-1;
		}
		// A value outside 0–2 matches no case and leaves cardPosType at its previous value.
		switch (cardPosTypeInt) 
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
		cardPosList = SymbolPosCalculator.GeneratePosByType (cardPosType,cardRadius,symbolNum);
	}

	public virtual void GenerateSymbolsFromPool(List<int> randomPool, bool shouldRemoveFromPool=true,List<SymbolDuplicateAvator> duplicateAvatorList=null)
	{
		
	}

	public virtual void GenerateDuplicateSymbols(int matchNum, List<SymbolDuplicateAvator> duplicateAvatorList, List<int> referCardrandomPool,bool shouldRemoveFromPool=true)
	{

	
	}

    public virtual void GenerateDuplicateSymbolsByWeights(int matchNum, float weightPower, List<SymbolDuplicateAvator> duplicateAvatorList, List<int> referCardrandomPool, bool shouldRemoveFromPool = true)
    {

    }

    /// <summary>
    /// Rotates the symbol itself but leaves sizing and mirroring to Symbol.SetScale. A symbol
    /// without a Symbol component is rotated only.
    /// </summary>
    protected void initSymbolState(GameObject symbolGO)
    {

        //Angle
        float angle = Random.Range(battleData.difficultAngleMin, battleData.difficultAngleMax);
        symbolGO.transform.Rotate(new Vector3(0, 0, 1), angle);


        //Size
        float size = Random.Range(battleData.difficultSizeMin, battleData.difficultSizeMax);

        //Flip
        bool isFlip = (Random.Range(0.0f, 1.0f) < battleData.difficultFlip) ? true : false;
        int flip = (isFlip) ? -1 : 1;

        Symbol symbol = symbolGO.GetComponent<Symbol>();

        if (symbol != null)
        {
            symbol.SetScale(flip,size);
        }

    }

    /// <summary>
    /// Needs cardSymbolPosList to hold an entry at posIndex. Unlike the other overload, it writes
    /// localScale directly.
    /// </summary>
    protected void initSymbolState(GameObject symbolGO, int posIndex)
    {

        //Angle
        float angle = Random.Range(battleData.difficultAngleMin, battleData.difficultAngleMax);
        //Size
        float size = Random.Range(battleData.difficultSizeMin, battleData.difficultSizeMax);


        SymbolPos symbolPos = cardSymbolPosList[posIndex];


        // A slot with scale 2 overrides the random values. If the slot angle is 30, the symbol
        // gets size 2 and angle 120.
        if (symbolPos.scale == 2f)
        {
            size = 2f;
            angle = symbolPos.angle + 90;
        }

        symbolGO.transform.Rotate(new Vector3(0, 0, 1), angle);

        //Flip
        bool isFlip = (Random.Range(0.0f, 1.0f) < battleData.difficultFlip) ? true : false;
        int flip = (isFlip) ? -1 : 1; 
        symbolGO.transform.localScale = new Vector3(flip * size, size, 1);


    }

	public GameObject GenerateSymbolGOByID(int symbolID)
	{
        GameObject symbolObj;
        bool isFromPool;
        // Reuse order is the card's own backups from ResetCard, then the first child of the
        // controller's shared pool, then a new instance from Resources.
        if (symbolBackupList.Count > 0)
        {
            symbolObj = symbolBackupList[0];
            symbolBackupList.RemoveAt(0);
            isFromPool = true;
        }
        else if (BattleManager.Instance.cardController != null && BattleManager.Instance.cardController.symbolPool.transform.childCount > 0)
        {
            // The child stays under the pool until SetParent below moves it to this card, so the
            // next call takes the following child.
            symbolObj = BattleManager.Instance.cardController.symbolPool.transform.GetChild(0).gameObject;
            isFromPool = true;
        }
        else
        {
            // If out of objects in the pool, instantiate a new object
            Debug.Log("new symbol ---------------" + symbolID);
            Object prefabObject = Resources.Load("Prefabs/symbol");
            symbolObj = Instantiate(prefabObject) as GameObject;
            isFromPool = false;
        }

        symbolObj.name = "Symbol" + (symbolID.ToString());
        Symbol symbol = symbolObj.GetComponent<Symbol>();

        symbol.InitSymbol(symbolID, battleData.symbolTheme, isFromPool, BattleManager.Instance.symbolSpriteSet);


        symbol.cardIndex = cardIndex;

        symbolObj.transform.SetParent(gameObject.transform);

        symbolObj.transform.localScale = Vector3.one;

        // The layer names are still unset if SetupSortingOrder has not yet been called.
        symbol.SetupSortingLayer(sortingLayer, vfxSortingLayer);

        return symbolObj;
	}

	/// <summary>
	/// Throws if the card has no symbols, because index 0 is then out of range.
	/// </summary>
	public GameObject GetRandomSymbolFromList()
	{
		int index = Random.Range (0, symbolList.Count);
		GameObject symbolGO = symbolList [index];
		return symbolGO;
	}
    
    #region Pool
	/// <summary>
	/// Copies the first randomMax IDs. With randomMax 51, that is indices 0 to 50, so symbolIDList
	/// must hold at least that many entries.
	/// </summary>
	public void InitRandomPool()
	{
		cardRandomPool.Clear ();
		for (int index = 0; index < randomMax; index++) 
		{
			cardRandomPool.Add(BattleConfigs.symbolIDList[index]);		
		}
	}

	public void RemoveExistSymbol()
	{
		// List.Remove drops only the first matching ID, so duplicate IDs in the pool each need a
		// matching symbol.
		foreach (GameObject symbolGO in symbolList) 
		{
			int symboldID = symbolGO.GetComponent<Symbol>().symbolID;
			cardRandomPool.Remove(symboldID);		
		}
	}
    #endregion

    List<GameObject> symbolBackupList = new List<GameObject>();
    /// <summary>
    /// Symbols are not destroyed. They stay children of this card in the backup list until
    /// GenerateSymbolGOByID hands them out again.
    /// </summary>
    public void ResetCard()
    {
        foreach (GameObject symbolGO in this.symbolList)
        {
            symbolGO.GetComponent<Symbol>().DestroyHint();
            symbolBackupList.Add(symbolGO);
        }
        this.symbolList.Clear();
    }

	public GameObject GetShadow()
	{
		return this.gameObjShadow;
	}

    public void SetupSortingOrder(string cardSortingLayer, string symbolSortingLayer, string vfxSortingLayer)
    {
        // Set card sorting order
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer renderer in renderers)
        {
            renderer.sortingLayerID = SortingLayer.NameToID(cardSortingLayer);
            renderer.sortingLayerName = cardSortingLayer;
        }

        // Set VFX sorting order
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem particle in particles)
        {
            // Each particle system needs a Renderer on the same object, or GetComponent returns
            // nothing here.
            particle.GetComponent<Renderer>().sortingLayerID = SortingLayer.NameToID(vfxSortingLayer);
            particle.GetComponent<Renderer>().sortingLayerName = vfxSortingLayer;
        }

        sortingLayer = symbolSortingLayer;
        this.vfxSortingLayer = vfxSortingLayer;

        // Set sorting order for every symbol
        foreach (GameObject symbol in symbolList)
            symbol.GetComponent<Symbol>().SetupSortingLayer(symbolSortingLayer, vfxSortingLayer);
    }
}
