using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lorvelin.Net;

/// <summary>
/// The day's daily solo event: its slot, deadline and rank table (updateDailySolo), the event
/// ranking pages and the collection of a rank reward mail.
/// </summary>
public class DailySoloEventController : MonoSingleton<DailySoloEventController>
{
	// The server sends the day number; SoloConfig and SoloReward hold this many rotating slots.
	private const int DAILY_SOLO_SLOTS = 2;

	public ELayoutType currEventType;
	public EDataState dataState;
	public int dailySoloTimeSlot;
	public long dailySoloNextTime;
	public UserEventRankInfo dailySoloOwnRankInfo = new UserEventRankInfo();
	public Dictionary<int, UserEventRankInfo> dailySoloUserRanksDic = new Dictionary<int, UserEventRankInfo>();
	public List<UserEventRankInfo> dailySoloRankinfoList = new List<UserEventRankInfo>();

	public IEnumerator RefreshDailySoloInfoProcess()
	{
		dataState = EDataState.LOADING;
		var param = new RefreshDailySoloInfoParameter();
		DailySoloRewardTemplateInfo info;
		if (EventDataManager.instance.TryGetDailySoloRewardInfo(dailySoloTimeSlot, out info))
		{
			foreach (int rank in info.ranks)
			{
				param.ranks.Add(rank);
			}
		}
		var result = MonoSingleton<NetworkManager>.instance.SendMessage<IRefreshDailySoloInfoAPI, RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult>(param);
		yield return StartCoroutine(result);
		if (result.hasError)
		{
			dataState = EDataState.FAILED;
			yield break;
		}
		dailySoloTimeSlot = result.result.day % DAILY_SOLO_SLOTS;
		dailySoloNextTime = result.result.nextTime;
		dailySoloOwnRankInfo = result.result.userRankInfo ?? new UserEventRankInfo();
		dailySoloUserRanksDic = result.result.ranks;
		dataState = EDataState.READY_TO_SHOW;
	}

	public IEnumerator InitDailySoloInfo()
	{
		yield return StartCoroutine(RefreshDailySoloInfoProcess());
	}

	public IEnumerator InitRankInfo(int startRank, int count)
	{
		dataState = EDataState.LOADING;
		var result = MonoSingleton<NetworkManager>.instance.SendMessage<IGetDailySoloRanksAPI, GetDailySoloRanksParameter, GetDailySoloRanksResult>(new GetDailySoloRanksParameter { startRank = startRank, count = count });
		yield return StartCoroutine(result);
		if (result.hasError)
		{
			dataState = EDataState.FAILED;
			yield break;
		}
		dailySoloRankinfoList = result.result.infos;
		dataState = EDataState.READY_TO_SHOW;
	}

	/// <summary>
	/// The score of the nearest filled tier above the player's own rank (an unranked player: the
	/// lowest filled tier); at rank 1, the player's own best.
	/// </summary>
	public int GetCurrScoreToBeat()
	{
		int ownRank = dailySoloOwnRankInfo.rank > 0 ? dailySoloOwnRankInfo.rank : int.MaxValue;
		UserEventRankInfo tier = null;
		foreach (UserEventRankInfo info in dailySoloUserRanksDic.Values)
		{
			if (info.rank < ownRank && (tier == null || info.rank > tier.rank))
				tier = info;
		}
		return Mathf.Max(0, (tier ?? dailySoloOwnRankInfo).score);
	}

	/// <summary>
	/// Collects a rank reward mail. A box reward opens on UISceneOpenBox with the mail's items as its contents (the gold
	/// gained shown as SC, as the weekly duel reward does) and the collection ends when that screen closes.
	/// </summary>
	public IEnumerator StartGetReward(MailInfo mail, bool isBox, UIControlBox.EBoxType boxType)
	{
		var param = new GetMailAttachmentsParameter { mailIds = new List<string> { mail.uniqueKey } };
		var result = MonoSingleton<NetworkManager>.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(param);
		yield return StartCoroutine(result);
		if (result.hasError)
		{
			yield break;
		}
		int gold = UserProfile.current.gameInfo.gold;
		mail.picked = true;
		// The unlocks the mail raises are collected for the new-unlock dialog that closing the box shows.
		EventDispatcher.Instance.RegistEventListener("LorvelinUnlocked", OnUnlocked);
		EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnUnlocked);
		UserProfileManager.instance.UpdateItems(result.result.items);
		UserProfileManager.instance.UpdateInventory(result.result.inventoryItems);
		UserProfileManager.instance.Save();
		yield return null;
		EventDispatcher.Instance.RemoveEventListener("LorvelinUnlocked", OnUnlocked);
		EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnUnlocked);
		if (!isBox)
			yield break;
		var rewards = new Dictionary<string, int>();
		foreach (ItemInfo item in mail.attachements)
		{
			if (!item.id.ToLower().StartsWith("gacha_gold"))
				rewards[item.id] = (rewards.ContainsKey(item.id) ? rewards[item.id] : 0) + item.count;
		}
		if (UserProfile.current.gameInfo.gold > gold)
			rewards["SC"] = UserProfile.current.gameInfo.gold - gold;
		MonoSingleton<LoadingManager>.instance.HideLoading();
		var openBox = Instantiate(Resources.Load<GameObject>("UISceneOpenBox")).GetComponent<UISceneOpenBox>();
		openBox.GetComponent<RectTransform>().SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
		openBox.GetComponent<RectTransform>().SetAsLastSibling();
		openBox.gameObject.SetActive(true);
		openBox.BoxType = UISceneOpenBox.EBoxType.EventBox;
		openBox.Init(rewards, boxType);
		while (openBox != null)
			yield return null;
	}

	private void OnUnlocked(EventBase eb)
	{
		var ids = eb.eventName == "LorvelinUnlocked" ? UIDialogNewUnlocked.newDobbles : UIDialogNewUnlocked.newPowers;
		if (!ids.Contains((string)eb.eventValue))
			ids.Add((string)eb.eventValue);
	}
}
