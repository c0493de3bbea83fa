/*
 * Ranking dialog for the daily solo event that pages rank data from DailySoloEventController into
 * reusable cells. Each time it is enabled it clears the held entries and loads a first page of 10,
 * and dragging to the bottom of the scroll view loads 5 more. Every page waits for the
 * controller's dataState to reach READY_TO_SHOW, or stops on FAILED, then appends the controller's
 * list and fits the cell list to it. Portraits are then requested only for the newly added
 * entries. The player's own row is filled from the controller's own rank info and the local
 * profile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogEventsRanking : UIViewControlBase
{
	private List<UIControlDuelRankCell> _currRankingCellList = new List<UIControlDuelRankCell>();

	private List<UserEventRankInfo> _currUserEventRankInfoList = new List<UserEventRankInfo>();

	[SerializeField]
	private List<Sprite> _spRankList;

	[SerializeField]
	private UIControlDuelRankCell _ownrankCell;

	[SerializeField]
	private Button _btnClose;

	[SerializeField]
	[Space(10f)]
	private RectTransform mainContentRect;

	[SerializeField]
	private ScrollRect mainScrollRect;

	private List<UserEventRankInfo> _tempLoadEventRankInfoList;

	private void OnEnable()
	{
		ClearAll();
		StartCoroutine(InitProcess());
	}

	private void Start()
	{
		_btnClose.onClick.AddListener(OnClickClose);
	}

	private void Update()
	{
	}

	private void ClearAll()
	{
		_currUserEventRankInfoList.Clear();
	}

	private IEnumerator InitProcess()
	{
		MonoSingleton<LoadingManager>.instance.ShowLoading();
		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_RANKDATA"));
		yield return StartCoroutine(MonoSingleton<DailySoloEventController>.instance.InitRankInfo(0, 10));
		// Runs at most once: a failed first load hides the loading overlay and ends the process.
		while (MonoSingleton<DailySoloEventController>.instance.dataState == EDataState.FAILED)
		{
			MonoSingleton<LoadingManager>.instance.HideLoading();
			yield break;
		}
		while (MonoSingleton<DailySoloEventController>.instance.dataState != EDataState.READY_TO_SHOW)
		{
			yield return null;
		}
		AddRankDataByNum(10);
		RefreshRankList(_currUserEventRankInfoList);
		RefreshOwnInfo();
		MonoSingleton<LoadingManager>.instance.HideLoading();
		StartCoroutine(StartLoadDetailInfo(_tempLoadEventRankInfoList));
        yield return 0;
	}

	private IEnumerator LoadRankListProcess()
	{
		// While a page is still loading, a further drag-triggered request is ignored.
		if (MonoSingleton<DailySoloEventController>.instance.dataState == EDataState.LOADING)
		{
			yield break;
		}
		MonoSingleton<LoadingManager>.instance.ShowLoading();
		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_LOADMORE"));
		// The first argument is the held count plus one, so with 10 entries held the call is (11,
		// 5).
		yield return StartCoroutine(MonoSingleton<DailySoloEventController>.instance.InitRankInfo(_currUserEventRankInfoList.Count + 1, 5));
		while (MonoSingleton<DailySoloEventController>.instance.dataState != EDataState.READY_TO_SHOW)
		{
			if (MonoSingleton<DailySoloEventController>.instance.dataState == EDataState.FAILED)
			{
				MonoSingleton<LoadingManager>.instance.HideLoading();
				yield break;
			}
			yield return null;
		}
		AddRankDataByNum(5);
		RefreshRankList(_currUserEventRankInfoList);
		MonoSingleton<LoadingManager>.instance.HideLoading();
		StartCoroutine(StartLoadDetailInfo(_tempLoadEventRankInfoList));
	}

	private IEnumerator StartLoadDetailInfo(List<UserEventRankInfo> infoList)
	{
		foreach (UserEventRankInfo item in infoList)
		{
			MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo(delegate(SimplifiedPlayerInfo info)
			{
				// Cells are matched by user id when each answer arrives, so an answer for a user
				// whose cell is no longer in the list is ignored.
				int num = _currRankingCellList.FindIndex((UIControlDuelRankCell s) => s.eventInfo.userId == info.id);
				if (num != -1)
				{
					_currRankingCellList[num].SetIconAndName(info);
				}
			}, item.userId);
		}
		yield break;
	}

	private void AddRankDataByNum(int num)
	{
		// The controller's latest page is appended to the full list and also kept on its own for
		// the portrait requests that follow.
		_tempLoadEventRankInfoList = MonoSingleton<DailySoloEventController>.instance.dailySoloRankinfoList;
		_currUserEventRankInfoList.AddRange(_tempLoadEventRankInfoList);
	}

	private void RefreshRankList(List<UserEventRankInfo> infoList)
	{
		int num = (infoList != null) ? infoList.Count : 0;
		// Surplus cells are hidden and dropped from the list but stay as children of the content,
		// so CreateRankCell reuses them; 15 cells and 10 entries hide cells 10 to 14, and a later
		// count of 13 takes children 10 to 12 back.
		if (_currRankingCellList.Count > num)
		{
			for (int i = num; i < _currRankingCellList.Count; i++)
			{
				_currRankingCellList[i].mmrInfo = null;
				_currRankingCellList[i].gameObject.SetActive(false);
			}
			_currRankingCellList.RemoveRange(num, _currRankingCellList.Count - num);
		}
		else if (_currRankingCellList.Count < num)
		{
			for (int j = _currRankingCellList.Count; j < num; j++)
			{
				_currRankingCellList.Add(CreateRankCell());
			}
		}
		for (int k = 0; k < num; k++)
		{
			_currRankingCellList[k].eventInfo = infoList[k];
		}
	}

	private void RefreshOwnInfo()
	{
		UserEventRankInfo eventInfo = MonoSingleton<DailySoloEventController>.instance.dailySoloOwnRankInfo;
		_ownrankCell.eventInfo = eventInfo;
		// The own row takes its nickname and icon from the local profile instead of a portrait
		// request.
		_ownrankCell.SetIconAndName(UserProfile.current.userInfo.nickname, UserProfile.current.userInfo.iconId);
		_ownrankCell.SetOwnCellBG();
	}

	private UIControlDuelRankCell CreateRankCell()
	{
		GameObject gameObject = null;
		UIControlDuelRankCell uIControlDuelRankCell = null;
		// When every child is already in use, a new cell is cloned from the last child, or loaded
		// from the UIControlRankingCell resource if there are no children; otherwise the next
		// unused child is reused by index.
		if (mainContentRect.transform.childCount <= _currRankingCellList.Count)
		{
			GameObject gameObject2 = (mainContentRect.transform.childCount <= 0) ? Resources.Load<GameObject>("UIControlRankingCell") : mainContentRect.transform.GetChild(mainContentRect.transform.childCount - 1).gameObject;
			gameObject = Object.Instantiate(gameObject2);
			gameObject.name = $"UIControlRankingCell {_currRankingCellList.Count}";
			uIControlDuelRankCell = gameObject.GetComponent<UIControlDuelRankCell>();
			uIControlDuelRankCell.gameObject.transform.SetParent(mainContentRect.transform, false);
		}
		else
		{
			gameObject = mainContentRect.transform.GetChild(_currRankingCellList.Count).gameObject;
			uIControlDuelRankCell = gameObject.GetComponent<UIControlDuelRankCell>();
		}
		uIControlDuelRankCell.InitDefault();
		gameObject.gameObject.SetActive(value: true);
		return uIControlDuelRankCell;
	}

	public void OnScrollViewDragEnd()
	{
		// Content 1200 high in an 800 viewport gives 400, so loading starts once
		// anchoredPosition.y reaches 400; content no taller than the viewport never loads more.
		float num = mainContentRect.sizeDelta.y - mainScrollRect.GetComponent<RectTransform>().sizeDelta.y;
		if (num > 0f && mainContentRect.anchoredPosition.y >= mainContentRect.sizeDelta.y - mainScrollRect.GetComponent<RectTransform>().sizeDelta.y)
		{
			StartCoroutine(LoadRankListProcess());
			Debug.Log("enter");
		}
	}

	private void OnClickClose()
	{
		AudioManager.Instance.PlaySFX("SFX_Back");
		MonoSingleton<UIContextManager>.instance.Pop();
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
	}
}
