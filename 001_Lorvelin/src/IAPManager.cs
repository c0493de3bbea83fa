/*
 * Connects Unity IAP to a PlayFab-backed shop for consumable currency packs. InitializePurchasing
 * builds the product list from PlayFab store items and their catalog custom data, and Unity
 * Purchasing answers through OnInitialized or OnInitializeFailed. After a purchase,
 * ProcessPurchase starts a platform-specific PlayFab receipt validation coroutine. On success that
 * coroutine logs analytics and an Adjust revenue event, then ConsumeProduct reloads the inventory,
 * copies currency balances into the local profile and consumes the granted inventory item. The
 * static store controller and extension provider are shared state: until OnInitialized sets them,
 * buying and restoring only log and return.
 */
using UnityEngine.Purchasing;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;
using System;
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;
using Lorvelin.Net;
using UnityEngine;
using System.Text;


/// <summary>
/// Acts as the singleton store listener, so Unity IAP calls back into this instance for
/// initialization results, purchases and failures.
/// </summary>
public class IAPManager : MonoSingleton<IAPManager>,IStoreListener
{

	
	/// <summary>
	/// Set only in OnInitialized; IsInitialized also needs m_StoreExtensionProvider to be set.
	/// </summary>
	public static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;
    CrossPlatformValidator validator;

	/// <summary>
	/// These three values are the lowercased names of the ProductType members Consumable,
	/// NonConsumable and Subscription, so ProcessPurchase can match them against
	/// definition.type.ToString().ToLower().
	/// </summary>
	public static string kProductIDConsumable = "consumable";
	public static string kProductIDNonConsumable =  "nonconsumable";
    public static string kProductIDSubscription = "subscription";
    /// <summary>
    /// Maps each Unity product id, which is the PlayFab ItemId, to its Product. OnInitialized fills
    /// it once the store has loaded prices.
    /// </summary>
    public Dictionary<string, Product> m_productDic = new Dictionary<string, Product>();

	
	#region 初始化IAPID


	/// <summary>
	/// Registers one consumable product for each PlayFab store item that has a catalog entry for
	/// this platform, then starts Unity Purchasing. The outcome arrives later in OnInitialized or
	/// OnInitializeFailed, not in this call.
	/// </summary>
	public void InitializePurchasing (List<StoreItem> GemListFromPF)
	{
        MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");

        Debugger.Log("InitializePurchasing");

        // When the store is already up, the price-update event is raised again so listeners can
        // re-read localized prices without a second initialization.
        if (IsInitialized ()) {
			EventDispatcher.Instance.DispatchEvent ("UpDataIAPPrice", string.Empty);
			return;
		}

		var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		
		Debugger.Log(string.Format("InitializePurchasing gem list count {0}", GemListFromPF == null ? -1 : GemListFromPF.Count));

		// Android reads the Google catalog dictionary and every other platform reads the Apple
		// one. The custom data keys read below follow the same split.
		Dictionary<string, CatalogItem> appleCatalogItemDic;
		if (Application.platform == RuntimePlatform.Android) {
			appleCatalogItemDic = MonoSingleton<ShopDataManager>.instance.gooaleCatalogItemDic;
		} else {
			appleCatalogItemDic = MonoSingleton<ShopDataManager>.instance.appleCatalogItemDic;
		}


		// A store item with no catalog entry in the chosen dictionary is skipped and never becomes
		// a purchasable product.
		for (int i = 0; i < GemListFromPF.Count; i++) {
			StoreItem storeItem = GemListFromPF[i];

			Debugger.Log(string.Format("storeItem {0} = {1}", storeItem == null ? -1 : i, storeItem.ItemId));
			CatalogItem catalogItem = null;
			if (appleCatalogItemDic.TryGetValue (storeItem.ItemId, out catalogItem)) {
				Debugger.Log("catalogItem.RealCurrencyPrices =" + catalogItem.RealCurrencyPrices);
				if (catalogItem.CustomData != null) {
					Debugger.Log ("catalogItem.CustomData::" + catalogItem.CustomData);
				} else {
					Debugger.Log ("catalogItem.CustomData == null");
				}
				// CustomData is parsed as a JSON object that carries the store-specific product id
				// under google_productId or apple_productId.
				JsonData dataQnaire = JsonMapper.ToObject (catalogItem.CustomData);
				string gitRatio = (string)dataQnaire ["GitRatio"];
				if (Application.platform == RuntimePlatform.Android) {
					string google_productId = (string)dataQnaire ["google_productId"];
					Debugger.Log (string.Format ("storeItem.ItemId={0}\n", storeItem.ItemId));
					Debugger.Log (string.Format ("google_productId={0}\n", google_productId));
					// The Unity product id is the PlayFab ItemId, and IDs maps it to the Google
					// Play product id. This is how a store purchase is later traced back to the
					// PlayFab item.
					builder.AddProduct (storeItem.ItemId, ProductType.Consumable, new IDs () {
						{ google_productId, GooglePlay.Name },
					});

				} else {
					string apple_productId = (string)dataQnaire ["apple_productId"];
					Debugger.Log (string.Format ("storeItem.ItemId={0}\n", storeItem.ItemId));
					Debugger.Log (string.Format ("google_productId={0}\n", apple_productId));
					string apple_tier = (string)dataQnaire ["apple_tier"];
					// Same mapping as on Android, but the PlayFab ItemId is bound to the App Store
					// product id.
					builder.AddProduct (storeItem.ItemId, ProductType.Consumable, new IDs () { 
						{ apple_productId, AppleAppStore.Name },
					});
				}
			} 
		}
		
		Debugger.Log("UnityPurchasing::Initialize");
		// Starts asynchronously and reports back through this object's IStoreListener methods.
		UnityPurchasing.Initialize (this, builder);

    }

