/*
 * Runs a shop purchase against the server and reports the outcome through a single event.
 * PurchaseShopItem picks one of three coroutine chains by item type. Each wrapper shows the
 * loading screen, waits for its process coroutine, then hides it. The process coroutines call the
 * network APIs in sequence, and the shared user profile is updated and saved after the steps that
 * succeed. Each chain ends by raising onPurchaseShopItemFinish with a success flag, a localized
 * message, the shop item and the items to display. The box chain also listens for unlock events
 * while the profile takes in the mail attachments.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Lorvelin.Net;

public class PurchaseManager : MonoSingleton<PurchaseManager>
{
    /// <summary>
    /// Arguments are (success, message, shop item, granted items). The item list is null on every
    /// failure path and filled only on success.
    /// </summary>
    public event Callback<bool, string, ShopItem, List<ItemInfo>> onPurchaseShopItemFinish;

    /// <summary>
    /// Returns at once, and the result arrives later through the event. A null item is reported
    /// synchronously, before any coroutine starts.
    /// </summary>
    public void PurchaseShopItem(ShopItem item)
    {
        if (item == null)
        {
            if (onPurchaseShopItemFinish != null)
                onPurchaseShopItemFinish(false, "item is null", item, null);
            return;
        }
        // Gem and box items have their own chains. Every other item type goes through the normal
        // chain, which with the three EItemType values means GOLD.
        if (item.itemType == ShopItem.EItemType.GEM)
        {
            StartCoroutine(StartPurchaseGemItem(item));
        }
        else if (item.itemType == ShopItem.EItemType.BOX)
        {
            StartCoroutine(StartPurchaseBoxItem(item));
        }
        else
        {
            StartCoroutine(StartPurchaseNormalItem(item));
        }
    }

    /// <summary>
    /// The HideLoading after the yield runs once the process coroutine finishes, whether it
    /// completes or stops at a yield break, so the loading screen closes on each of those exits.
    /// </summary>
    IEnumerator StartPurchaseNormalItem(ShopItem item)
    {
        LoadingManager.instance.ShowLoading();
        yield return StartCoroutine(PurchaseNormalItemProcess(item));
        LoadingManager.instance.HideLoading();
    }

    IEnumerator StartPurchaseGemItem(ShopItem item)
    {
        LoadingManager.instance.ShowLoading();
        yield return StartCoroutine(PurchaseGemItemProcess(item));
        LoadingManager.instance.HideLoading();
    }
    IEnumerator StartPurchaseBoxItem(ShopItem item)
    {
        LoadingManager.instance.ShowLoading();
        yield return StartCoroutine(PurchaseBoxItemProcess(item));
        LoadingManager.instance.HideLoading();
    }

    /// <summary>
    /// Makes two server calls: it buys the shop item, then consumes one unit of the first item the
    /// purchase returned. Only then is the reward (dropId, num) added locally. Example: a gold pack
    /// with Num 500 is a GOLD item, so dropId is "SC" and the profile gains an ItemInfo with id
    /// "SC" and count 500.
    /// </summary>
    IEnumerator PurchaseNormalItemProcess(ShopItem shopItem)
    {
        // check enough gem
        if (shopItem.costType == ShopItem.ECostType.GEM)
        {
            // costNum is a float compared against the integer gem balance; for example, a balance
            // of 40 against a cost of 50 stops here.
            if (UserProfile.current.gameInfo.gem < shopItem.costNum)
            {
                if (onPurchaseShopItemFinish != null)
                {
                    onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_NOTENOUGHGEM"), shopItem, null);
                    yield break;
                }
            }
        }

        // purchase item with gem
        PurchaseItemParameter ipParam = new PurchaseItemParameter();
        // For a cash cost the currency field keeps its default value.
        if (shopItem.costType == ShopItem.ECostType.GEM)
        {
            ipParam.currency = ItemType.Gem;
        }
        ipParam.itemId = shopItem.id;
        // The cast truncates toward zero, so a CostNum of 9.99 is sent as 9.
        ipParam.price = (int)shopItem.costNum;
        AsyncResult<PurchaseItemParameter, PurchaseItemResult, NetError> ipResult = NetworkManager.instance.SendMessage<IPurchaseItemAPI, PurchaseItemParameter, PurchaseItemResult>(ipParam);
        yield return StartCoroutine(ipResult);

        // Nothing has been changed locally yet, so on this path the profile still matches its
        // state before the purchase.
        if (ipResult.hasError)
        {
            Debug.Log(string.Format("<color=red>purchase item failed!</color>"));
            if (onPurchaseShopItemFinish != null)
            {
                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_PURCHASE_ITEMFAIL"), shopItem, null);
            }
            yield break;
        }

        if (shopItem.costType == ShopItem.ECostType.GEM)
        {
            // The gem deduction is applied locally only after the server accepted the purchase,
            // and it uses the same truncated price that was sent in the request.
            UserProfileManager.instance.ModifyGem(-(int)shopItem.costNum);
        }
        UserProfileManager.instance.UpdateInventory(ipResult.result.items);
        // Saved here so the bought item and the gem change persist even if the consume step below
        // fails.
        UserProfileManager.instance.Save();

        Debug.Log(string.Format("<color=green>purchase item success!</color>"));

        List<ItemInfo> items = new List<ItemInfo>();
        IConsumeItemAPI ciApi = NetAPI.GetAPI<IConsumeItemAPI>();
        ConsumeItemParameter ciParam = new ConsumeItemParameter();
        // The consume request targets the first entry of the purchase result, so that result must
        // hold at least one item. The uid identifies the specific instance to consume.
        ciParam.uid = ipResult.result.items[0].uid;
        ciParam.id = ipResult.result.items[0].id;
        ciParam.count = 1;
        AsyncResult<ConsumeItemParameter, ConsumeItemResult, NetError> ciResult = ciApi.Execute(ciParam);
        yield return StartCoroutine(ciResult);

        if (ciResult.hasError)
        {
            Debug.Log(string.Format("<color=red>consume item failed!</color>"));
            if (onPurchaseShopItemFinish != null)
            {
                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_PURCHASE_ITEMFAIL"), shopItem, null);
            }
            yield break;            
        }

        // The reward is built from the shop definition, not from the consume response. Its type is
        // derived from the id by ItemTypeUtilty.
        ItemInfo item = new ItemInfo();
        item.id = shopItem.dropId;
        item.count = shopItem.num;
        item.type = ItemTypeUtilty.GetType(item.id);
        items.Add(item);
        UserProfileManager.instance.ModifyItems(items);
        UserProfileManager.instance.Save();

        Debug.Log(string.Format("<color=green>consume item success!</color>"));
        if (onPurchaseShopItemFinish != null)
        {
            // The sound plays only when a listener is subscribed to the event.
            AudioManager.Instance.PlaySFX("SFX_SPEND");
            onPurchaseShopItemFinish(true, LocalizationManager.Get("LOC_PURCHASE_ITEMSUC"), shopItem, items);
        }
    }
    /// <summary>
    /// Requests the shop item's Num as the gem amount; the server's response carries the resulting
    /// gem total.
    /// </summary>
    IEnumerator PurchaseGemItemProcess(ShopItem shopItem)
    {
        List<ItemInfo> items = new List<ItemInfo>();

        PurchaseGemParameter ipParam = new PurchaseGemParameter();
        ipParam.amount = shopItem.num;
        AsyncResult<PurchaseGemParameter, PurchaseGemResult, NetError> ipResult = NetworkManager.instance.SendMessage<IPurchaseGemAPI, PurchaseGemParameter, PurchaseGemResult>(ipParam);
        yield return StartCoroutine(ipResult);

        if (ipResult.hasError)
        {
            Debug.Log(string.Format("<color=red>purchase gem failed!</color>"));
            if (onPurchaseShopItemFinish != null)
            {
                onPurchaseShopItemFinish(false, "item is null", shopItem, null);
            }
            yield break;
        }

        // The returned list holds one ItemInfo with id "HC" (the GEM dropId) and count Num, used
        // for display.
        ItemInfo item = new ItemInfo();
        item.id = shopItem.dropId;
        item.count = shopItem.num;
        item.type = ItemTypeUtilty.GetType(item.id);
        items.Add(item);
        // Overwrites the local balance with the server's total instead of adding Num, so the local
        // value follows the server.
        UserProfile.current.gameInfo.gem = ipResult.result.gem;
        UserProfileManager.instance.Save();
        Debug.Log(string.Format("<color=green>purchase gem success!</color>"));
        if (onPurchaseShopItemFinish != null)
        {
            AudioManager.Instance.PlaySFX("SFX_SPEND");
            onPurchaseShopItemFinish(true, LocalizationManager.Get("LOC_PURCHASE_ITEMSUC"), shopItem, items);
        }
    }

    /// <summary>
    /// Makes four server calls in order: buy the box, open it using the uid and id of the first
    /// purchased item, fetch the attachments of the mail that the open produced, then merge the
    /// returned items and inventory into the profile. A failure at any step raises the event with a
    /// message for that step and stops. Earlier steps stay applied and saved.
    /// </summary>
    IEnumerator PurchaseBoxItemProcess(ShopItem shopItem)
    {
        // check enough gem
        if (shopItem.costType == ShopItem.ECostType.GEM)
        {
            if (UserProfile.current.gameInfo.gem < shopItem.costNum)
            {
                if (onPurchaseShopItemFinish != null)
                {
                    onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_NOTENOUGHGEM"), shopItem, null);
                    yield break;
                }
            }
        }

        // purchase item with gem
        PurchaseItemParameter ipParam = new PurchaseItemParameter();
        if (shopItem.costType == ShopItem.ECostType.GEM)
        {
            ipParam.currency = ItemType.Gem;
        }
        ipParam.itemId = shopItem.id;
        ipParam.price = (int)shopItem.costNum;
        AsyncResult<PurchaseItemParameter, PurchaseItemResult, NetError> ipResult = NetworkManager.instance.SendMessage<IPurchaseItemAPI, PurchaseItemParameter, PurchaseItemResult>(ipParam);
        yield return StartCoroutine(ipResult);

        if (ipResult.hasError)
        {
            Debug.Log(string.Format("<color=red>purchase item failed!</color>"));
            if (onPurchaseShopItemFinish != null)
            {
                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_PURCHASE_ITEMFAIL"), shopItem, null);
            }
            yield break;
        }

        if (shopItem.costType == ShopItem.ECostType.GEM)
        {
            UserProfileManager.instance.ModifyGem(-(int)shopItem.costNum);
        }
        UserProfileManager.instance.UpdateInventory(ipResult.result.items);
        UserProfileManager.instance.Save();
        Debug.Log(string.Format("<color=green>purchase item success!</color>"));

        OpenBoxParameter obParam = new OpenBoxParameter();
        obParam.uid = ipResult.result.items[0].uid;
        obParam.id = ipResult.result.items[0].id;
        AsyncResult<OpenBoxParameter, OpenBoxResult, NetError> obResult = NetworkManager.instance.SendMessage<IOpenBoxAPI, OpenBoxParameter, OpenBoxResult>(obParam);
        yield return StartCoroutine(obResult);

        if (obResult.hasError)
        {
            Debug.Log(string.Format("<color=red>open box failed!</color>"));
            if (onPurchaseShopItemFinish != null)
            {
                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_OPENBOXFAIL"), shopItem, null);
            }
            yield break;
        }
        Debug.Log(string.Format("<color=green>open box success!</color>"));
        List<ItemInfo> items = new List<ItemInfo>();

        GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
        // The open result names one mail, and only its uniqueKey is requested.
        gmaParam.mailIds.Add(obResult.result.mail.uniqueKey);
        AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> gmaResult = NetworkManager.instance.
            SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam);
        yield return StartCoroutine(gmaResult);

        if (gmaResult.hasError)
        {
            if (onPurchaseShopItemFinish != null)
            {
                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_MAILFAIL"), shopItem, null);
            }
            Debug.Log(string.Format("<color=red>get mail attachments failed!</color>"));
            yield break;
        }

        // add items to show
        items.AddRange(obResult.result.mail.attachements);
        // Gold in the attachments response is a total. Subtracting the profile gold, which is
        // still unchanged because UpdateItems runs later, gives the amount gained. Example: a
        // response of 1500 and profile gold of 1200 give 300. If several gold entries come back,
        // the last one wins.
        int goldnum = 0;
        foreach (var item in gmaResult.result.items)
        {
            if (item.type == ItemType.Gold)
            {
                goldnum = item.count - UserProfile.current.gameInfo.gold;
            }
        }
        // delete the [gacha gold] item
        for (var i = items.Count - 1; i >= 0; i--)
        {
            if (items[i].id.ToLower().StartsWith("gacha_gold"))
            {
                items.Remove(items[i]);
                if (goldnum > 0)
                {
                    ItemInfo scItem = new ItemInfo();
                    scItem.id = "SC";
                    scItem.type = ItemType.Gold;
                    scItem.count = goldnum;
                    items.Add(scItem);
                }
            }
        }

        // The listeners are registered around the profile update so that unlock events raised
        // during it are recorded. The yield return null keeps them active for one more frame
        // before they are removed.
        EventDispatcher.Instance.RegistEventListener("LorvelinUnlocked", OnLorvelinUnlocked);
        EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);
        UserProfileManager.instance.UpdateItems(gmaResult.result.items);
        UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
        UserProfileManager.instance.Save();
        yield return null;
        EventDispatcher.Instance.RemoveEventListener("LorvelinUnlocked", OnLorvelinUnlocked);
        EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);

        Debug.Log(string.Format("<color=green>get mail attachments success"));
        if (onPurchaseShopItemFinish != null)
        {
            // The screen type, the analytics log and the sound run only when a listener is
            // subscribed.
            UIContextManager.instance.TopScreenType = AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX;
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_BUY_BOX,
            AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.ENavActionType.PURCHASE_COMPLETE);
            AudioManager.Instance.PlaySFX("SFX_SPEND");
            onPurchaseShopItemFinish(true, LocalizationManager.Get("LOC_PURCHASE_ITEMSUC"), shopItem, items);
        }
    }

    /// <summary>
    /// Casts the event value to string and adds it to the static list once. A repeated unlock of
    /// the same id leaves the list unchanged; OnPowerUnlocked applies the same rule to its own
    /// list.
    /// </summary>
    void OnLorvelinUnlocked(EventBase eb)
    {
        if (!UIDialogNewUnlocked.newDobbles.Contains((string)(eb.eventValue)))
        {
            UIDialogNewUnlocked.newDobbles.Add((string)(eb.eventValue));
        }
    }
    void OnPowerUnlocked(EventBase eb)
    {
        if (!UIDialogNewUnlocked.newPowers.Contains((string)(eb.eventValue)))
        {
            UIDialogNewUnlocked.newPowers.Add((string)(eb.eventValue));
        }
    }
}
