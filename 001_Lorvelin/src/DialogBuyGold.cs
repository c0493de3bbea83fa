/*
 * Shows a purchase dialog for a gold pack priced in gems. Init stores the shop item, shows its
 * title, amount and cost, and colours the cost red when gems are short. Buy checks the balance
 * again, passes this dialog's completion handlers to the purchase manager, starts the purchase,
 * shows a loading overlay, closes the dialog and logs the navigation. Cancel closes it and logs
 * the return to the shop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DialogBuyGold : MonoBehaviour
{
    [SerializeField]
    List<GameObject> _imgGOList;
    [SerializeField]
    Text _txtTitle;
    [SerializeField]
    Text _txtGoldNum;
    [SerializeField]
    Text _txtCostNum;

    [SerializeField]
    Button _btnBuy;
    [SerializeField]
    Button _btnCancel;

    /// <summary>
    /// Holds the caller's item itself, not a copy; Buy sends this same object for purchase.
    /// </summary>
    ShopItem _itemData;

    public event Callback<bool, string, ShopItem, List<ItemInfo>> OnPurchaseShopItemFinish;

    // Use this for initialization
    void Start()
    {
        _btnBuy.onClick.AddListener(OnBtnBuyClick);
        _btnCancel.onClick.AddListener(OnBtnCancelClick);
    }

    public void Init(ShopItem goldData)
    {
        _itemData = goldData;
        _txtTitle.text = goldData.name;

        if (UserProfile.current.gameInfo.gem >= _itemData.costNum)
        {
            _txtCostNum.color = Color.white;
        }
        else
        {
            _txtCostNum.color = Color.red;
        }

        foreach (var go in _imgGOList)
        {
            go.SetActive(false);
        }
        // order is one-based, so order 1 shows the first image.
        _imgGOList[goldData.order - 1].SetActive(true);
        _txtGoldNum.text = string.Format(LocalizationManager.Get("LOC_SHOP_GOLDDES"),
            string.Format("{0:n0}",goldData.num));
        _txtCostNum.text = string.Format("{0:n0}", goldData.costNum);
    }

    void OnBtnBuyClick()
    {
        if (UserProfile.current.gameInfo.gem >= _itemData.costNum)
        {

            AudioManager.Instance.PlaySFX("SFX_Button");

            // Only the handlers attached to this dialog's event at the moment of the click are
            // passed on.
            MonoSingleton<PurchaseManager>.instance.onPurchaseShopItemFinish += OnPurchaseShopItemFinish;
            MonoSingleton<PurchaseManager>.instance.PurchaseShopItem(_itemData);
            MonoSingleton<LoadingManager>.instance.ShowLoading();
            MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");

            Destroy(this.gameObject);
            // The purchase-complete screen log is written as soon as the request is sent, before
            // any result arrives; Destroy is deferred, so these calls still run.
            MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SHOP;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(
                AnalyticsLogger.EScreenType.DIALOG_BUY_GOLD, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.PURCHASE_COMPLETE);
        }
        else
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGEM"), 0.8f, 1,
            GlobalUIHint.EHintTextPos.CENTER);
        }
    }

    void OnBtnCancelClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");

        Destroy(this.gameObject);
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SHOP;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.DIALOG_BUY_GOLD, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
    }
}