    /// <summary>
    /// Stores the controller and extensions, indexes the products and announces that localized
    /// prices are ready.
    /// </summary>
    public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		Debugger.Log ("OnInitialized: PASS");
		m_StoreController = controller;
		// Dictionary.Add throws if an id is already present, so this loop expects m_productDic to
		// be empty on entry.
		foreach (Product p in m_StoreController.products.all) {
			m_productDic.Add (p.definition.id, p);
		}
		m_StoreExtensionProvider = extensions;
		// Raised after the dictionary is filled, so listeners can look up prices by product id.
		EventDispatcher.Instance.DispatchEvent ("UpDataIAPPrice", string.Empty);

	}
	
	/// <summary>
	/// Only the loading screen is hidden. The static store fields stay null, so later purchases
	/// take the not-initialized path.
	/// </summary>
	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Debugger.Log ("OnInitializeFailed: " + error);
        MonoSingleton<LoadingManager>.instance.HideLoading();
	}
	
	/// <summary>
	/// Both references must be set, since buying needs the controller and restoring needs the
	/// extensions.
	/// </summary>
	private bool IsInitialized ()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
	#endregion
	#region 购物



	string _currentProductID;



	/// <summary>
	/// Starts a store purchase for a Unity product id, which is a PlayFab ItemId. The result comes
	/// back through ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public void BuyProductID (string productId)
	{

        // The loading overlay is shown before any checks. ValidateGooglePlayPurchase,
        // ValidateIOSPurchase, ConsumeProduct and OnPurchaseFailed hide it again.
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");

        _currentProductID = productId;

		Debugger.Log("IAPManager::BuyProductID");

        if (IsInitialized ()) {	
            
			Product product = m_StoreController.products.WithID (productId);
			// WithID returns null for an id that was not registered during initialization.
			// availableToPurchase is false for products the store did not confirm.
			if (product != null && product.availableToPurchase) {
				Debugger.Log (string.Format ("[Lorvelin] Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase (product);
			}
			else {
				Debugger.Log("[Lorvelin] BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		else {
			Debugger.Log ("[Lorvelin] BuyProductID FAIL. Not initialized.");
		}
	}


	
	
	/// <summary>
	/// Asks the Apple store to replay earlier transactions. Each restored purchase is delivered
	/// again through ProcessPurchase.
	/// </summary>
	public void RestorePurchases()
	{
		Debugger.Log("IAPManager::RestorePurchases");
		if (!IsInitialized ()) {
			Debugger.Log("[Lorvelin] RestorePurchases FAIL. Not initialized.");
			
			return;
		}
		
		// Restoring is attempted only on iOS and macOS players, because only they get the
		// IAppleExtensions call here. Other platforms just log.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
		    Application.platform == RuntimePlatform.OSXPlayer) {
			Debugger.Log("[Lorvelin] RestorePurchases started ...");
			
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// The callback reports only whether the restore request itself finished, not which
			// products it returned.
			apple.RestoreTransactions((result) => {
				Debugger.Log("[Lorvelin] RestorePurchases continuing: " + result +". If no further messages, no purchases available to restore.");
				
			});
		} else {
			Debugger.Log("[Lorvelin] RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}


	
	/// <summary>
	/// Unity IAP calls this for each new or restored purchase. Consumables on Android, iOS and
	/// macOS start a validation coroutine, and every path returns Complete.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Debugger.Log("ProcessPurchase");
		// Builds one diagnostic block for the log. The receipt is written through Redact, so only
		// its length appears.
		if (args != null && args.purchasedProduct != null) {
			Product product = args.purchasedProduct;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendFormat ("product.availableToPurchase: {0}\n", product.availableToPurchase);
			sb.AppendFormat ("product.definition.id: {0}\n", product.definition.id);
			sb.AppendFormat ("product.definition.storeSpecificId: {0}\n", product.definition.storeSpecificId);
			sb.AppendFormat ("product.definition.type: {0}\n", product.definition.type);
			sb.AppendFormat ("product.hasReceipt: {0}\n", product.hasReceipt);
			sb.AppendFormat ("product.receipt: {0}\n", Redact (product.receipt));
			sb.AppendFormat ("product.transactionID: {0}\n", product.transactionID != null ? product.transactionID : "null");
			if (product.metadata != null) {
				sb.AppendFormat ("product.metadata.localizedTitle: {0}\n", product.metadata.localizedTitle);
				sb.AppendFormat ("product.metadata.isoCurrencyCode: {0}\n", product.metadata.isoCurrencyCode);
				sb.AppendFormat ("product.metadata.localizedDescription: {0}\n", product.metadata.localizedDescription);
				sb.AppendFormat ("product.metadata.localizedPrice: {0}\n", product.metadata.localizedPrice);
				sb.AppendFormat ("product.metadata.localizedPriceString: {0}\n", product.metadata.localizedPriceString);
			}
			Debugger.Log(sb.ToString());
		}
		
		// Checks the product type by lowercasing the enum name. For example,
		// ProductType.Consumable becomes "consumable" and matches kProductIDConsumable.
		if (String.Equals (args.purchasedProduct.definition.type.ToString ().ToLower (), kProductIDConsumable, StringComparison.Ordinal)) {
			Debugger.Log(string.Format ("[Lorvelin] ProcessPurchase: PASS. Product: '{0}' '{1}'", args.purchasedProduct.definition.id, kProductIDConsumable));


			// On any other platform, such as the editor, a consumable purchase is logged as passed
			// but never validated or consumed.
			if (Application.platform == RuntimePlatform.Android ||
				Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer) {
				try {
					Debugger.Log ("[Lorvelin] Receipt is valid begin");
					if (Application.platform == RuntimePlatform.Android) {
						// The coroutine runs on this MonoBehaviour, so validation continues after
						// ProcessPurchase has returned.
						StartCoroutine (ValidateGooglePlayPurchase(args));
					} else {
						StartCoroutine (ValidateIOSPurchase(args));
					}

				} catch (IAPSecurityException) {
				Debug.Log ("[Lorvelin] Invalid receipt, not unlocking content");
					return PurchaseProcessingResult.Complete;
				}
			}	
		} else if (String.Equals (args.purchasedProduct.definition.type.ToString ().ToLower (), kProductIDNonConsumable, StringComparison.Ordinal)) {
			Debug.Log (string.Format ("[Lorvelin] ProcessPurchase: PASS. Product: '{0}' '{1}'", args.purchasedProduct.definition.id, kProductIDNonConsumable));
		} else if (String.Equals (args.purchasedProduct.definition.type.ToString ().ToLower (), kProductIDSubscription, StringComparison.Ordinal)) {
			Debugger.Log (string.Format ("[Lorvelin] ProcessPurchase: PASS. Product: '{0}' '{1}'", args.purchasedProduct.definition.id, kProductIDSubscription));
		} else {
			Debugger.Log (string.Format ("[Lorvelin] ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}
		
		// Complete is returned right away, before the validation coroutine finishes, so Unity IAP
		// does not wait for the PlayFab result.
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Replaces a string with its length for logging. For example, a 1200-character receipt becomes
	/// "&lt;1200 chars&gt;" and null becomes "null".
	/// </summary>
	static string Redact(string value)
	{
		return value == null ? "null" : string.Format("<{0} chars>", value.Length);
	}

	/// <summary>
	/// Credits the virtual currencies bundled with a catalog item directly, with no receipt check.
	/// It reads the catalog, finds the item and adds each bundled currency one at a time.
	/// </summary>
	IEnumerator AddItemWithoutValidate(string itemId)
	{
		Debugger.Log (string.Format("Begin AddItem {0}", itemId ?? "null"));
		Debugger.Log (string.Format("Begin get catalog items"));

		// Starting the AsyncResult as a nested coroutine pauses this one until the catalog request
		// has finished.
		AsyncResult<GetCatalogItemsParameter, GetCatalogItemsResults, NetError> catalogResult = MonoSingleton<NetworkManager>.instance.SendMessage<IGetCatalogItemsAPI, GetCatalogItemsParameter, GetCatalogItemsResults>(new GetCatalogItemsParameter());
		yield return StartCoroutine(catalogResult);
		List<CatalogItem> catalogItems = catalogResult.result.Catalog;
		if(catalogItems == null)
		{
			Debugger.Log("Catalog Items is null");
			yield break;
		}

		// The item must exist and have a Bundle. Without a Bundle there are no currency amounts to
		// add.
		CatalogItem catalogItem = catalogItems.Find(o => o.ItemId == itemId);
		if(catalogItem == null || catalogItem.Bundle == null)
		{
			Debugger.Log(string.Format("Item {0} not found in catalog items", itemId));
			yield break;
		}

		AddUserVirtualCurrencyRequest auRequest = null;
		PlayFabError auError = null;
		ModifyUserVirtualCurrencyResult auResult = null;
		List<ItemInfo> items = new List<ItemInfo>();

		// Each bundled currency becomes its own AddUserVirtualCurrency call. The three locals are
		// reset first so the wait loop below sees only this call's outcome.
		foreach (KeyValuePair<string, uint> pair in catalogItem.Bundle.BundledVirtualCurrencies)
		{
			auRequest = null;
			auResult = null;
			auError = null;

			auRequest = new AddUserVirtualCurrencyRequest();
			auRequest.VirtualCurrency = pair.Key;
			// The catalog stores amounts as uint, so they are cast to int for the request.
			auRequest.Amount = (int)pair.Value;

			Debugger.Log(string.Format("Begin add {0} x {1}", pair.Key, pair.Value));

			PlayFabClientAPI.AddUserVirtualCurrency(auRequest, r =>
			{
				Debugger.Log(string.Format("Begin add success", new object[0]));
				auResult = r;
			},
			                                        e=>
			                                        {
				Debugger.Log(string.Format("Begin add error {0}", e.ErrorMessage));

				auError = null;

			}, null);

			// Waits one frame at a time until one of the callbacks sets auResult or auError. This
			// turns the callback into sequential steps.
			while(auError == null && auResult == null)
			{
				yield return null;
			}

			Debugger.Log(string.Format("End add {0} x {1}", pair.Key, pair.Value));


			if(auResult != null)
			{
				ItemInfo info = new ItemInfo();
				info.id = pair.Key;
				info.type = ItemTypeUtilty.GetType(info.id);
				// The stored count is the new total balance returned by PlayFab, not the amount
				// just added.
				info.count = auResult.Balance;
				items.Add(info);
			}
		}

		// Only currencies whose add succeeded are written into the profile, and the profile is
		// then saved.
		UserProfileManager.instance.UpdateItems(items);
		UserProfileManager.instance.Save();
	}

	/// <summary>
	/// Sends the Google Play receipt JSON and signature to PlayFab for validation. On success it
	/// records analytics and consumes the granted item. On error it hides the loading overlay and
	/// shows the failure hint.
	/// </summary>
	IEnumerator ValidateGooglePlayPurchase(PurchaseEventArgs args)
	{
		Debugger.Log("[Lorvelin] =========ValidateGooglePlayPurchase begin===========");

		Product product = args.purchasedProduct;

		Debugger.Log(string.Format("Product is valid {0}", product == null ? false : true));

		Hashtable receipt = null;
		// The Unity IAP receipt is a JSON object whose Payload field holds another JSON string.
		// That inner string carries the purchase "json" and its "signature".
		if (product.hasReceipt && !string.IsNullOrEmpty(product.receipt))
		{
			Debugger.Log(string.Format("hasReceipt {0}", true));

			receipt = JSON.JsonDecode (product.receipt) as Hashtable;
		}

		string signature = string.Empty;
		string receiptjson = string.Empty;

		// If any key is missing, the matching field stays an empty string and is still sent to
		// PlayFab.
		if (receipt != null && receipt.ContainsKey("Payload"))
		{
			Debugger.Log("Find key PayLoad");

			string payloadjson = (string)receipt["Payload"];

			Hashtable payload = JSON.JsonDecode(payloadjson) as Hashtable;

			Debugger.Log(string.Format("PayLoad Hashtable {0}", payload == null ? false : true));

			if (payload != null && payload.ContainsKey("signature"))
			{
				Debugger.Log("Find key signature");

				signature = (string)payload["signature"];

				Debugger.Log(string.Format("signature: {0}", Redact(signature)));
			}

			if (payload != null && payload.ContainsKey("json"))
			{
				Debugger.Log("Find key json");

				receiptjson = (string)payload["json"];

				Debugger.Log(string.Format("json: {0}", Redact(receiptjson)));
			}
		}

		Debugger.Log(string.Format(">>Signature = \n{0}", Redact(signature)));
		Debugger.Log(string.Format(">>Receiptjson = \n{0}", Redact(receiptjson)));

		ValidateGooglePlayPurchaseRequest validateGoogleRequest = new ValidateGooglePlayPurchaseRequest();
		validateGoogleRequest.ReceiptJson = receiptjson;			
		validateGoogleRequest.Signature = signature;
		// The price is sent in hundredths of the currency unit. For example, a localizedPrice of
		// 4.99 becomes 499.
		validateGoogleRequest.PurchasePrice = (uint)(args.purchasedProduct.metadata.localizedPrice * 100);
		validateGoogleRequest.CurrencyCode = args.purchasedProduct.metadata.isoCurrencyCode;

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendFormat ("ReceiptJson: {0}\n", Redact(receiptjson));
		sb.AppendFormat ("Signature: {0}\n", Redact(signature));
		// The logged price is truncated to whole units, so 4.99 logs as 4 even though 499 is sent.
		sb.AppendFormat ("PurchasePrice: {0}\n", (uint)args.purchasedProduct.metadata.localizedPrice);
		sb.AppendFormat ("CurrencyCode: {0}\n", args.purchasedProduct.metadata.isoCurrencyCode);
		Debugger.Log ("[Lorvelin] request para::"+sb.ToString());
		ValidateGooglePlayPurchaseResult validateGoogleResult = null;
		PlayFabError error = null;
		PlayFabClientAPI.ValidateGooglePlayPurchase(validateGoogleRequest, 
												r=>
		                                            {
														Debugger.Log("[Lorvelin] =========ValidateGooglePlayPurchase success===========");

														MonoSingleton<AnalyticsLogger>.instance.LogShopItemFocus (
														MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId,
														"CLICK_CURRENCY",
														args.purchasedProduct.definition.storeSpecificId,
														(float)args.purchasedProduct.metadata.localizedPrice,
														MonoSingleton<AnalyticsLogger>.instance.GetUSDPrice((float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode),
														1,
														args.purchasedProduct.metadata.isoCurrencyCode,
														MonoSingleton<AnalyticsLogger>.instance.GetUSDPrice((float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode),
														true,
														true,
														true,
														true,
														false);

														
														// Reports the purchase to Adjust with the local
														// price and ISO currency code as revenue.
														com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_PURCHASE_EVENT_TOKEN");
														adjustEvent.setRevenue((double)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode);
														com.adjust.sdk.Adjust.trackEvent(adjustEvent);

			                                            validateGoogleResult = r;
															
														// Consumption starts only after PlayFab has accepted
														// the receipt, which is when the purchase shows up
														// in the PlayFab inventory.
														StartCoroutine(ConsumeProduct(product));
					                                                      
		                                              },
		                                               e=>
		                                               {
															// On a validation error the overlay is hidden here,
															// because ConsumeProduct, which would otherwise hide
															// it, is not started.
															error = e;
															Debugger.Log("[Lorvelin] =========ValidateGooglePlayPurchase error" + error.ToString());

															MonoSingleton<LoadingManager>.instance.HideLoading();
															MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_GEMSFAIL"), 2.0f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f, false);
		                                               },
													    null);

		// Keeps the coroutine alive until one of the two callbacks has stored its result.
		while(validateGoogleResult == null && error == null)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Refreshes the local profile from the server inventory, then consumes the whole stack of the
	/// inventory item whose id matches the product's store-specific id. The loading overlay is
	/// hidden only after a consume step has been reached.
	/// </summary>
	IEnumerator ConsumeProduct(Product product)
	{
		Debugger.Log (string.Format("Consume Product {0}", product == null ? "Null" : "Not Null"));

		if(product == null)
		{
			yield break;
		}

		Debugger.Log(string.Format("Begin update inventory"));
		// GetInventory returns both the currency balances and the inventory items that are read
		// below.
		IGetInventoryAPI giApi = NetAPI.GetAPI<IGetInventoryAPI>();
		GetInventoryParameter giParam = new GetInventoryParameter();

		AsyncResult<GetInventoryParameter, GetInventoryResult, NetError> giResult = giApi.Execute(giParam);
		yield return StartCoroutine(giResult);
		Debugger.Log(string.Format("End update inventory"));

		if(giResult.hasError)
		{
			Debugger.Log(string.Format("<color=red>Get user inventory failed with error {0}</color>", giResult.error.message));
			yield break;
		}

		List<ItemInfo> items = new List<ItemInfo>();
		ItemInfo item = null;

		// A null balance is skipped. The ?? -1 fallback together with the count >= 0 check keeps
		// negative values out of the profile update.
		if(giResult.result.gem != null)
		{
			item = new ItemInfo();
			item.id = "HC";
			item.type = ItemType.Gem;
			item.count = giResult.result.gem ?? -1;

			if(item.count >= 0)
			{			
				items.Add(item);
			}
		}

		if(giResult.result.gold != null)
		{
			item = new ItemInfo();
			item.id = "SC";
			item.type = ItemType.Gold;
			item.count = giResult.result.gold ?? -1;

			if(item.count >= 0)
			{			
				items.Add(item);
			}
		}

		if(giResult.result.onlineEnergy != null)
		{
			item = new ItemInfo();
			item.id = "OE";
			item.type = ItemType.OnlineEnergy;
			item.count = giResult.result.onlineEnergy ?? -1;

			if(item.count >= 0)
			{
				items.Add(item);
			}
		}

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for(int i = 0; i < items.Count; i++)
		{
			sb.AppendFormat("{0} x {1}", items[i].id, items[i].count);

		}
		Debugger.Log(sb.ToString());
		Debugger.Log(string.Format("Before Gem: {0}", UserProfile.current.gameInfo.gem));

		UserProfileManager.instance.UpdateItems(items);
		UserProfileManager.instance.Save();
		Debugger.Log(string.Format("After Gem: {0}", UserProfile.current.gameInfo.gem));

		InventoryItem targetItem = null;
		
		// Find item in inventory items
		foreach(var pair in giResult.result.inventoryItems)
		{
			// The loop does not break, so if several entries match, the last one found is kept.
			if(pair.Value.id == product.definition.storeSpecificId)
			{
				targetItem = pair.Value;
			}
		}
		
		// If the item is missing or has a zero count there is nothing to consume, and the method
		// stops after the profile update.
		if(targetItem == null || targetItem.count == 0)
		{
			Debugger.Log("target item not found");
			yield break;
		}	

		Debugger.Log(string.Format("Begin ConsumeItem", new object[0]));

		// The consume request takes the item's uid, id and full count, so the whole stack is used
		// up in one call.
		IConsumeItemAPI ciApi = NetAPI.GetAPI<IConsumeItemAPI>();
		ConsumeItemParameter ciParam = new ConsumeItemParameter();
		ciParam.uid = targetItem.uid;
		ciParam.id = targetItem.id;
		ciParam.count = targetItem.count;
		
		AsyncResult<ConsumeItemParameter, Lorvelin.Net.ConsumeItemResult, NetError> ciResult = ciApi.Execute(ciParam);
		yield return StartCoroutine(ciResult);

		// On failure the currency balances already saved above stay in place. Only the overlay and
		// the failure hint are handled here.
		if(ciResult.hasError)
		{
			MonoSingleton<LoadingManager>.instance.HideLoading();

			MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_GEMSFAIL"), 2.0f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f, false);

			Debugger.Log(string.Format("<color=red>consume item failed! with error {0}</color>", ciResult.error.message));
			yield break;
		}

		// The item returned by the consume call replaces the local inventory entry, and the
		// profile is then saved.
		UserProfileManager.instance.UpdateInventory(new List<InventoryItem>() { ciResult.result.item });
		UserProfileManager.instance.Save();


		Debug.Log(string.Format("<color=green>consume item success!</color>", new object[0]));

        MonoSingleton<LoadingManager>.instance.HideLoading();

        Debugger.Log(string.Format("End ConsumeItem", new object[0]));

	}


	
	/// <summary>
	/// Sends the App Store receipt from the Unity IAP Payload field to PlayFab. On success or error
	/// it follows the same steps as the Google path.
	/// </summary>
	IEnumerator ValidateIOSPurchase(PurchaseEventArgs args)
	{
		Debugger.Log("[Lorvelin] =========ValidateIOSPurchase begin===========");
		
		ValidateIOSReceiptRequest validateIOSRequest = new ValidateIOSReceiptRequest ();

		Product product = args.purchasedProduct;

		// Without a receipt, or with a receipt missing Payload, ReceiptData is sent as an empty
		// string.
		Hashtable receipt = null;
		if (product.hasReceipt && !string.IsNullOrEmpty(product.receipt))
		{
			Debugger.Log(string.Format("hasReceipt {0}", true));
			
			receipt = JSON.JsonDecode (product.receipt) as Hashtable;
		}

		string payloadjson = string.Empty;



		if (receipt != null && receipt.ContainsKey("Payload"))
		{
			Debugger.Log("Find key PayLoad");
			
			payloadjson = (string)receipt["Payload"];
		
		}

		Debugger.Log("****payloadjson =" + Redact(payloadjson));
		validateIOSRequest.ReceiptData = payloadjson;

		// The price is sent in hundredths as an int. For example, 0.99 becomes 99.
		validateIOSRequest.PurchasePrice = (int)(args.purchasedProduct.metadata.localizedPrice * 100);
		validateIOSRequest.CurrencyCode = args.purchasedProduct.metadata.isoCurrencyCode;

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendFormat ("ReceiptJson: {0}\n", Redact(args.purchasedProduct.receipt));
		// The logged price is truncated to whole units, so 0.99 logs as 0.
		sb.AppendFormat ("PurchasePrice: {0}\n", (int)args.purchasedProduct.metadata.localizedPrice);
		sb.AppendFormat ("CurrencyCode: {0}\n", args.purchasedProduct.metadata.isoCurrencyCode);
		Debugger.Log ("[Lorvelin] request para::"+sb.ToString());

		ValidateIOSReceiptResult validateIOSResult = null;
		PlayFabError error = null;
			
		// On success this logs analytics and Adjust revenue, then starts ConsumeProduct. On error
		// it hides the overlay and shows the failure hint.
		PlayFabClientAPI.ValidateIOSReceipt(validateIOSRequest, 
		                                             r=>
		{
				MonoSingleton<AnalyticsLogger>.instance.LogShopItemFocus (
				MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId,
				"CLICK_CURRENCY",
				args.purchasedProduct.definition.storeSpecificId,
				(float)args.purchasedProduct.metadata.localizedPrice,
				MonoSingleton<AnalyticsLogger>.instance.GetUSDPrice((float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode),
				1,
				args.purchasedProduct.metadata.isoCurrencyCode,
				(float)args.purchasedProduct.metadata.localizedPrice,
				true,
				true,
				true,
				true,
				false);
				




				com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_PURCHASE_EVENT_TOKEN");
				adjustEvent.setRevenue((double)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode);
				com.adjust.sdk.Adjust.trackEvent(adjustEvent);


				Debugger.Log("=========ValidateIOSPurchase ===========");

				validateIOSResult = r;

				StartCoroutine(ConsumeProduct(product));
				
				
		},
		                                              e=>
		                                              {
			Debugger.Log("=========ValidateIOSPurchase error===========");
			error = e;
			Debugger.Log("error.ErrorMessage" + e.ToString());
			MonoSingleton<LoadingManager>.instance.HideLoading();
			            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_GEMSFAIL"), 2.0f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f, false);
		},
		                                              null);
		// Polls each frame until a callback has set the result or the error.
		while(validateIOSResult == null && error == null)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Called by Unity IAP when a purchase is cancelled or fails. It logs the reason, hides the
	/// overlay started by BuyProductID and shows the failure hint.
	/// </summary>
	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
	{
		Debugger.Log (string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        MonoSingleton<LoadingManager>.instance.HideLoading();
        MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_GEMSFAIL"), 2.0f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f, false);
    }
	#endregion
}
