/*
 * Runs the shop screen. Awake subscribes to the "UpDataIAPPrice" event, and OnEnable loads gem
 * data and starts store initialization through InitIAP. When the event arrives, UpdateIAPPrice
 * builds the box, gem and gold rows once and then writes store prices into the gem rows it kept.
 * OnEnable hides result dialogs and the main menu while the shop is open; OnDisable and
 * OnClickBack restore them according to which screens remain on the UIContextManager stack.
 * OnPurchseFinish handles the purchase result: it logs analytics, shows a toast, or opens the
 * box-opening scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing.Security;
using System;
using System.Text;
using System.Linq;

public class UISceneShop : UIViewControlBase
{
	[SerializeField] [Header("Center")]
	private ScrollRect _scrollRect;
	[SerializeField]
	private RectTransform _scrollContent;
	[SerializeField]
	private RectTransform _itemContainer;
	[SerializeField]
	private Transform _boxContainer;
	[SerializeField]
	private Transform _gemContainer;
	[SerializeField]
	private Transform _goldContainer;
	[SerializeField]
	private Transform _goldPart;

	[SerializeField]
	private RectTransform _boxContainerBG;
	[SerializeField]
	private RectTransform _gemContainerBG;
	[SerializeField]
	private RectTransform _goldContainerBG;

	[SerializeField]
	private Button _btnBack;
	[SerializeField]
	private GameObject _boxOpenPage;

	/// <summary>
	/// Resource names passed to Resources.Load, so each prefab must sit under a Resources folder
	/// with exactly this name.
	/// </summary>
	private string _boxItemPrefab = "UIControlBoxItem";
	private string _gemItemPrefab = "UIControlGemItem";
	private string _goldItemPrefab = "UIControlGoldItem";

	private List<ShopItem> shopItems = new List<ShopItem>();

	//all child w/ h add height
	private int _addOneLineHeight = 460;

	//gem item list
	private Dictionary<string,UIControlGemItem> _dicGemItems = new Dictionary<string, UIControlGemItem>();

	/// <summary>
	/// Set the first time UpdateIAPPrice runs, so later price events only refresh prices and do not
	/// create a second set of rows.
	/// </summary>
	private bool _itemsGenerated = false;

	public static event Callback onRefreshUserInfo;

	/// <summary>
	/// Hides the base Awake with new, so the base version is not run from here; the listener added
	/// here is removed in OnDestroy.
	/// </summary>
	new void Awake()
	{
		shopItems.AddRange(MonoSingleton<ShopDataManager>.instance.GemList);
		shopItems.AddRange(MonoSingleton<ShopDataManager>.instance.GoldList);
		shopItems.AddRange(MonoSingleton<ShopDataManager>.instance.BoxList);
		
		EventDispatcher.Instance.RegistEventListener("UpDataIAPPrice", UpdateIAPPrice);
	}

	void Start()
	{
		Debugger.Log("UISceneShop::Start");
		_btnBack.onClick.AddListener(OnClickBack);
	}

	void OnGUI()
	{  
	}

	void OnEnable()
	{
		Debugger.Log("UISceneShop::OnEnable");
		// The main menu is hidden while the shop shows; OnClickBack turns it back on only when no
		// other screen that covers it is still stacked.
		MonoSingleton<GameManager>.instance.uisceneMainMenu.SetActive(false);
		MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.SetActive(true);
		//generate iap item
		MonoSingleton<ShopDataManager>.instance.LoadGemData(InitIAP);

		// When the shop was opened from the buy-energy dialog, any result dialog still shown is
		// hidden so it does not cover the shop; OnDisable shows it again.
		if(MonoSingleton<UIContextManager>.instance.TopScreenType==AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY)
		{
			if(UIManagerForBattle.Instance!=null&&UIManagerForBattle.Instance.uiGameResultMenu.gameObject.activeSelf)
			{
				UIManagerForBattle.Instance.uiGameResultMenu.gameObject.SetActive(false);
			}

			if(MonoSingleton<GameManager>.instance.uiDialogDailySoloResult.gameObject.activeSelf)
			{
				MonoSingleton<GameManager>.instance.uiDialogDailySoloResult.gameObject.SetActive(false);
			}
			
			if(MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.gameObject.activeSelf)
			{
				MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.gameObject.SetActive(false);
			}
		}

		if(MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE))
		{
			UIManagerForBattle.Instance.uiGameResultMenu.gameObject.SetActive(false);
		}
	}

	void OnDisable()
	{
		Debugger.Log("UISceneShop::OnDisable");
		// Mirrors OnEnable: each result dialog is shown again only if its own screen type is still
		// in the stack. The fixed player info bar is hidden again for screens that do not use it.
		if(MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY))
		{
			if(MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE)
			   ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_PVE_WIN))
			{
				UIManagerForBattle.Instance.uiGameResultMenu.gameObject.SetActive(true);
				MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.SetActive(false);
			}

			if(MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_EVENT_RESULT))
			{
				MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.SetActive(false);
				MonoSingleton<GameManager>.instance.uiDialogDailySoloResult.gameObject.SetActive(true);
			}

			if(MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_DUEL_WIN)
			   ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_DUEL_LOSE)
			   ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_DUEL_DRAW)
			   ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_DUEL_UNKNOWN))
			{
				// The player info bar stays visible when a duel, story, event or main menu screen
				// is still stacked beneath the duel result.
				if(!MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DUEL)
				   &&!MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.STORY)
				   &&!MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.EVENT)
				   &&!MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.MAIN_MENU))
				{
					MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.SetActive(false);
				}
				MonoSingleton<GameManager>.instance.uiDialogDuelGameResultVC.gameObject.SetActive(true);
			}
		}

		if(MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE))
		{
			UIManagerForBattle.Instance.uiGameResultMenu.gameObject.SetActive(true);
			MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.SetActive(false);
		}
	}

	void OnDestroy()
	{
		EventDispatcher.Instance.RemoveEventListener("UpDataIAPPrice", UpdateIAPPrice);
	}

	void InitIAP()
	{
		Debug.Log("InitIAP Begin");
		Debugger.Log("UISceneShop::InitIAP");
		// Runs as the callback of LoadGemData, so the gem list from the data source is ready
		// before purchasing is set up with it.
		MonoSingleton<IAPManager>.instance.InitializePurchasing(MonoSingleton<ShopDataManager>.instance.GemListFromPF);
	}

	void GenerateShopItems()
	{
		// With exactly three store products the gem area fits in one row fewer. The scroll content
		// and gem background each shrink by _addOneLineHeight (460), and the gold part moves up by
		// the same 460 to close the gap.
		if(IAPManager.m_StoreController.products.all.Length==3)
		{
			_scrollContent.sizeDelta=new Vector2(_scrollContent.sizeDelta.x,_scrollContent.sizeDelta.y-_addOneLineHeight);
			_gemContainerBG.sizeDelta=new Vector2(_gemContainerBG.sizeDelta.x,_gemContainerBG.sizeDelta.y-_addOneLineHeight);
			_goldPart.localPosition=new Vector3(_goldPart.localPosition.x,_goldPart.localPosition.y+_addOneLineHeight,_goldPart.localPosition.z);
		}

		foreach (ShopItem item in MonoSingleton<ShopDataManager>.instance.BoxList)
		{
			GameObject go = Resources.Load<GameObject>(_boxItemPrefab);
			UIControlBoxItem iInstance = GameObject.Instantiate(go).GetComponent<UIControlBoxItem>();
			iInstance.Init(item,this);
			iInstance.GetComponent<RectTransform>().SetParent(_boxContainer, false);
		}

		// Only gems whose id is a known store product get a row. Each row is kept by product id so
		// UpdateIAPPrice can later set its localized price.
		foreach (ShopItem item in MonoSingleton<ShopDataManager>.instance.GemList)
		{
			if(MonoSingleton<IAPManager>.instance.m_productDic.ContainsKey(item.id))
			{
				GameObject go = Resources.Load<GameObject>(_gemItemPrefab);
				UIControlGemItem iInstance = GameObject.Instantiate(go).GetComponent<UIControlGemItem>();
				iInstance.Init(item,this);
				iInstance.GetComponent<RectTransform>().SetParent(_gemContainer, false);

				_dicGemItems[item.id]=iInstance;
			}
		}


		int chapterID=GetCurrentChapterID();
		bool allComplete=IsAllLevelComplete(chapterID,PVEDataManager.instance.chapterList);

		// Gold offers depend on progress. If every level is complete, only items with chapterID -1
		// are shown; otherwise only items whose chapterID equals the current chapter. With current
		// chapter 2 of 5, only items with chapterID 2 appear.
		foreach (ShopItem item in MonoSingleton<ShopDataManager>.instance.GoldList)
		{
			if (allComplete) 
            {
				if (item.chapterID == -1)
                {
					GameObject go = Resources.Load<GameObject>(_goldItemPrefab);
					UIControlGoldItem iInstance = GameObject.Instantiate(go).GetComponent<UIControlGoldItem>();
					iInstance.Init(item, this);
					iInstance.GetComponent<RectTransform>().SetParent(_goldContainer, false);
				}
			} 
			else 
            {
				if (item.chapterID == chapterID)
				{
					GameObject go = Resources.Load<GameObject>(_goldItemPrefab);
					UIControlGoldItem iInstance = GameObject.Instantiate(go).GetComponent<UIControlGoldItem>();
					iInstance.Init(item, this);
					iInstance.GetComponent<RectTransform>().SetParent(_goldContainer, false);
				}
			}

		}
	}

	//shop chapter
	int GetCurrentChapterID()
	{
		// Stays -1 when no chapter has progress recorded, which then matches the
		// chapter-independent gold items only if IsAllLevelComplete also returns true.
		int currentChapterID = -1;
		List<List<BattleData>> chapterList = PVEDataManager.instance.chapterList;
		// The result is the 1-based index of the last chapter before the first locked one. Empty
		// chapters and chapters with no progress entry are skipped without stopping the walk.
		// Example: chapters 1 and 2 unlocked and chapter 3 locked gives 2.
		for (int i = 0; i < chapterList.Count; i++)
		{
			List<BattleData> charpter = chapterList[i];
			
			if (charpter == null || charpter.Count == 0)
			{
				continue;
			}
			// A chapter's lock state is read from the progress entry of its first mission.
			int missionId = charpter[0].missionId;
			
			PVEProgressInfo progressInfo = null;
			if (!UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(missionId, out progressInfo))
			{
				continue;
			}
			
			if (progressInfo.locked)
			{
				break;
			}
			currentChapterID = i + 1;
		}

		return currentChapterID;
	}

	//is complete chapter
	bool IsAllLevelComplete(int currentChapterID,List<List<BattleData>> chapterList)
	{
		// True only when the current chapter is the last one and the last mission of that chapter
		// has at least one star. Example: with 5 chapters, current 5 and starRecord 2 returns
		// true; current 4 returns false at once.
		if (currentChapterID == chapterList.Count)
		{
			List<BattleData> charpter = chapterList[chapterList.Count - 1];
			
			int missionId = charpter[charpter.Count - 1].missionId;
			
			PVEProgressInfo progressInfo = null;
			if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(missionId, out progressInfo))
			{
				if (progressInfo.starRecord > 0)
				{
					return true;
				}
				else
				{
					return false;
				}

			}
			else
			{
				Debug.LogError("NoT get progressInfo");
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Handler for the "UpDataIAPPrice" event. It hides the loading overlay, builds the rows on the
	/// first call, then matches each store product to a gem row by definition id and passes it the
	/// localized price string.
	/// </summary>
	void UpdateIAPPrice(EventBase eb)
	{
		MonoSingleton<LoadingManager>.instance.HideLoading();

		if(!_itemsGenerated)
		{
			_itemsGenerated=true;
			GenerateShopItems();
		}
		//update diff price
		foreach (UnityEngine.Purchasing.Product p in IAPManager.m_StoreController.products.all) 
		{
			UIControlGemItem gemIteme=null;
			
			if(_dicGemItems.TryGetValue(p.definition.id, out gemIteme))
			{
				gemIteme.UpdatePriceByIAPData(p.metadata.localizedPriceString);

			}
		}

	}

	private void OnClickBack()
	{

		AudioManager.Instance.PlaySFX("SFX_Back", 1.0f);

		// The pop comes first, so TopScreenType below is the screen the player returns to and is
		// logged as the navigation target.
		MonoSingleton<UIContextManager>.instance.Pop();

		MonoSingleton<AnalyticsLogger>.instance.LogShopStopEvent(MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId);
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.SHOP, MonoSingleton<UIContextManager>.instance.TopScreenType, AnalyticsLogger.ENavActionType.CLICK_BACK);

		if(MonoSingleton<UIContextManager>.instance.TopScreenType==AnalyticsLogger.EScreenType.MAIN_MENU
		   ||MonoSingleton<UIContextManager>.instance.TopScreenType==AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY)
		{
			// The main menu is shown again only if the return target is the main menu or the
			// buy-energy dialog and none of the listed screens, which draw their own view, is
			// still stacked.
			if(!(MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DUEL)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.EVENT)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.STORY)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE) 
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_PVE_WIN)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.COLLECTION_LORVELIN)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.COLLECTION_POWER)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_DUEL_WIN)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_DUEL_LOSE)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_DUEL_UNKNOWN)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_DUEL_DRAW)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_EVENT_RESULT)
			     ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_DUEL_START_CHALLENGE)
				 ||MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.FRIEND)))
			{
				
				MonoSingleton<GameManager>.instance.uisceneMainMenu.SetActive(true);
			}
		}


		// The shop object is destroyed right away rather than kept hidden, and unused assets are
		// then released. Opening the shop again means building a new instance.
		UnityEngine.Object.DestroyImmediate(gameObject);

		Resources.UnloadUnusedAssets();

		// Returning to a story screen sends "DisplayLorvelinInFooter" with 1 so the footer there
		// is updated.
		if(MonoSingleton<UIContextManager>.instance.TopScreenType==AnalyticsLogger.EScreenType.STORY)
		{
			EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInFooter",1);
		}
	}

	/// <summary>
	/// Purchase result callback. It refreshes user info and hides the loading overlay before the
	/// success check, so both happen for failed purchases too. It also removes itself from
	/// PurchaseManager.onPurchaseShopItemFinish, so it runs once per subscription.
	/// </summary>
	public void OnPurchseFinish(bool success, string message, ShopItem item, List<ItemInfo> items)
	{
		if (onRefreshUserInfo != null)
		{
			onRefreshUserInfo();
		}

		MonoSingleton<LoadingManager>.instance.HideLoading();

		MonoSingleton<PurchaseManager>.instance.onPurchaseShopItemFinish-=OnPurchseFinish;

		if (!success)
		{
			Debug.Log(message);
			return;
		}

		Debug.Log(message);


		// Writes each reward as "id x count" in one green-colored debug line, for example
		// "<color=green> reward:12 x 3 </color>".
		if (items.Count > 0)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<color=green> reward:");
			for (int i = 0; i < items.Count; i++)
			{
				sb.AppendFormat ("{0} x {1} ", items [i].id, items [i].count);
			}
			sb.Append ("</color>");
			Debug.Log (sb.ToString ());
		}

		switch (item.itemType)
		{
			case ShopItem.EItemType.BOX:
				
				
				// The flow id ties the gem-spend and box-gain analytics records together. It joins
				// the time parts without separators, so 9:05:07.123 gives "957123" after the
				// account id.
				string flowId="gem_to_box_"+UserProfile.current.account.id+"_"+System.DateTime.Now.Hour+System.DateTime.Now.Minute+System.DateTime.Now.Second+System.DateTime.Now.Millisecond;

				MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", false, AnalyticsLogger.EContext.SHOP, "gem_inventory", "consume", "not_applicable", string.Empty, "gem",  string.Empty, "gem", item.costNum,flowId);
				MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.SHOP, "shop", "lorvelin_inventory", "not_applicable", string.Empty, "lorvelin", item.id, "box", item.num,flowId);

				// The box-opening scene only opens when rewards were returned. It is placed last
				// under the dialog container so it draws above other dialogs, and item.order is
				// cast to the box type it shows.
				if (items.Count > 0)
				{
					//UISceneOpenBox
					GameObject go = Resources.Load<GameObject>("UISceneOpenBox");
					UISceneOpenBox uiInstance = GameObject.Instantiate(go).GetComponent<UISceneOpenBox>();
					uiInstance.GetComponent<RectTransform>().SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
					uiInstance.GetComponent<RectTransform>().SetAsLastSibling();
					uiInstance.gameObject.SetActive(true);
					uiInstance.Init(items,(UIControlBox.EBoxType)item.order);
				}
				
				break;
			case ShopItem.EItemType.GEM:
				MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.SHOP, "shop", "shop", "not_applicable", string.Empty, "lorvelin", item.id, "gem", item.num,string.Empty);
				//toast
				MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_GETGEMS") ,item.num), 0.8f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.2f, 0.3f, false);
				break;
			case ShopItem.EItemType.GOLD:

				// Same flow-id pattern as the box case, linking the gem spend to the gold gain.
				string flowIdid="gem_to_gold_"+UserProfile.current.account.id+"_"+System.DateTime.Now.Hour+System.DateTime.Now.Minute+System.DateTime.Now.Second+System.DateTime.Now.Millisecond;

				MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", false, AnalyticsLogger.EContext.SHOP, "gem_inventory", "consume", "not_applicable", string.Empty, "gem",  string.Empty, "gem", item.costNum,flowIdid);
				MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.SHOP, "shop", "gold", "not_applicable", string.Empty, "gold", item.id, "gold", item.num,flowIdid);
				//toast
				MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_GETGOLD") ,item.num), 2.0f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f, false);
				break;
		}
	}
}
