/*
 * Shows one box offer in the shop and opens its purchase dialog. Init stores the item and the shop
 * scene and fills the labels. A click builds a DialogBuyBox from Resources, hands it the item,
 * routes its purchase-finish event to the shop scene, parents it under the game's dialog container
 * and logs the screen change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlBoxItem : MonoBehaviour
{
	[SerializeField]
	private Text _txtTitle;

	[SerializeField]
	private Image _imgIcon;

	[SerializeField]
	private List<GameObject> _imgIconList;

	[SerializeField]
	private Text _txtCost;

	[SerializeField]
	private Button _buyBtn;

	private ShopItem _itemData;

	private UISceneShop _uiSceneShop;
	private string _dialogBuyBoxPath = "DialogBuyBox";


	private void Awake()
	{
		_buyBtn.onClick.AddListener(OnBuyClick);
	}

	public void Init(ShopItem itemData, UISceneShop uiSceneShop)
	{
		_itemData = itemData;
		_uiSceneShop = uiSceneShop;
		_txtTitle.text = itemData.name;
		// order is 1-based: order 1 turns on the first icon (index 0), and an order of 0 or above
		// the list size throws.
		_imgIconList[_itemData.order - 1].SetActive(true);
		// n0 adds group separators and drops decimals, so 12500 shows as 12,500 in an English
		// culture.
		_txtCost.text = String.Format("{0:n0}", itemData.costNum);
	}

	public void OnBuyClick()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		GameObject tempObj = Resources.Load<GameObject>(_dialogBuyBoxPath) as GameObject;
		GameObject dialogBuyBox = Instantiate(tempObj);
		DialogBuyBox tempDialog = dialogBuyBox.GetComponent<DialogBuyBox>();
		tempDialog.Init(_itemData);
		tempDialog.OnPurchaseShopItemFinish += _uiSceneShop.OnPurchseFinish;
		tempDialog.GetComponent<RectTransform>().SetParent(GameManager.instance.dialogContainer.transform, false);
		dialogBuyBox.GetComponent<RectTransform>().SetAsFirstSibling();
		UIContextManager.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_BUY_BOX;
		AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.EScreenType.DIALOG_BUY_BOX, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
	}
}
