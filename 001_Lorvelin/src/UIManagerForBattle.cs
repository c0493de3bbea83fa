using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lorvelin;
using Lorvelin.Net;
using Lorvelin.Net.PlayFabImpl;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// The in-battle UI root. When a story mission ends it records the mission's progress and stars,
/// unlocks the next mission, grants the mission reward, pushes the new state to the server and
/// shows the result menu; a daily solo run's score goes to the event and its result dialog shows.
/// </summary>
public class UIManagerForBattle : MonoBehaviour
{
	public static UIManagerForBattle Instance { get; private set; }
	// The store page the rate-me dialog opens; the login scene sets it from the server's settings.
	public static string sAppRateUrl;

	public UIGamePlayControl uiGamePlayControl;
	public UIGameResultMenu uiGameResultMenu;
	public UILorvelinInBattle uiLorvelinInbattle;

	// True when the mission just won had no star before: its reward is the first-clear one.
	public bool IsFirstTimeBattle { get; private set; }
	// True while the result is being saved to the server.
	public bool NeedsWaitingForServer { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		BattleManager.Instance.onGameFinished += OnGameFinished;
	}

	void OnDestroy()
	{
		if (BattleManager.IsActive) BattleManager.Instance.onGameFinished -= OnGameFinished;
		if (Instance == this) Instance = null;
	}

	private void OnGameFinished(GameResult result)
	{
		if (BattleManager.Instance.battleType == EBattleType.EVENT_DAILY_SOLO) StartCoroutine(DailySoloResult(result));
		if (BattleManager.Instance.battleType != EBattleType.PVE_MISSION) return;
		BattleData battleData = BattleManager.Instance.battleData;
		Dictionary<int, PVEProgressInfo> progresses = UserProfile.current.gameInfo.pveProgressInfos;
		PVEProgressInfo info;
		if (!progresses.TryGetValue(battleData.missionId, out info))
		{
			progresses[battleData.missionId] = info = new PVEProgressInfo { missionId = battleData.missionId, chapter = battleData.chapter, level = battleData.level };
		}
		IsFirstTimeBattle = result.isWin && info.starRecord == 0;
		var rewards = new Dictionary<string, int>();
		if (result.isWin)
		{
			int stars = (int)result.rankLevel + 1;
			info.locked = false;
			info.star = Mathf.Max(info.star, stars);
			info.starRecord = Mathf.Max(info.starRecord, stars);
			info.score = Mathf.Max(info.score, result.gameScoreResult.totalScore);
			info.itemCount = Mathf.Max(info.itemCount, result.itemCount);
			info.comboCount = Mathf.Max(info.comboCount, result.gameplayComboMax);

			List<BattleData> missions = PVEDataManager.instance.chapterList.SelectMany(chapter => chapter).ToList();
			BattleData next = missions.SkipWhile(m => m.missionId != battleData.missionId).Skip(1).FirstOrDefault();
			if (next != null && (!progresses.ContainsKey(next.missionId) || progresses[next.missionId].locked))
			{
				progresses[next.missionId] = new PVEProgressInfo { missionId = next.missionId, chapter = next.chapter, level = next.level };
			}

			rewards = PVEDataManager.instance.GenerateMissionReward(battleData.missionId, IsFirstTimeBattle);
			UserProfileManager.instance.ModifyItems(rewards.Select(r => new ItemInfo { id = r.Key, count = r.Value, type = ItemTypeUtilty.GetType(r.Key) }).ToList());
		}
		UserProfileManager.instance.Save();
		if (!MonoSingleton<NetworkManager>.instance.offline)
		{
			StartCoroutine(SyncResult());
		}
		uiGameResultMenu.ShowGameResultMenu(result, battleData, rewards);
		// A first clear asks a player who has not rated yet to rate the game in its store.
		if (IsFirstTimeBattle && !UserProfile.current.gameInfo.hasRatedGame)
		{
			UIDialogRateMe.Show(LocalizationManager.Get("LOC_RATE_TITLE"), LocalizationManager.Get("LOC_RATE_CONTENT"), LocalizationManager.Get("LOC_RATE_YES"), LocalizationManager.Get("LOC_RATE_LATER")).onResult = button =>
			{
				if (button != MBButton.Option1) return;
				UserProfile.current.gameInfo.hasRatedGame = true;
				UserProfileManager.instance.Save();
				// Also on the server, where the login reads it back.
				PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { UserDataKeys.HAS_RATED, "true" } } }, null, null);
				Application.OpenURL(sAppRateUrl);
			};
		}
	}

	private IEnumerator SyncResult()
	{
		NeedsWaitingForServer = true;
		GameInfo gameInfo = UserProfile.current.gameInfo;
		var param = new SyncDataParameter
		{
			progresses = gameInfo.pveProgressInfos, gold = gameInfo.gold, energy = gameInfo.energy, experience = gameInfo.experience,
			level = gameInfo.level, dobbles = gameInfo.lorvelinInfos, powers = gameInfo.powerInfos, symbols = gameInfo.symbolInfos,
		};
		var result = MonoSingleton<NetworkManager>.instance.SendMessage<ISyncDataAPI, SyncDataParameter, SyncDataResult>(param);
		yield return StartCoroutine(result);
		NeedsWaitingForServer = false;
	}

	// A daily solo run: its score goes to the day's ranking (updateDailySolo), then the result dialog shows it; the
	// dialog's buttons lead back to the event screen or to its ranking.
	private IEnumerator DailySoloResult(GameResult result)
	{
		DailySoloEventController controller = MonoSingleton<DailySoloEventController>.instance;
		var solo = new GameDailySoloResult(result) { isWin = result.isWin, scoreToBeat = controller.GetCurrScoreToBeat(), yourOwnBestScore = controller.dailySoloOwnRankInfo.score };
		var param = new RefreshDailySoloInfoParameter { score = result.gameScoreResult.totalScore };
		var sent = MonoSingleton<NetworkManager>.instance.SendMessage<IRefreshDailySoloInfoAPI, RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult>(param);
		yield return StartCoroutine(sent);
		if (!sent.hasError) controller.dailySoloOwnRankInfo = sent.result.userRankInfo ?? controller.dailySoloOwnRankInfo;
		GameManager gm = MonoSingleton<GameManager>.instance;
		UIDialogDailySoloResult dialog = gm.uiDialogDailySoloResult;
		dialog.onClickTryAgain = BackToEvent;
		dialog.onClickLeaderBoard = () => MonoSingleton<UIContextManager>.instance.Push(gm.uiDialogEventRankingVC.gameObject, AnalyticsLogger.EScreenType.EVENT_LEADERBOARD);
		dialog.onClickClose -= BackToEvent;
		dialog.onClickClose += BackToEvent;
		dialog.gameObject.SetActive(true);
		dialog.SetResult(solo, BattleManager.Instance.battleData);
	}

	private void BackToEvent()
	{
		GameManager gm = MonoSingleton<GameManager>.instance;
		gm.uiDialogDailySoloResult.gameObject.SetActive(false);
		gm.battleSession.SetActive(false);
		MonoSingleton<UIContextManager>.instance.Push(gm.uisceneEventMainVC.gameObject, AnalyticsLogger.EScreenType.EVENT);
		MonoSingleton<UIContextManager>.instance.Push(gm.uisceneEventDailySoloVC.gameObject, AnalyticsLogger.EScreenType.EVENT_INFO);
	}
}
