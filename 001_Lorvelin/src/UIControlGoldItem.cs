/*
 * Shows one gold offer in the shop and opens its purchase dialog. Init stores the item and shop
 * scene, formats the amount and cost with group separators, and turns on one icon picked by order.
 * A click builds a DialogBuyGold from Resources, routes its purchase-finish event to the shop
 * scene, parents it under the dialog container and logs the screen change.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIControlGoldItem : MonoBehaviour
{

	[SerializeField]
	private Text _txtTitle;

	[SerializeField]
	private List<GameObject> _imgIconList;

	[SerializeField]
	private Text _txtNum;

	[SerializeField]
	private Text _txtCost;

	[SerializeField]
	private Button _buyBtn;

	private ShopItem _itemData;

	private UISceneShop _uiSceneShop;
	private string _dialogBuyGoldPath = "DialogBuyGold";

	private void Awake()
	{
		_buyBtn.onClick.AddListener(OnClick);
	}

	public void Init(ShopItem itemData, UISceneShop uiSceneShop)
	{
		_itemData = itemData;
		_uiSceneShop = uiSceneShop;
		_txtTitle.text = itemData.name;
		_txtNum.text = String.Format("{0:n0}", itemData.num);
		// order is 1-based, so order 2 activates index 1.
		_imgIconList[_itemData.order - 1].SetActive(true);
		_txtCost.text = String.Format("{0:n0}", itemData.costNum);
	}

	public void OnClick()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		GameObject tempObj = Resources.Load<GameObject>(_dialogBuyGoldPath) as GameObject;
		GameObject dialogBuyBox = Instantiate(tempObj);
		DialogBuyGold tempDialog = dialogBuyBox.GetComponent<DialogBuyGold>();
		tempDialog.Init(_itemData);
		tempDialog.OnPurchaseShopItemFinish += _uiSceneShop.OnPurchseFinish;
		// Unlike the box row, the dialog is not moved to first sibling afterwards.
		tempDialog.GetComponent<RectTransform>().SetParent(GameManager.instance.dialogContainer.transform, false);
		UIContextManager.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_BUY_GOLD;
		AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.SHOP,AnalyticsLogger.EScreenType.DIALOG_BUY_GOLD, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
	}
}
