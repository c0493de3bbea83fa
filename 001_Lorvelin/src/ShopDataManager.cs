/*
 * Holds the shop's item definitions, read from XML text assets, and the PlayFab store and catalog
 * entries read from the server. LoadXml fills the box, gem and gold lists and the box match table
 * once, guarded by a flag. Each file is taken from ResourceManager first, and from Resources only
 * when that returns null. LoadGemData chains two coroutines, store items and then catalog items,
 * and calls its callback only after both succeed. When store items are already cached, it calls
 * the callback at once. ShopItem and ShopBoxDetail are the records these loaders produce.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using System.Xml;
using PlayFab.ClientModels;
using Lorvelin.Net;
public class ShopDataManager : MonoSingleton<ShopDataManager>
{
    /// <summary>
    /// These asset names are passed to both ResourceManager and Resources.Load, so they carry no
    /// extension.
    /// </summary>
    private const string SHOP_BOX_XML_FILENAME = "ShopBox";
    private const string SHOP_GEM_XML_FILENAME = "ShopGem";
    private const string SHOP_GOLD_XML_FILENAME = "ShopGold";
    private const string SHOP_BOX_MATCH_XML_FILENAME = "ShopBoxMatch";

    /// <summary>
    /// Only LoadXml sets this flag. The lists are appended to, so a second load without the flag
    /// would duplicate every entry.
    /// </summary>
    private bool initialized = false;

    public List<ShopItem> BoxList = new List<ShopItem>();
    public List<ShopItem> GemList = new List<ShopItem>();
    public List<ShopItem> GoldList = new List<ShopItem>();

    /// <summary>
    /// Keyed first by shop ID, then by chapter ID, and built by ParseShopBoxMatchXML.
    /// </summary>
    public Dictionary<string, Dictionary<int, ShopBoxDetail>> ShopBoxMatch = new Dictionary<string, Dictionary<int, ShopBoxDetail>>();
    /// <summary>
    /// Holds only store items whose ItemId contains the fixed prefix checked in
    /// LoadStoreItemsFromServer. A non-empty list makes LoadGemData skip the network.
    /// </summary>
    public List<StoreItem> GemListFromPF = new List<StoreItem>();

    /// <summary>
    /// Maps ItemId to catalog entry for items whose CustomData contains apple_productId. The next
    /// field does the same for google_productId, and one item can appear in both.
    /// </summary>
    public Dictionary<string, CatalogItem> appleCatalogItemDic = new Dictionary<string, CatalogItem>();
    public Dictionary<string, CatalogItem> gooaleCatalogItemDic = new Dictionary<string, CatalogItem>();

    /// <summary>
    /// Returns the boxId of the chapter-1 entry for a shop id, or an empty string when either
    /// lookup misses. Example: with entries for "box_a" at chapters 1 and 2, GetBoxID("box_a")
    /// gives chapter 1's boxId and ignores chapter 2.
    /// </summary>
    public string GetBoxID(string id)
    {
        string boxId = string.Empty;
        Dictionary<int, ShopBoxDetail> dic = null;
        ShopBoxDetail detail = null;
        if (ShopBoxMatch.TryGetValue(id, out dic))
        {
            if (dic.TryGetValue(1, out detail))
            {
                boxId = detail.boxId;
            }
        }
        return boxId;
    }

    /// <summary>
    /// 获取预加载的数据
    /// 預先載入數據
    /// </summary>
    public void LoadXml()
    {
        // Loads the three lists and then the match table; the flag is set only after all four
        // loads return.
        if (!initialized)
        {
            LoadShopItemDataXML(SHOP_BOX_XML_FILENAME, BoxList);
            LoadShopItemDataXML(SHOP_GEM_XML_FILENAME, GemList);
            LoadShopItemDataXML(SHOP_GOLD_XML_FILENAME, GoldList);
            LoadShopBoxMatchXML(SHOP_BOX_MATCH_XML_FILENAME);
            UnityEngine.Debug.Log("load xml complete");
            initialized = true;
        }
    }

    /// <summary>
    /// With gem store items already cached, the callback runs synchronously. Otherwise it runs only
    /// after both server loads succeed, and not at all when either one fails.
    /// </summary>
    public void LoadGemData(Callback sucessHandle)
    {
        Debugger.Log("ShopDataManager::LoadGemData");
        if (GemListFromPF.Count == 0)
        {
            StartCoroutine(LoadStoreItemsFromServer(sucessHandle));
        }
        else
        {
            sucessHandle();
        }
    }

    private void LoadShopItemDataXML(string filePath, List<ShopItem> listShopItem)
    {
        // Only a null from ResourceManager falls back to Resources.Load. Any non-null string, even
        // an empty one, goes straight to the parser.
        string fileContent = ResourceManager.instance.GetAssetDirectly<string>(filePath);
        if (fileContent == null)
        {
            UnityEngine.TextAsset file = UnityEngine.Resources.Load<UnityEngine.TextAsset>(filePath);
            this.ParseBasic(file.text, listShopItem);
        }
        else
        {
            this.ParseBasic(fileContent, listShopItem);
        }
    }

    /// <summary>
    /// 数据解析
    /// </summary>
    /// <param name="content"></param>
    private void ParseBasic(string content, List<ShopItem> listShopItem)
    {
        // Any exception while loading or parsing is caught and logged, so a bad file leaves the
        // list with whatever items were added before the failure.
        System.IO.StringReader reader = null;
        try
        {
            reader = new System.IO.StringReader(content);

            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            // LastChild takes the document's last top-level node, which comes after any XML
            // declaration. Each of its children becomes one ShopItem.
            XmlNode root = doc.LastChild;
            foreach (XmlNode node in root.ChildNodes)
            {
                ShopItem data = new ShopItem();
                // A node without an ID attribute makes Attributes["ID"] null, so this line throws
                // and the parse ends through the catch.
                data.id = ConvertToString(node.Attributes["ID"].Value);
                // The item is added before its fields are read. A failure inside its child
                // elements therefore still leaves it in the list, with default values for the
                // fields not yet read.
                listShopItem.Add(data);

                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // Unknown element names are ignored, and a field whose element is absent keeps
                    // its default. A missing Type therefore means GOLD, and a missing Cost means
                    // GEM, since each is the first value of its enum.
                    switch (childNode.Name)
                    {
                        case "Type":
                            data.itemType = ParseItemType(ConvertToString(childNode.InnerText));
                            break;
                        case "Icon":
                            data.icon = ConvertToString(childNode.InnerText);
                            break;
                        case "Order":
                            data.order = ConvertToInt(childNode.InnerText);
                            break;
                        case "ChapterID":
                            data.chapterID = ConvertToInt(childNode.InnerText);
                            break;
                        case "Name":
                            data.name = ConvertToString(childNode.InnerText);
                            break;
                        case "Num":
                            data.num = ConvertToInt(childNode.InnerText);
                            break;
                        case "Cost":
                            // Only the exact text "HC" gives a gem cost. Any other text, or an
                            // empty element that ConvertToString turns into null, gives CASH.
                            data.costType = ConvertToString(childNode.InnerText) == "HC" ? ShopItem.ECostType.GEM : ShopItem.ECostType.CASH;
                            break;
                        case "CostNum":
                            // ConvertToFloat parses with the invariant culture, so "0.99" reads as
                            // 0.99 whatever the device locale.
                            data.costNum = ConvertToFloat(childNode.InnerText);
                            break;
                        case "CostIcon":
                            data.costIcon = ConvertToString(childNode.InnerText);
                            break;
                        case "MinGold":
                            // Empty MinGold or MaxGold text gives -1 through ConvertToInt.
                            data.minDropGold = ConvertToInt(childNode.InnerText);
                            break;
                        case "MaxGold":
                            data.maxDropGold = ConvertToInt(childNode.InnerText);
                            break;
                        default:
                            break;
                    }
                }
            }

        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed reading Unit xml file content." + e);
        }
    }

    //SC HC Box
    ShopItem.EItemType ParseItemType(string itemType)
    {
        switch (itemType)
        {
            case "SC":
                return ShopItem.EItemType.GOLD;
            case "HC":
                return ShopItem.EItemType.GEM;
            case "Box":
                return ShopItem.EItemType.BOX;
        }

        return ShopItem.EItemType.GOLD;
    }

    #region ShopBoxMatch.XML

    /// <summary>
    /// This XPath is evaluated from the document and selects the BoxDetails elements directly under
    /// a ShopBox root element.
    /// </summary>
    const string dataHeader = "ShopBox/BoxDetails";
    private void LoadShopBoxMatchXML(string filepath)
    {
        // A table that already holds entries is never reloaded.
        if (ShopBoxMatch.Count > 0)
        {
            return;
        }

        string fileContent = ResourceManager.instance.GetAssetDirectly<string>(filepath);
        if (fileContent == null)
        {
            UnityEngine.TextAsset file = UnityEngine.Resources.Load<UnityEngine.TextAsset>(filepath);
            ParseShopBoxMatchXML(file.text);
        }
        else
        {
            ParseShopBoxMatchXML(fileContent);
        }
    }

    private void ParseShopBoxMatchXML(string xmldata)
    {
        XmlDocument xmlDocument = new XmlDocument();
        using (System.IO.StringReader stringReader = new System.IO.StringReader(xmldata))
        {
            // Unlike ParseBasic, this method does not catch load and parse exceptions, so they
            // propagate to LoadXml.
            xmlDocument.Load(stringReader);
        }

        XmlNodeList nodeList = xmlDocument.SelectNodes(dataHeader);
        for (int nodeIndex = 0; nodeIndex < nodeList.Count; ++nodeIndex)
        {
            XmlNode node = nodeList[nodeIndex];
            ShopBoxDetail boxDetail = new ShopBoxDetail();
            for (int childNodeIndex = 0; childNodeIndex < node.ChildNodes.Count; childNodeIndex++)
            {
                XmlNode childNode = node.ChildNodes[childNodeIndex];
                switch (childNode.Name)
                {
                    case "ID":
                        boxDetail.id = childNode.InnerText;
                        break;
                    case "ChapterID":
                        // TryParse sets chapterId to 0 when the text is not a number, the same
                        // value it has when the element is missing.
                        int.TryParse(childNode.InnerText, out boxDetail.chapterId);
                        break;
                    case "BoxID":
                        boxDetail.boxId = childNode.InnerText;
                        break;
                    case "Icon":
                        boxDetail.icon = childNode.InnerText;
                        break;
                    case "MinGold":
                        int.TryParse(childNode.InnerText, out boxDetail.minGold);
                        break;
                    case "MaxGold":
                        int.TryParse(childNode.InnerText, out boxDetail.maxGold);
                        break;
                    default:
                        break;
                }
            }
            // Entries with a missing or empty ID are skipped.
            if (string.IsNullOrEmpty(boxDetail.id))
            {
                continue;
            }

            Dictionary<int, ShopBoxDetail> dic = null;
            if (!ShopBoxMatch.TryGetValue(boxDetail.id, out dic))
            {
                dic = new Dictionary<int, ShopBoxDetail>();
                ShopBoxMatch[boxDetail.id] = dic;
            }
            // A later entry with the same ID and chapter replaces the earlier one. Example: two
            // BoxDetails with ID "box_a" and ChapterID 1 and 2 produce ShopBoxMatch["box_a"] with
            // keys 1 and 2.
            dic[boxDetail.chapterId] = boxDetail;
        }
    }
    #endregion

    /// <summary>
    /// Empty text gives -1. Non-numeric text makes Convert.ToInt32 throw a FormatException, which
    /// ParseBasic catches.
    /// </summary>
    private int ConvertToInt(string value)
    {
        int returnValue = -1;

        if (value != string.Empty)
        {
            returnValue = System.Convert.ToInt32(value);
        }

        return returnValue;
    }

    /// <summary>
    /// Follows the same rule as ConvertToInt: empty text gives -1.
    /// </summary>
    private float ConvertToFloat(string value)
    {
        float returnValue = -1;

        if (value != string.Empty)
        {
            returnValue = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        return returnValue;
    }

    /// <summary>
    /// Turns empty text into null, so optional string fields hold null rather than an empty string.
    /// </summary>
    private string ConvertToString(string value)
    {
        string returnValue = null;

        if (value != string.Empty)
        {
            returnValue = value;
        }

        return returnValue;
    }

    /// <summary>
    /// Shows the loading screen, requests the store named "Shop", keeps the matching items, then
    /// starts the catalog load. An error or a null result hides the loading screen and ends the
    /// chain without calling the callback.
    /// </summary>
    IEnumerator LoadStoreItemsFromServer(Callback sucessHandle)
    {
        LoadingManager.instance.ShowLoading();
        LoadingManager.instance.message = LocalizationManager.Get("LOC_LOADING");

        Debug.Log("LoadStoreItemsFromServer Begin");
        Debugger.Log("LoadStoreItemsFromServer Begin");
        GetStoreItemsParameter storeParameter = new GetStoreItemsParameter()
        {
            StoreId = "Shop"
        };
        AsyncResult<GetStoreItemsParameter, GetStoreItemsResults, NetError> storeResult = NetworkManager.instance.SendMessage<IGetStoreItemsAPI, GetStoreItemsParameter, GetStoreItemsResults>(storeParameter);
        yield return StartCoroutine(storeResult);

        if (storeResult.hasError || storeResult.result == null)
        {
            LoadingManager.instance.HideLoading();
        }
        else
        {
            for (int i = 0; i < storeResult.result.Store.Count; i++)
            {
                StoreItem storeItem = storeResult.result.Store[i];
                string itemId = storeItem.ItemId;
                // A substring match on a fixed ItemId prefix decides which store items are kept as
                // gem packs.
                if (itemId.Contains("com_rentabex_spotit"))
                {
                    GemListFromPF.Add(storeItem);
                }
                Dictionary<string, uint> purchasePriceList = storeItem.VirtualCurrencyPrices;
            }

            // The catalog coroutine is started rather than awaited. This coroutine ends right
            // after, and the catalog coroutine is the one that calls the callback.
            StartCoroutine(LoadCatalogItemsFromServer(sucessHandle));
        }
        yield break;
    }

    IEnumerator LoadCatalogItemsFromServer(Callback sucessHandle)
    {
        Debug.Log("LoadCatalogItemsFromServer Begin");
        Debugger.Log("ShopDataManager::LoadCatalogItemsFromServer");
        AsyncResult<GetCatalogItemsParameter, GetCatalogItemsResults, NetError> catalogResult = NetworkManager.instance.SendMessage<IGetCatalogItemsAPI, GetCatalogItemsParameter, GetCatalogItemsResults>(new GetCatalogItemsParameter());
        yield return StartCoroutine(catalogResult);

        // A failed request hides the loading screen and sucessHandle is not called.
        // A repeated ItemId makes Add throw.
        if (catalogResult.hasError || catalogResult.result == null || catalogResult.result.Catalog == null)
        {
            LoadingManager.instance.HideLoading();
            yield break;
        }
        for (int i = 0; i < catalogResult.result.Catalog.Count; i++)
        {
            CatalogItem catalogItem = catalogResult.result.Catalog[i];
            string itemId = catalogItem.ItemId;
            if (itemId.Contains("com_rentabex_spotit"))
            {
                // CustomData is a string here, so these are substring tests. An item whose data
                // names both keys lands in both dictionaries.
                if (catalogItem.CustomData.Contains("apple_productId"))
                {
                    appleCatalogItemDic.Add(catalogItem.ItemId, catalogItem);
                }
                if (catalogItem.CustomData.Contains("google_productId"))
                {
                    gooaleCatalogItemDic.Add(catalogItem.ItemId, catalogItem);
                }
            }
        }

        Debug.Log("LoadCatalogItemsFromServer Finish");
        // Reached only after both the store load and the catalog load have succeeded.
        sucessHandle();
        yield break;
    }
}

/// <summary>
/// Holds one row of a shop XML file. Numeric fields hold -1 when their element was empty and keep
/// their default when the element is absent.
/// </summary>
public class ShopItem
{
    public enum EItemType
    {
        GOLD,
        BOX,
        GEM
    }

    public enum ECostType
    {
        GEM,
        CASH
    }

    public string id;
    public EItemType itemType;
    public int order;
    public int chapterID;
    public string name;
    public int num;
    public string icon;
    public ECostType costType;
    public float costNum;
    public string costIcon;
    public int minDropGold;
    public int maxDropGold;

    /// <summary>
    /// Maps the item type to the reward id used in profile updates: GOLD gives "SC" and GEM gives
    /// "HC". BOX gives null, and the box purchase chain does not read it.
    /// </summary>
    public string dropId
    {
        get
        {
            if (itemType == EItemType.BOX)
            {
                return null;
            }

            switch (itemType)
            {
                case EItemType.GOLD:
                    return "SC";
                case EItemType.GEM:
                    return "HC";
            }

            return null;
        }
    }
}

/// <summary>
/// Holds one box match record. Its fields default to empty strings and zero, so GetBoxID returns an
/// empty string rather than null when BoxID is absent.
/// </summary>
public class ShopBoxDetail
{
    /// <summary>
    /// 商店ID
    /// </summary>
    public string id = string.Empty;
    /// <summary>
    /// 关卡ID
    /// </summary>
    public int chapterId = 0;
    /// <summary>
    /// boxID
    /// </summary>
    public string boxId = string.Empty;
    /// <summary>
    /// 图标
    /// </summary>
    public string icon = string.Empty;
    /// <summary>
    /// 随机数区间最小值
    /// </summary>
    public int minGold = 0;
    /// <summary>
    /// 随机数区间最大值
    /// </summary>
    public int maxGold = 0;
}
