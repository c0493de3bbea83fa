/*
 * Plays a box-opening reward sequence, then hands control back to the screen that opened it.
 * Either Init overload adjusts other screens by BoxType and starts OpenBox, which animates the box
 * and, after two seconds, flies up to four cards as one line. Lines are taken from the front of
 * _cardList. When a line's last card lands, the content grows and FlyNextLine sends the next line,
 * until the list is empty and OK appears. OK shows the new-unlock dialog once if anything was
 * unlocked, otherwise restores the calling screen and destroys this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class UISceneOpenBox : MonoBehaviour
{

	[SerializeField]
	private RectTransform _rtfFlyBegin, _tfItemContainer, _tfScrollContent;
	[SerializeField]
	private List<RectTransform> _rtfFlyEndList, _rtfSpecialEndList, _rtfAllEndList;
	[SerializeField]
	private ScrollRect _itemScrollRect;
	[SerializeField]
	private Mask _itemScrollMask;

	[SerializeField]
	[Header("Box:")]
	private Text _txtCardNum;
	[SerializeField]
	private RectTransform _rtfBoxRoot, _rtfBox;
	[SerializeField]
	private UIControlBox _uiControlBox;
	[SerializeField]
	private CanvasGroup _canvasGroupBox;

	[SerializeField]
	private Animator _animatorBox;

	[SerializeField]
	private GameObject _goOpenBoxVFX;

	[SerializeField]
	private GameObject _goLightVFX;

	[SerializeField]
	private GameObject _goContinueOpenVFX;

	[SerializeField]
	private GameObject _goBtnOK;

	/// <summary>
	/// Cards not yet flown; lines are removed from its front, so its count says how many remain.
	/// </summary>
	List<ItemInfo> _cardList;
	List<List<GameObject>> _goCardList;

	private int _currentLineIndex;

	private int _addOneLineHeight = 280;
	/// <summary>
	/// Stagger between cards in a line: card i starts after i * 0.2 s, so the fourth card waits 0.6
	/// s.
	/// </summary>
	private float cardFlyDelay = .2f;

	/// <summary>
	/// Both switches in Init read this field, not Init's type parameter, so the caller sets it
	/// before Init; Close reads it again to restore the right screen.
	/// </summary>
	public EBoxType BoxType = EBoxType.ShopBox;

	[SerializeField]
	private GameObject uiControlCardItemPrefab;

	[SerializeField]
	private GameObject uiDialogNewUnlockedPrefab;

	private bool hasShownUnlockDialog;

	void Start()
	{
		_goCardList = new List<List<GameObject>>();
		_itemScrollRect.enabled = false;
		_goBtnOK.SetActive(false);
		_goBtnOK.GetComponent<Button>().onClick.AddListener(OnOKBtnClick);
	}


	public void Init(List<ItemInfo> cardList, UIControlBox.EBoxType type = UIControlBox.EBoxType.Normal)
	{

		switch (BoxType)
		{
		case EBoxType.PVEBox:
			// PVE boxes hide the story screen while the box plays; Close sets alpha back to 1 and
			// reshows the characters.
			GameManager.instance.uisceneStory.GetComponent<CanvasGroup>().alpha = 0f;
			GameManager.instance.uisceneStory.GetComponent<UISceneStory>().goCharacterContainer.SetActive(false);
			break;
		case EBoxType.ShopBox:
			break;
		case EBoxType.EventBox:
			EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInFooter", 0);
			break;
		case EBoxType.PVPBox:
			EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInFooter", 0);
			break;
        case EBoxType.DailyRewardBox:
            break;
		}
		_uiControlBox.Init(type);

		// The list is kept by reference and later trimmed with RemoveRange and Clear, so the
		// caller's list ends up empty.
		_cardList = cardList;
		StartCoroutine(OpenBox());
	}

	public void Init(Dictionary<string, int> rewards, UIControlBox.EBoxType type = UIControlBox.EBoxType.Normal)
	{
		List<ItemInfo> cardList = new List<ItemInfo>();
		foreach(var kvp in rewards)
		{
			// Reward keys are classified by item type; Box and Default entries are dropped, and
			// the rest keep the dictionary's enumeration order.
			ItemType itemType = ItemTypeUtilty.GetType(kvp.Key);
			if(itemType == ItemType.Box || itemType == ItemType.Default)
			{
				continue;
			}
			ItemInfo itemInfo = new ItemInfo();
			itemInfo.type = itemType;
			itemInfo.count = kvp.Value;
			itemInfo.id = kvp.Key;
			cardList.Add(itemInfo);
		}

		Init(cardList, type);
	}

	private IEnumerator OpenBox()
	{
		AudioManager.Instance.PlaySFX("SFX_BOXAPPEAR2");
		// The counter starts at the full count, and each card takes one off as its flight begins.
		_txtCardNum.text = _cardList.Count.ToString();
		_currentLineIndex = 0;
		_animatorBox.SetTrigger("OpenBox");
		_goOpenBoxVFX.SetActive(true);
		_goOpenBoxVFX.GetComponentInChildren<ParticleSystem>().Play(true);
		yield return new WaitForSeconds(2f);
		_goLightVFX.SetActive(true);
		_goLightVFX.GetComponentInChildren<ParticleSystem>().Play(true);

		_goOpenBoxVFX.GetComponentInChildren<ParticleSystem>().Stop(true);

		// More than four cards: the first four fly to the standard end points and the rest wait.
		// With six cards, a line of four flies now and two stay for the next line.
		if (_cardList.Count > 4)
		{
			List<ItemInfo> tempCardList = new List<ItemInfo>();
			tempCardList.Add(_cardList[0]);
			tempCardList.Add(_cardList[1]);
			tempCardList.Add(_cardList[2]);
			tempCardList.Add(_cardList[3]);
			FlyItems(tempCardList);
			_cardList.RemoveRange(0, 4);
		}
		else
		{
			if (_cardList.Count == 0)
			{
				_goBtnOK.SetActive(true);
				yield break;
			}
			List<ItemInfo> tempCardList = new List<ItemInfo>();
			tempCardList.AddRange(_cardList);
			// End points are picked before Clear, while the count still holds the line size; four
			// or fewer cards form the final line.
			List<RectTransform> rtfFlyEndList = PrepareEndPointList(_cardList.Count);
			_cardList.Clear();
			FlyItems(tempCardList, rtfFlyEndList);
		}
	}

	private void FlyItems(List<ItemInfo> cardList, List<RectTransform> rtfFlyEndList = null)
	{
		_currentLineIndex++;

		if (_currentLineIndex > 3)
		{
			ReSetEndPos();
		}

		List<GameObject> flyCardList = new List<GameObject>();

		for (int i = 0; i < cardList.Count; i++)
		{
			var cardData = cardList[i];
			GameObject uiCardItem = Instantiate(uiControlCardItemPrefab) as GameObject;
			uiCardItem.transform.SetParent(_tfItemContainer, false);
			uiCardItem.transform.position = _rtfFlyBegin.position;
			uiCardItem.transform.localScale = Vector3.one;
			flyCardList.Add(uiCardItem);

			UIControlCardItem temp = uiCardItem.GetComponent<UIControlCardItem>();
			temp.SetCardInfo(cardData);

			LeanTween.delayedCall(i * cardFlyDelay, () =>
			{
				_txtCardNum.text = (Convert.ToInt32(_txtCardNum.text) - 1).ToString();
			});

			uiCardItem.transform.localScale = Vector3.zero;
			LeanTween.scale(uiCardItem, Vector3.one, 0.2f).setDelay(i * cardFlyDelay);

			// Without a given list the line has four cards, and card i uses standard point i.
			RectTransform tempEnd = (rtfFlyEndList == null) ? _rtfFlyEndList[i] : rtfFlyEndList[i];
			Vector3 endPos = tempEnd.position;
			Vector3 pathVec3 = endPos - _rtfFlyBegin.position;
			// The path runs from the fly origin to the target through two points offset from the
			// straight line. For example, begin (0,0,0) and end (6,3,0) give middle (5,3.5,0) and
			// left (6,2,0).
			Vector3 middlePos = _rtfFlyBegin.position + pathVec3 / 2f + new Vector3(2, 2, 0);
			Vector3 leftPos = _rtfFlyBegin.position + pathVec3 * (2.0f / 3.0f) + new Vector3(2, 0, 0);
			Vector3[] path = {_rtfFlyBegin.position, leftPos, middlePos, endPos};

			// Every card moves for 0.8 s and the last has the longest delay, so only its
			// completion triggers the next step.
			if (i < cardList.Count - 1)
			{
				LeanTween.move(uiCardItem, new LTBezierPath(path), 0.8f).setDelay(i * cardFlyDelay).setEase(LeanTweenType.easeInQuad).setOnStart(() =>
				{

					AudioManager.Instance.PlaySFX("SFX_GACHA_CARD_FLY");
				}).setOnComplete(() =>
				{
					Debug.Log("Fly finish " + i);
				});
			}
			else
			{
				LeanTween.move(uiCardItem, new LTBezierPath(path), 0.8f).setDelay(i * cardFlyDelay).setEase(LeanTweenType.easeInQuad).setOnStart(() =>
				{

					AudioManager.Instance.PlaySFX("SFX_GACHA_CARD_FLY");
				}).setOnComplete(() =>
				{
				
					Debug.Log("last card in line");
					// _cardList was trimmed right after FlyItems returned, so a non-zero count
					// here means more lines are waiting.
					if (_cardList.Count > 0)
					{						
						_tfScrollContent.sizeDelta = new Vector2(_tfScrollContent.sizeDelta.x, _tfScrollContent.sizeDelta.y + _addOneLineHeight);
						_tfItemContainer.sizeDelta = _tfScrollContent.sizeDelta;
						// The first two landings scroll the content up one line height before the
						// next line; from the third landing on, the next line flies at once.
						if (_currentLineIndex > 2)
						{
							StartCoroutine(FlyNextLine());
						}
						else
						{
							LeanTween.moveLocalY(_tfScrollContent.gameObject, _tfScrollContent.localPosition.y + _addOneLineHeight, 0.2f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
							{
								StartCoroutine(FlyNextLine());
							});
						}
					}
					else
					{
						Debug.Log("no card");
						_goBtnOK.SetActive(true);
					}
				});
			}
		}

		_goCardList.Add(flyCardList);
	}

	private IEnumerator FlyNextLine()
	{
		yield return new WaitForEndOfFrame();
		if (_cardList.Count > 4)
		{
			List<ItemInfo> tempCardList = new List<ItemInfo>();
			tempCardList.Add(_cardList[0]);
			tempCardList.Add(_cardList[1]);
			tempCardList.Add(_cardList[2]);
			tempCardList.Add(_cardList[3]);
			FlyItems(tempCardList);
			_cardList.RemoveRange(0, 4);
		}
		else if (_cardList.Count > 0)
		{
			List<ItemInfo> tempCardList = new List<ItemInfo>();
			tempCardList.AddRange(_cardList);
			List<RectTransform> rtfFlyEndList = PrepareEndPointList(_cardList.Count);
			_cardList.Clear();
			FlyItems(tempCardList, rtfFlyEndList);
		}
	}

	/// <summary>
	/// Centres a short line on the five special points. One card uses point 2, two cards use points
	/// 1 and 3, three cards use points 0, 2 and 4, and four cards use the standard points. Any
	/// other count yields an empty list; callers pass only 1 to 4.
	/// </summary>
	private List<RectTransform> PrepareEndPointList(int lineCount)
	{
		List<RectTransform> list = new List<RectTransform>();
		switch (lineCount)
		{
		case 1:
			list.Add(_rtfSpecialEndList[2]);
			break;		
		case 2:
			list.Add(_rtfSpecialEndList[1]);
			list.Add(_rtfSpecialEndList[3]);
			break;
		case 3:
			list.Add(_rtfSpecialEndList[0]);
			list.Add(_rtfSpecialEndList[2]);
			list.Add(_rtfSpecialEndList[4]);
			break;
		case 4:
			list.AddRange(_rtfFlyEndList);
			break;
		}

		return list;
	}
	private void ReSetEndPos()
	{
		foreach (var rtf in _rtfAllEndList)
		{
			rtf.gameObject.transform.localPosition = new Vector3(rtf.gameObject.transform.localPosition.x, rtf.gameObject.transform.localPosition.y - _addOneLineHeight, rtf.gameObject.transform.localPosition.z);
		}
	}

	private void OnOKBtnClick()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		CloseUI();
	}

	private void CloseUI()
	{
		// Once the unlock dialog has been shown, OK does nothing, and closing comes from the
		// dialog's callback.
		if (hasShownUnlockDialog)
		{
			return;
		}
		// New unlocks are read from the dialog's static lists; the cards and box are hidden and
		// the dialog is placed as a child of this object.
		if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
		{
			_tfItemContainer.gameObject.SetActive(false);
			_rtfBoxRoot.gameObject.SetActive(false);
			hasShownUnlockDialog = true;
			GameObject tempObj = Instantiate(uiDialogNewUnlockedPrefab) as GameObject;
			tempObj.transform.SetParent(this.transform, false);
			tempObj.transform.localPosition = Vector3.zero;
			tempObj.transform.localScale = Vector3.one;
			UIDialogNewUnlocked tempDialog = tempObj.GetComponent<UIDialogNewUnlocked>();
			// Close destroys this object and, with it, the dialog parented under it.
			tempDialog.onAllUnlockedShown = Close;
		}
		else
		{
			Close();
		}
	}

	private void Close()
	{
		switch (BoxType)
		{
		case EBoxType.PVEBox:
			GameManager.instance.uisceneStory.GetComponent<CanvasGroup>().alpha = 1f;
			GameManager.instance.uisceneStory.GetComponent<UISceneStory>().goCharacterContainer.SetActive(true);
			UIContextManager.instance.TopScreenType = AnalyticsLogger.EScreenType.STORY;
			AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.STORY,AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
			break;
		case EBoxType.ShopBox:
			UIContextManager.instance.TopScreenType = AnalyticsLogger.EScreenType.SHOP;
			AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.SHOP,AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
			break;
		case EBoxType.EventBox:
			EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInFooter", 1);
			break;
		case EBoxType.PVPBox:
			EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInFooter", 1);
			break;
		case EBoxType.DailyRewardBox:
			UIContextManager.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_LOGIN_REWARD;
			AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.EScreenType.DIALOG_LOGIN_REWARD,AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
			break;
		}
		Destroy(gameObject);
	}

	public enum EBoxType
	{
		PVEBox,
		ShopBox,
		PVPBox,
		EventBox,
        DailyRewardBox
	}
}
