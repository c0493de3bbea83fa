/*
 * Shows one gem offer bought through in-app purchase. Init fills the title, amount, data cost and
 * one icon chosen by the 1-based order. UpdatePriceByIAPData then overwrites the cost with the
 * store's localized price, and a click passes the item id to the IAP manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlGemItem : MonoBehaviour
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

	private void Awake()
	{
		_buyBtn.onClick.AddListener(OnClick);
	}

	public void Init(ShopItem itemData, UISceneShop uiSceneShop)
	{
		_itemData = itemData;
		_uiSceneShop = uiSceneShop;
		_txtTitle.text = itemData.name;
		_imgIconList[_itemData.order - 1].SetActive(true);
		_txtNum.text = String.Format("{0:n0}", itemData.num);
		_txtCost.text = itemData.costNum.ToString();
	}

	public void UpdatePriceByIAPData(string localizedPriceString)
	{
		_txtCost.text = localizedPriceString;
	}

	public void OnClick()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		IAPManager.instance.BuyProductID(_itemData.id);
	}
}
