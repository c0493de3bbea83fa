/*
 * Drives the login screen. On start it logs in by device id and reads title data to compare the
 * app version. It then either blocks with an update dialog, or shows the channel buttons while an
 * automatic login runs. The automatic login (StartLoginProcess) and a button-chosen channel both
 * end in StartInitPlayerProcess. That coroutine downloads CDN data, loads or creates the local
 * UserProfile, exchanges player state with the server, retries pending boxes and mail rewards, and
 * loads the main scene. A button press calls StopAllCoroutines, so any automatic step still
 * running is abandoned for the chosen channel. State passes between stages through
 * UserProfile.current, UserProfileManager, LinkedAccountInfo and the progress control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

using FB = Facebook.Unity.FB;

using Lorvelin;
using Lorvelin.Net;
using Lorvelin.Net.Channel;
using Lorvelin.Net.PlayFabImpl;
using Lorvelin.Network.SimpleS3Helper.SimpleS3Client;
using Lorvelin.WelviNor;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Login scene behaviour whose serialized references must be assigned in the scene. Awake and Start
/// dereference the buttons, texts, container and progress control without null checks, and
/// localization is used once the main scene is about to load.
/// </summary>
public class UISceneLogin : MonoBehaviour
{
	[SerializeField]
	private Button _btnLoginWithPlayground;

	[SerializeField]
	private Button _btnLoginWithFacebook;

	[SerializeField]
	private Button _btnLoginWithDeviceId;

	[SerializeField]
	private Button _btnLoginWithPlayFab;

	/// <summary>
	/// Container for the four channel buttons. It is hidden while a login runs and shown again when
	/// the version check passes or a chosen channel's login is cancelled or fails.
	/// </summary>
	[SerializeField]
	private RectTransform _rtfButtons;

	[SerializeField]
	private Text _txtVersion;

	[SerializeField]
	private Text _txtTitleId;

	/// <summary>
	/// Shows the url of a SimpleS3Client found in the scene, or stays empty when there is none.
	/// </summary>
	[SerializeField]
	private Text _txtLogUrl;

	[SerializeField]
	private UIControlLoadingProgress _ucProgress;

	[SerializeField]
	private LocalizationUniverse localization;

	/// <summary>
	/// Keys passed to LocalizationManager.Get for progress messages and the update dialog. A
	/// constant's name and its key text can differ: LOC_LOGINING reads the key LOC_LOGIN.
	/// </summary>
	private const string LOC_LOADING = "LOC_LOADING";

	private const string LOC_LOGINING = "LOC_LOGIN";

	private const string LOC_INIT_GAME = "LOC_INIT_GAME";

	private const string LOC_NOT_GETPLAYERINFO = "LOC_NOT_GETPLAYERINFO";

	private const string LOC_NOT_MAILLIST = "LOC_NOT_MAILLIST";

	private const string LOC_LOADLEVEL = "LOC_LOADLEVEL";

	private const string LOC_SHOP_DOWNLOAD_USERDATA = "LOC_SHOP_DOWNLOAD_USERDATA";

	private const string LOC_SHOP_DOWNLOAD_GAMEDATA = "LOC_SHOP_DOWNLOAD_GAMEDATA";

	private const string LOC_UPDATEVERSION = "LOC_UPDATEVERSION";

	private const string LOC_UPDATEVERSION_TITLE = "LOC_UPDATEVERSION_TITLE";

	private const string LOC_UPDATEVERSION_BUTTON = "LOC_UPDATEVERSION_BUTTON";

	/// <summary>
	/// Unity runs Awake before Start, so NetAPI and the profile manager are initialised before
	/// CheckVersionProcess sends its first request. The progress bar stays hidden until Start turns
	/// it on.
	/// </summary>
	private void Awake()
	{
		TutorialProgressRecorder.LoadNotificationSetup();

		NetAPI.Initialize();

		UserProfileManager.instance.Initialize(PlayFabConfig.TitleID);

		_ucProgress.gameObject.SetActive(false);

		_btnLoginWithPlayground.onClick.AddListener(OnClickLoginWithPlayground);
		_btnLoginWithFacebook.onClick.AddListener(OnClickLoginWithFacebook);
		_btnLoginWithDeviceId.onClick.AddListener(OnClickLoginWithDeviceId);
		_btnLoginWithPlayFab.onClick.AddListener(OnClickLoginWithPlayFab);
	}

	// Use this for initialization
	void Start ()
	{
		Debug.Log("Installing HELP SHIFT");
		// Helpshift is installed at the start of Start, whatever the later login outcome.
		Helpshift.HelpshiftSdk.getInstance().install(
			"YOUR_HELPSHIFT_API_KEY",
			"support-desk.example",
			"YOUR_HELPSHIFT_APP_ID");

        // Example: Application.version "1.4.2" is shown as "V1.4.2".
        _txtVersion.text = string.Format("V{0}", Application.version);

        DeviceInfo info = DeviceInfo.Get();

        _txtTitleId.text = PlayFabConfig.TitleID;

        SimpleS3Client logUrlBehaviour = FindObjectOfType<SimpleS3Client>();

        _txtLogUrl.text = (logUrlBehaviour == null) ? string.Empty : logUrlBehaviour.url;
		
        // The bar starts at zero with no message; CheckVersionProcess supplies the first message.
        _ucProgress.gameObject.SetActive(true);

        // The channel buttons come once the version check has passed, so a chosen channel stops only the automatic login.
        _rtfButtons.gameObject.SetActive(false);

        _ucProgress.progress = 0;

        _ucProgress.UpdateMessage(string.Empty);

        // The version check, automatic login and player init all chain off this coroutine.
        StartCoroutine(CheckVersionProcess());
	}

	/// <summary>
	/// Plays a fixed sequence of progress values and messages with waits that total 40 seconds,
	/// without any network request. Partway through it resets progress to zero and runs a second
	/// pass of messages.
	/// </summary>
	IEnumerator LoadingProcess()
	{
		_ucProgress.UpdateProgress(10);
		
		_ucProgress.UpdateMessage("Check Version");
		
		yield return new WaitForSeconds(4.0f);
		
		_ucProgress.UpdateMessage("Check Version");
		
		_ucProgress.UpdateProgress(20);
		
		yield return new WaitForSeconds(4.0f);
		
		_ucProgress.UpdateMessage("Loading");
		
		yield return new WaitForSeconds(2.0f);
		
		_ucProgress.UpdateProgress(50);
		
		yield return new WaitForSeconds(2.0f);
		
		_ucProgress.UpdateProgress(70);
		
		_ucProgress.UpdateMessage("Downloading user data");
		
		yield return new WaitForSeconds(4.0f);
		
		_ucProgress.UpdateProgress(100);
		
		_ucProgress.UpdateMessage("Initializing Game");
		
		yield return new WaitForSeconds(4.0f);
		
		_ucProgress.UpdateMessage("Load Level");
		
		_ucProgress.progress = 0;
		
		_ucProgress.UpdateMessage("Check Version");
		
		yield return new WaitForSeconds(4.0f);
		
		_ucProgress.UpdateProgress(50);
		
		_ucProgress.UpdateMessage(string.Empty);
		
		yield return new WaitForSeconds(4.0f);
		
		_ucProgress.UpdateProgress(100);
		
		_ucProgress.UpdateMessage("Loading");

		yield return new WaitForSeconds(4.0f);

		_ucProgress.UpdateMessage("Downloading user data");
		
		yield return new WaitForSeconds(4.0f);
		
		_ucProgress.UpdateMessage("Initializing Game");
		
		yield return new WaitForSeconds(4.0f);
		
		_ucProgress.UpdateMessage("Load Level");
	}

	private void OnLoginWithCustomIdResult(PlayFab.ClientModels.LoginResult result)
	{
	}

	private void OnLoginWithCustomIdError(PlayFabError error)
	{
		if (error.Error == PlayFabErrorCode.AccountNotFound)
		{
		}
		else if (error.Error == PlayFabErrorCode.AccountBanned)
		{
		}
	}

	private void OnLoginWithPlayFabSuccess(PlayFab.ClientModels.LoginResult result)
	{
	}

	/// <summary>
	/// The four channel handlers follow one pattern. SetChannel runs first so ChannelSDK.current is
	/// that channel's implementation. Every coroutine on this component is then stopped, including
	/// an automatic login or player init already under way. The buttons are hidden so they cannot
	/// be pressed twice. Finally the login starts with callbacks that either continue to player
	/// init or bring the buttons back.
	/// </summary>
	private void OnClickLoginWithPlayground()
	{
		ChannelSDK.SetChannel("zenmerix");
		
		StopAllCoroutines();
		_rtfButtons.gameObject.SetActive(false);
		
		ChannelSDK.current.Login(OnLoginSuccess, OnLoginCancel, OnLoginError);
	}
	
	private void OnClickLoginWithFacebook()
	{
		ChannelSDK.SetChannel("facebook");
		
		StopAllCoroutines();
		_rtfButtons.gameObject.SetActive(false);
		
		ChannelSDK.current.Login(OnLoginSuccess, OnLoginCancel, OnLoginError);
	}
	
	private void OnClickLoginWithDeviceId()
	{
		ChannelSDK.SetChannel("deviceid");

		StopAllCoroutines();
		_rtfButtons.gameObject.SetActive(false);

		ChannelSDK.current.Login(OnLoginSuccess, OnLoginCancel, OnLoginError);
	}
	
	private void OnClickLoginWithPlayFab()
	{
		ChannelSDK.SetChannel("playfab");

		StopAllCoroutines();
		_rtfButtons.gameObject.SetActive(false);

		ChannelSDK.current.Login(OnLoginSuccess, OnLoginCancel, OnLoginError);
	}

	/// <summary>
	/// The nickname depends on the channel: device-id users get a Guest prefix and all others a
	/// User prefix. Example: internalId "8812" gives "Guest8812" on deviceid and "User8812" on
	/// facebook. Only userId is filled on the new AccountInfo passed to player init.
	/// </summary>
	private void OnLoginSuccess(Lorvelin.Net.Channel.User user)
	{
		Debug.Log("Login Success");
		string nickname = string.Empty;

		if (user.channel == "deviceid")
		{
			nickname = string.Format("Guest{0}", user.internalId);
		}
		else
		{
			nickname = string.Format("User{0}", user.internalId);
		}

		AccountInfo accountInfo = new AccountInfo();
		accountInfo.userId = user.internalId;
		StartCoroutine(StartInitPlayerProcess(accountInfo, user.username, user.password, nickname));
	}

	/// <summary>
	/// Cancel and error only restore the buttons. The automatic login stopped by the click is not
	/// restarted, so the player has to pick a channel again.
	/// </summary>
	private void OnLoginCancel()
	{
		_rtfButtons.gameObject.SetActive(true);
	}

	private void OnLoginError(Error error)
	{
		_rtfButtons.gameObject.SetActive(true);
	}

	private void OnLoginSuccess(
		string channel,
		string internalId,
		string userId,
		string username,
		string password,
		string token)
	{
		Debug.Log("Login Success");
		string nickname = string.Empty;
		if (channel == "deviceid")
		{
			nickname = string.Format("Guest{0}", internalId);
		}
		else
		{
			nickname = string.Format("User{0}", internalId);
		}
	}

	/// <summary>
	/// Shared tail of every login. Progress moves 70, 80, 90, 100 while it downloads CDN data,
	/// writes the authenticated account into the current profile, initialises the player on the
	/// server, pulls or pushes player state, applies pending boxes and mail rewards, and loads
	/// MainScenes. A failed init, player-info, sync or mail-list request ends the coroutine with
	/// yield break, leaving the progress bar up and the buttons hidden. Display-name, nickname,
	/// box-open and attachment failures are only logged.
	/// </summary>
	IEnumerator StartInitPlayerProcess(AccountInfo accountInfo,
		string username,
		string password,
		string nickname
		)
	{
		float beginTime = 0;
		float costTime = 0;
		_ucProgress.UpdateMessage(LocalizationManager.Get(LOC_SHOP_DOWNLOAD_GAMEDATA));
		_ucProgress.UpdateProgress(70);
		{
			MonoSingleton<AnalyticsLogger>.instance.LogTimingEventStart("ResourceManager", "Update", "CDNData");
			beginTime = Time.realtimeSinceStartup;
			bool updateCompleted = false;
			// Completion is polled once per second, so the loop can notice it up to a second late,
			// and the logged time can overstate the download by that much.
			ResourceManager.instance.InitiateUpdate(() => updateCompleted = true, false);
			while (!updateCompleted) 
			{
				yield return new WaitForSeconds(1.0f);
			}
			costTime = Time.realtimeSinceStartup - beginTime;
			Debugger.Log(string.Format("Downloading CDNData takes {0:F2} seconds", costTime));
			MonoSingleton<AnalyticsLogger>.instance.LogTimingEventEnd("ResourceManager", "Update", "CDNData");
		}

		// The device profile learns the account id only when the login was for this device's
		// identifier.
		if (accountInfo.deviceId == PlayFabSettings.DeviceUniqueIdentifier)
		{
			UserProfileManager.instance.deviceProfile.account.id = accountInfo.userId;
		}

		{
			// Profiles are loaded by account id. A missing profile is replaced by a default one
			// flagged needSync, which sends the flow down the player-info download branch below
			// instead of uploading the default's local values.
			UserProfile profile = UserProfileManager.instance.Load(accountInfo.userId);
			if (profile == null)
			{
				profile = UserProfileManager.instance.CreateDefaultProfile();
				profile.profileInfo.needSync = true;
			}
			profile.account.id = accountInfo.userId;
			profile.account.username = username;
			profile.account.password = password;
			profile.account.authenticated = true;
			profile.userInfo.nickname = nickname;
			
			// Everything after this point reads and writes through UserProfile.current rather than
			// the local variable, so it must be assigned before the requests below.
			UserProfile.current = profile;
			UserProfileManager.instance.Save();
		}

		_ucProgress.UpdateProgress(80);

		_ucProgress.UpdateMessage(LocalizationManager.Get(LOC_NOT_GETPLAYERINFO));
        Debugger.Log(string.Format("<color=green>init 1</color>"));
        MonoSingleton<AnalyticsLogger>.instance.LogEvent("Account", "Login", accountInfo.userId, 0);
        Debugger.Log(string.Format("<color=green>init 2</color>"));
		{
			beginTime = Time.realtimeSinceStartup;
			IInitPlayerAPI initAPI = NetAPI.GetAPI<IInitPlayerAPI>();
			
			InitPlayerParameter initParam = new InitPlayerParameter();

			costTime = Time.realtimeSinceStartup - beginTime;
			Debugger.Log(string.Format("InitPlayer takes {0:F2} seconds", costTime));
			
			
			beginTime = Time.realtimeSinceStartup;
			
			// The init request carries an empty InitPlayerParameter; its response supplies battle
			// info, server time and battle records.
			AsyncResult<InitPlayerParameter, InitPlayerResult, NetError> initResult
				= NetworkManager.instance.SendMessage< IInitPlayerAPI, InitPlayerParameter, InitPlayerResult>(initParam);
			
			yield return StartCoroutine(initResult);
			
			if (initResult.hasError)
			{
				Debug.Log(string.Format("<color=red>init player failed!</color>"));
				
				yield break;
			}
			Debug.Log(string.Format("<color=green>init player success!</color>"));
			
			InitPlayerResult result = initResult.result;
			
			{
				
				// Battle info keeps its current value when the server omits it, whereas a missing
				// serverTime becomes 0.
				UserProfile.current.gameInfo.pvpBattleInfos	= result.battleInfos ?? UserProfile.current.gameInfo.pvpBattleInfos;
				
				TimeManager.instance.serverStampMilliseconds = result.serverTime ?? 0L;
				if (result.battleRecords != null)
				{
					foreach (var item in result.battleRecords)
					{
						// A negative defenderScore is clamped to 0 and the attacker is recorded as
						// winner. Non-friend battles are relabelled ExpireReward; friend battles
						// keep their type.
						if (item.Value.defenderScore < 0)
						{
							item.Value.defenderScore = 0;
							item.Value.winnerId = item.Value.attackerId;
							if (item.Value.BattleType != PVPBattleType.FriendBattle)
							{
								item.Value.BattleType = PVPBattleType.ExpireReward;
							}
						}
						// rivalId is the other side from this account's view. Example: for account
						// P1, attacker P1 with defender P7 gives P7, and attacker P7 with defender
						// P1 also gives P7.
						item.Value.rivalId = UserProfile.current.account.id == item.Value.attackerId ? item.Value.defenderId : item.Value.attackerId;
						// Records merge by key: a server record overwrites a local one with the
						// same key, and local records the server did not send stay.
						UserProfile.current.gameInfo.pvpBattleRecords[item.Key] = item.Value;
					}
				}

				UserProfileManager.instance.Save();

				LoginRecord record = new LoginRecord();
				record.internalId = accountInfo.userId;
				LoginRecordManager.instance.Save(record);
				
				TutorialConfig.LoadXML();
				bool needSync = UserProfile.current.profileInfo.needSync;

				// With needSync set, the server state is downloaded, and the flag is cleared and
				// saved only after that request succeeds, so a failure leaves it set. Otherwise
				// local state is pushed with SyncData.
				if (UserProfile.current.profileInfo.needSync)
				{
					IGetPlayerInfoAPI gpiApi = NetAPI.GetAPI<IGetPlayerInfoAPI>();
					
					GetPlayerInfoParameter gpiParam = new GetPlayerInfoParameter();
					
					AsyncResult<GetPlayerInfoParameter, GetPlayerInfoResult, NetError> gpiResult 
						= NetworkManager.instance.SendMessage< IGetPlayerInfoAPI, GetPlayerInfoParameter, GetPlayerInfoResult>(gpiParam);
					
					yield return StartCoroutine(gpiResult);
					
					if (gpiResult.hasError)
					{
						Debug.Log(string.Format("<color=red>get player info failed!</color>"));
						
						yield break;
					}

					UserProfile.current.profileInfo.needSync = false;
					UserProfileManager.instance.Save();
					Debug.Log(string.Format("<color=green>get player info success!</color>"));
					
					GetPlayerInfoResult result2 = gpiResult.result;
					
					// Scalars become 0 when the server leaves them null, collections keep their
					// local value, and strings become empty.
					UserProfile.current.gameInfo.gold					= result2.gold ??       0;
					UserProfile.current.gameInfo.gem					= result2.gem ??		0;
					UserProfile.current.gameInfo.onlineEnergy			= result2.onlineEnergy ?? 0;
					UserProfile.current.gameInfo.experience				= result2.experience ?? 0;
					UserProfile.current.gameInfo.level					= result2.level ??		0;
					UserProfile.current.gameInfo.duelpoint				= result2.duelPoint ?? 	0;

					UserProfile.current.gameInfo.eventDailySoloPoint		= result2.eventDailySoloPoint ?? 0;
					
					UserProfile.current.gameInfo.pveProgressInfos		= result2.pveProgressInfos ?? UserProfile.current.gameInfo.pveProgressInfos;
					UserProfile.current.gameInfo.pveChapterRewardRecords = result2.pveChapterRewardRecords ?? UserProfile.current.gameInfo.pveChapterRewardRecords;

					UserProfile.current.gameInfo.lorvelinInfos			= result2.lorvelinInfos ?? UserProfile.current.gameInfo.lorvelinInfos;
					UserProfile.current.gameInfo.powerInfos				= result2.powerInfos ?? UserProfile.current.gameInfo.powerInfos;
					UserProfile.current.gameInfo.symbolInfos 			= result2.symbolInfos ?? UserProfile.current.gameInfo.symbolInfos;
					UserProfile.current.gameInfo.inventoryItems			= result2.inventoryItems ?? UserProfile.current.gameInfo.inventoryItems;
					
					UserProfile.current.userInfo.nickname				= result2.nickname ?? string.Empty;
					UserProfile.current.userInfo.iconId					= result2.iconId ?? string.Empty;
					UserProfile.current.userInfo.iconUrl				= result2.iconUrl ?? string.Empty;

					UserProfile.current.gameInfo.loginRewardInfo		= result2.loginRewardInfo ?? UserProfile.current.gameInfo.loginRewardInfo;

					// Energy keeps its local value when absent, and the recharge clock restarts at
					// the current UTC stamp. Only this branch touches these two fields.
					UserProfile.current.gameInfo.energy					= result2.energy ?? UserProfile.current.gameInfo.energy;
					UserProfile.current.gameInfo.lastEnergyRechargeTime = TimeUtility.timeStampUTC;

					UserProfileManager.instance.Save();

					//load tutorial
					TutorialProgressRecorder.LoadFromUserData(result2.tutorialProgressInfo);
					UserProfile.current.gameInfo.hasRatedGame = result2.hasRatedGame;
					
					costTime = Time.realtimeSinceStartup - beginTime;
					Debugger.Log(string.Format("GetPlayInfo takes {0:F2} seconds", costTime));
				}
				else
				{
					// Uploads local PVE progress, experience, level, gold, energy, lorvelin, power
					// and symbol infos, plus tutorial progress. Only the error flag of the
					// response is read.
					SyncDataParameter sdParam = new SyncDataParameter();
					sdParam.progresses 	= UserProfile.current.gameInfo.pveProgressInfos;
					sdParam.experience 	= UserProfile.current.gameInfo.experience;
					sdParam.level 		= UserProfile.current.gameInfo.level;
					sdParam.gold		= UserProfile.current.gameInfo.gold;
					sdParam.energy	 	= UserProfile.current.gameInfo.energy;

					sdParam.dobbles		= UserProfile.current.gameInfo.lorvelinInfos;
					sdParam.powers		= UserProfile.current.gameInfo.powerInfos;
					sdParam.symbols		= UserProfile.current.gameInfo.symbolInfos;
					sdParam.tutorialProgress = TutorialProgressRecorder.LoadProgress();

					AsyncResult<SyncDataParameter, SyncDataResult, NetError> sdAsync 
						= NetworkManager.instance.SendMessage< ISyncDataAPI, SyncDataParameter, SyncDataResult>(sdParam);
					
					yield return StartCoroutine(sdAsync);
					
					if (sdAsync.hasError)
					{
						Debug.Log(string.Format("<color=red>sync data failed!</color>"));
						
						yield break;
					}
					
					Debug.Log(string.Format("<color=green>sync data success!</color>"));
				}
			}
			
			// Energy handling starts only after the profile has been filled from the server or
			// pushed to it.
			EnergyManager.instance.StartWork();
			
			_ucProgress.UpdateMessage(LocalizationManager.Get(LOC_INIT_GAME));
			_ucProgress.UpdateProgress(90);
			MonoSingleton<AnalyticsLogger>.instance.AutoUpload();

			costTime = Time.realtimeSinceStartup - beginTime;
			Debugger.Log(string.Format("InitPlayer takes {0:F2} seconds", costTime));
		}

		{
			// This second player-info download runs after either branch, so server values
			// overwrite the profile even when SyncData has just pushed local ones. energy and
			// lastEnergyRechargeTime are not set here.
			beginTime = Time.realtimeSinceStartup;
			
			GetPlayerInfoParameter gpiParam = new GetPlayerInfoParameter();
			
			AsyncResult<GetPlayerInfoParameter, GetPlayerInfoResult, NetError> gpiResult 
				= NetworkManager.instance.SendMessage< IGetPlayerInfoAPI, GetPlayerInfoParameter, GetPlayerInfoResult>(gpiParam);
			
			yield return StartCoroutine(gpiResult);
			
			if (gpiResult.hasError)
			{
				Debug.Log(string.Format("<color=red>get player info failed!</color>"));
				
				yield break;
			}
			
			Debug.Log(string.Format("<color=green>get player info success!</color>"));
			
			GetPlayerInfoResult result = gpiResult.result;
			
			UserProfile.current.gameInfo.gold 					= result.gold ?? 0;
			UserProfile.current.gameInfo.gem					= result.gem ?? 0;
			UserProfile.current.gameInfo.onlineEnergy			= result.onlineEnergy ?? 0;
			UserProfile.current.gameInfo.experience				= result.experience ?? 0;
			UserProfile.current.gameInfo.level					= result.level ?? 0;
			UserProfile.current.gameInfo.duelpoint				= result.duelPoint ?? 0;
			UserProfile.current.gameInfo.eventDailySoloPoint	= result.eventDailySoloPoint ?? 0;
			
			UserProfile.current.gameInfo.pveProgressInfos		= result.pveProgressInfos ?? UserProfile.current.gameInfo.pveProgressInfos;
			UserProfile.current.gameInfo.pveChapterRewardRecords = result.pveChapterRewardRecords ?? UserProfile.current.gameInfo.pveChapterRewardRecords;

			UserProfile.current.gameInfo.lorvelinInfos			= result.lorvelinInfos ?? UserProfile.current.gameInfo.lorvelinInfos;
			UserProfile.current.gameInfo.powerInfos				= result.powerInfos ?? UserProfile.current.gameInfo.powerInfos;
			UserProfile.current.gameInfo.symbolInfos 			= result.symbolInfos ?? UserProfile.current.gameInfo.symbolInfos;
			UserProfile.current.gameInfo.inventoryItems			= result.inventoryItems ?? UserProfile.current.gameInfo.inventoryItems;
			
			UserProfile.current.userInfo.nickname				= result.nickname ?? string.Empty;
			UserProfile.current.userInfo.iconId					= result.iconId ?? string.Empty;
			UserProfile.current.userInfo.iconUrl				= result.iconUrl ?? string.Empty;

			UserProfile.current.gameInfo.loginRewardInfo		= result.loginRewardInfo ?? UserProfile.current.gameInfo.loginRewardInfo;

			TutorialProgressRecorder.LoadFromUserData(result.tutorialProgressInfo);
			UserProfile.current.gameInfo.hasRatedGame = result.hasRatedGame;
		}


		costTime = Time.realtimeSinceStartup - beginTime;
		Debugger.Log(string.Format("GetPlayInfo takes {0:F2} seconds", costTime));

		//finally update display name and nickname
		if (string.IsNullOrEmpty(LinkedAccountInfo.displayName))
		{
			// Runs only when the login left LinkedAccountInfo without a display name. The title
			// display name becomes the account id, and the derived nickname is uploaded. The local
			// nickname, which the download above reset to the server's value or empty, is replaced
			// only if that upload succeeds.
			UploadTitleDisplayNameParameter displayparam = new UploadTitleDisplayNameParameter();
			displayparam.displayName = accountInfo.userId;
			AsyncResult<UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult, NetError> displayResult
				= MonoSingleton<NetworkManager>.instance.SendMessage<IUploadTitleDisplayName, UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult>(displayparam);
			yield return StartCoroutine(displayResult);
			if (displayResult.hasError)
			{
				Debug.Log(string.Format("<color=red>up displayname failed!</color>"));
			}
			else
			{
				Debug.Log(string.Format("<color=green>up displayname success!</color>"));
			}

			UploadNicknameParameter nicknameParam = new UploadNicknameParameter();
			nicknameParam.nickname = nickname ?? string.Empty;
			AsyncResult<UploadNicknameParameter, UploadNicknameResult, NetError> nicknameResult
				= MonoSingleton<NetworkManager>.instance.SendMessage<IUploadNicknameAPI, UploadNicknameParameter, UploadNicknameResult>(nicknameParam);
			yield return StartCoroutine(nicknameResult);
			if (nicknameResult.hasError)
			{
				Debug.Log(string.Format("<color=red>up load nickname failed!</color>"));
			}
			else
			{
				Debug.Log(string.Format("<color=green>up load nickname success!</color>"));
				UserProfile.current.userInfo.nickname = nickname;
				UserProfileManager.instance.Save();
			}
		}
		// The mail-list timer starts before the box retries, so the logged GetMailList time also
		// covers those retries and the reward retrieval.
		beginTime = Time.realtimeSinceStartup;
		//retry inventory
		yield return StartCoroutine(RetryOpenInventoryBox());

		//mail list
		GetMailListParameter maillistParam = new GetMailListParameter();
		// A failed mail list stops the whole process, unlike the box retries before it.
		AsyncResult<GetMailListParameter, GetMailListResult, NetError> maillistAsync
			= MonoSingleton<NetworkManager>.instance.SendMessage<IGetMailListAPI, GetMailListParameter, GetMailListResult>(maillistParam);
		yield return StartCoroutine(maillistAsync);
		if (maillistAsync.hasError)
		{
			Debug.Log(string.Format("<color=red>get mail list failed!</color>"));
			yield break;
		}
		Debug.Log(string.Format("<color=green>get mail list success!</color>"));
		GetMailListResult mlResult = maillistAsync.result;
		// Mails keep their local value when the server returns none; RetrieveMailReward then works
		// on whichever set is present.
		UserProfile.current.gameInfo.mailInfos = mlResult.mails ?? UserProfile.current.gameInfo.mailInfos;
		yield return StartCoroutine(RetrieveMailReward());

		{
			UserProfileManager.instance.Save();
		}
		costTime = Time.realtimeSinceStartup - beginTime;
		Debugger.Log(string.Format("GetMailList takes {0:F2} seconds", costTime));
		_ucProgress.UpdateProgress(100);

		_ucProgress.UpdateMessage(LocalizationManager.Get(LOC_INIT_GAME));

		beginTime = Time.realtimeSinceStartup;

		// Waits frame by frame until the control's progress reaches 100 before the load-level
		// message is shown.
		while (_ucProgress.progress < 100) 
		{
			yield return null;
		}

		_ucProgress.UpdateMessage(LocalizationManager.Get(LOC_LOADLEVEL));

		yield return null;

		// Localization reloads after all downloads and just before the main scene starts loading.
		localization.ReloadLocalization();
		
		AsyncOperation loadlevel = Application.LoadLevelAsync("MainScenes");

		// Analytics user properties are tied to the account id once login has fully succeeded.
		MonoSingleton<AnalyticsLogger>.instance.SetupUserProperties(string.Empty, accountInfo.userId, string.Empty, "dev", true);
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.LOGIN_SCENE, AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.ENavActionType.BOOT_GAME);
		
		yield return loadlevel;

		costTime = Time.realtimeSinceStartup - beginTime;
		Debugger.Log(string.Format("Loading MainScenes takes {0:F2} seconds", costTime));

		yield return null;
	}

	/// <summary>
	/// Claims attachments for mails of type 6 or 4 one at a time. Each claimed mail is removed from
	/// mailInfos after the loop, because removing entries while foreach enumerates the dictionary
	/// would throw. A failed claim leaves the mail in place.
	/// </summary>
	IEnumerator RetrieveMailReward()
	{
		List<string> toBeDeleteMailID = new List<string>();
		foreach(var mailItem in UserProfile.current.gameInfo.mailInfos)
		{
			if (mailItem.Value.type == 6 || mailItem.Value.type == 4)
			{
				IGetMailAttachmentsAPI gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
				
				GetMailAttachmentsParameter gmaParam = new GetMailAttachmentsParameter();
				gmaParam.mailIds = new List<string>{mailItem.Value.uniqueKey};
				
				AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> gmaResult = gmaApi.Execute(gmaParam);

				// Totals come from the mail's local attachment list, not from the server response.
				// Example: attachments gem×5 and gem×3 give rewards["gem"] = 8.
				Dictionary<string, int> rewards = new Dictionary<string, int>();

				yield return StartCoroutine(gmaResult);
				
				if (gmaResult.hasError)
				{
					Debug.Log(string.Format("<color=red>Re get Box reward failed!</color>"));
				}
				else
				{
					Debug.Log(string.Format("<color=green>Re get Box reward success!</color>"));

					List<ItemInfo> rewardList = mailItem.Value.attachements;

					for(int i = 0; i < rewardList.Count; ++i)
					{
						ItemInfo item = rewardList[i];
						if(rewards.ContainsKey(item.id))
						{
							rewards[item.id] += item.count;
						}
						else
						{
							rewards[item.id] = item.count;
						}
					}

					// The mail is looked up by its uniqueKey, so mailInfos must be keyed by
					// uniqueKey or this indexer throws KeyNotFoundException.
					UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;

					int gold = 0;
					Dictionary<string, int> symbols = null;
					GameDataHelper.ExchangeExtraSymbolCardsWithGold(rewards, UserProfile.current.gameInfo.symbolInfos, out symbols, out gold);
					int goldnum = 0;
					// goldnum is the server's gold item count minus local gold, read before
					// UpdateItems applies the items. Example: 1500 from the server and 1200
					// locally give 300. With several gold items the last one wins.
					foreach (ItemInfo item in gmaResult.result.items)
					{
						if (item.type == ItemType.Gold)
						{
							goldnum = item.count - UserProfile.current.gameInfo.gold;
						}
					}
					// Unlock listeners are registered just before the profile update and removed
					// one frame after it. Unlocks raised by UpdateItems, UpdateInventory or during
					// that frame land in UIDialogNewUnlocked's lists.
					EventDispatcher.Instance.DispatchEvent("LorvelinChanged", "fromOpenBox");
					EventDispatcher.Instance.RegistEventListener("LorvelinUnlocked", new EventDispatcher.EventCallback(this.OnLorvelinUnlocked));
					EventDispatcher.Instance.RegistEventListener("PowerUnlocked", new EventDispatcher.EventCallback(this.OnPowerUnlocked));
					
					UserProfileManager.instance.UpdateItems(gmaResult.result.items);
					UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
					UserProfileManager.instance.Save();

					yield return null;
					EventDispatcher.Instance.RemoveEventListener("LorvelinUnlocked", new EventDispatcher.EventCallback(this.OnLorvelinUnlocked));
					EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", new EventDispatcher.EventCallback(this.OnPowerUnlocked));
					if (rewards.Count > 0)
					{
						StringBuilder sb = new StringBuilder();
						sb.Append("<color=green> reward:");
						// The log walks a copy of the entries, so rewards can gain an SC entry
						// mid-loop without breaking the enumeration. Entries are listed only when
						// goldnum is positive.
						List<KeyValuePair<string, int>> rewardsList = new List<KeyValuePair<string, int>>(rewards);
						if (goldnum > 0)
						{
							for (int j = 0; j < rewardsList.Count; j++)
							{
								if (rewardsList[j].Key.ToLower().StartsWith("gacha_gold"))
								{
									rewards["SC"] = goldnum;
								}
								sb.AppendFormat("{0} x {1} ", rewardsList[j].Key, rewardsList[j].Value);
							}
						}
						sb.Append("</color>");
						Debug.Log(sb.ToString());
					}

					toBeDeleteMailID.Add(mailItem.Key);
				}
			}
		}

		foreach(string mailKey in toBeDeleteMailID)
		{
			UserProfile.current.gameInfo.mailInfos.Remove(mailKey);
		}
	}

	/// <summary>
	/// Adds the unlocked id once and ignores repeats. eventValue must be a string or the cast
	/// throws InvalidCastException.
	/// </summary>
	private void OnLorvelinUnlocked(EventBase eb)
	{
		if (!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
		{
			UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
		}
	}

	private void OnPowerUnlocked(EventBase eb)
	{
		if (!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue))
		{
			UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
		}
	}

	/// <summary>
	/// Reopens every inventory stack whose id starts with Bx_, sending one request per unit.
	/// Example: with count 3, a failure on the second request stops that stack with one success,
	/// and the stack stays unchanged. Three successes remove it once enumeration has finished.
	/// </summary>
	private IEnumerator RetryOpenInventoryBox()
	{
		int count = 0;

		List<string> toBeDeleteInventory = new List<string>();
		foreach(var item in UserProfile.current.gameInfo.inventoryItems)
		{
			if (item.Value.id.StartsWith("Bx_"))
			{
				// Reset per stack so the comparison with item.Value.count reflects only that
				// stack's successes.
				count = 0;
				for (int i = 0; i < item.Value.count; ++i)
				{
					OpenBoxParameter obParam = new OpenBoxParameter();
					
					obParam.uid = item.Value.uid;
					obParam.id = item.Value.id;
					
					AsyncResult<OpenBoxParameter, OpenBoxResult, NetError> obResult = NetworkManager.instance.SendMessage<IOpenBoxAPI, OpenBoxParameter, OpenBoxResult>(obParam);
					yield return StartCoroutine(obResult);
					
					if (obResult.hasError)
					{
						Debug.Log(string.Format("<color=red>Reopen box failed!</color>"));
						break;
					}
					else
					{
						Debug.Log(string.Format("<color=green>Reopen box success!</color>"));
						++count;
					}
				}

				if (count == item.Value.count)
				{
					toBeDeleteInventory.Add(item.Key);
				}
			}
		}

		yield return null;

		// Removal waits until enumeration ends, because changing the dictionary inside its foreach
		// would throw.
		foreach(string keyItem in toBeDeleteInventory)
		{
			UserProfile.current.gameInfo.inventoryItems.Remove(keyItem);
		}
	}

	/// <summary>
	/// Automatic login that tries a WelviNor custom id, then a Facebook token, then the device id.
	/// A later success overwrites an earlier one, and the device id is tried only while accountInfo
	/// is still null. Afterwards it publishes the linked ids, uploads the push notification id,
	/// derives a nickname and starts player init.
	/// </summary>
	IEnumerator StartLoginProcess()
	{
		_ucProgress.UpdateProgress(10);
		Debugger.Log(string.Format("<color=green>Begin init sdks</color>"));
		MonoSingleton<WelviNorSDK>.instance.Initialize();

		// Waits every frame until the Facebook SDK reports initialised, since FB.IsLoggedIn and
		// the access token below depend on it.
		if (!FB.IsInitialized)
		{
			FB.Init(delegate()
			        {
				Debugger.Log(string.Format("<color=green>Success init facebook</color>"));
			}, delegate(bool shown)
			        {
				Debugger.Log(string.Format("<color=red>facebook Show Unity</color>"));
			}, null);
			
			while(!FB.IsInitialized) yield return null;
		}
		Debugger.Log(string.Format("<color=green>End init sdks</color>"));
		_ucProgress.UpdateProgress(15);

		Debugger.Log(string.Format("<color=green>Begin login</color>"));
		string userId = string.Empty;
		AccountInfo accountInfo = null;
		{
			if (WelviNorSDK.instance.user != null)
			{
				Lorvelin.WelviNor.User user = WelviNorSDK.instance.user;
				string customId = WelviNorUtils.GetCustomId(user.userid);
				
				LoginWithCustomIdParameter lwcParam = new LoginWithCustomIdParameter();
				
				lwcParam.customId 		= customId;
				// With createAccount false this path only logs into existing accounts.
				lwcParam.createAccount 	= false;
				
				AsyncResult<LoginWithCustomIdParameter, Lorvelin.Net.LoginResult, NetError> lwcAsync 
					= NetworkManager.instance.SendMessage<ILoginWithCustomIdAPI, LoginWithCustomIdParameter, Lorvelin.Net.LoginResult>(lwcParam);
				
				yield return StartCoroutine(lwcAsync);
				
				if (lwcAsync.hasError)
				{
					Debug.Log("Login with customId error");
				}
				else
				{
					userId = lwcAsync.result.id;
					accountInfo = lwcAsync.result.accountInfo;
					if(accountInfo != null)
					{
						accountInfo.userId = userId;
					}

					AddGenericIdParameter agParam = new AddGenericIdParameter();
					
					// After a custom-id login the same id is linked as a generic id under the
					// service name zenmerix. The error handler returns false for every error, and
					// a failure is only logged.
					agParam.serviceName = "zenmerix";
					agParam.genericId 	= customId;
					
					AsyncResult<AddGenericIdParameter, AddGenericIdResult, NetError> agAsync 
						= NetworkManager.instance.SendMessage<IAddGenericIdAPI, AddGenericIdParameter, AddGenericIdResult>(agParam, null, null, true, 0, false, 
						(NetError ex)=>{
							//nouse to tell player
							return false;
						});
					
					yield return StartCoroutine(agAsync);
					if (agAsync.hasError)
					{
						Debug.Log("Add genericId error");
					}
				}
			}
			
			if (FB.IsLoggedIn)
			{
				// Access Token
				Debugger.Log(string.Format("<color=green>Facebook \n{0}</color>", Facebook.Unity.AccessToken.CurrentAccessToken.ToString()));
				
				Debugger.Log(string.Format("<color=green>Begin login facebook</color>"));
				
				LoginWithFacebookParameter lwfParam = new LoginWithFacebookParameter();
				
				lwfParam.facebookToken 	= Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
				lwfParam.createAccount 	= false;

				AsyncResult<LoginWithFacebookParameter, Lorvelin.Net.LoginResult, NetError> lwfAsync 
					= NetworkManager.instance.SendMessage<ILoginWithFacebookAPI, LoginWithFacebookParameter, Lorvelin.Net.LoginResult>(lwfParam, null, null, true, 0, false, 
					(NetError ex)=>{
						return ex.code != ErrorCode.AccountNotFound;
					});
				
				yield return StartCoroutine(lwfAsync);
				
				if (lwfAsync.hasError)
				{
					if (lwfAsync.error.code == ErrorCode.AccountNotFound)
					{
						FB.LogOut();
					}
				}
				else
				{
					ChannelSDK.SetChannel("facebook");
					userId = lwfAsync.result.id;
					accountInfo = lwfAsync.result.accountInfo;
					if(accountInfo != null)
					{
						accountInfo.userId = userId;
					}
				}
				Debugger.Log(string.Format("<color=green>End login facebook</color>"));
			}
			
			// Reached when neither earlier login produced accountInfo, including a successful
			// login whose result carried none. createAccount true lets a new device get an
			// account.
			if(accountInfo == null)
			{
				//device id login
				
				LoginWithDeviceIdParameter ldParam = new LoginWithDeviceIdParameter();
				ldParam.createAccount 	= true;
				ldParam.deviceId		= PlayFabSettings.DeviceUniqueIdentifier;
				Debug.Log("Device Id: " + ldParam.deviceId);
				ldParam.deviceModel 	= SystemInfo.deviceModel;
				ldParam.os				= SystemInfo.operatingSystem;
				
				AsyncResult<LoginWithDeviceIdParameter, Lorvelin.Net.LoginResult, NetError> ldResult 
					= NetworkManager.instance.SendMessage<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, Lorvelin.Net.LoginResult>(ldParam);
				yield return StartCoroutine(ldResult);

				_ucProgress.UpdateProgress(5);
				
				Debugger.Log(string.Format("<color=green>end login with deviceId</color>"));
				
				if (ldResult.error != null)
				{
					Debugger.Log(string.Format("<color=red>Login with device id {0} failed</color>", ldResult.error.message));
					yield break;
				}
				Debugger.Log(string.Format("<color=green>end login with deviceId success</color>"));
				
				ChannelSDK.SetChannel("deviceid");
				userId = ldResult.result.id;
				accountInfo = ldResult.result.accountInfo;
				if(accountInfo != null)
				{
					accountInfo.userId = userId;
				}
			}

			// Reads LinkedAccountInfo.facebookId before the block below assigns it from
			// accountInfo.
			MonoSingleton<AnalyticsLogger>.instance.SetupFacebookId(LinkedAccountInfo.facebookId);
			
			if (accountInfo != null)
			{
				string oldFacebookName = accountInfo.facebookName;
				// These values include the displayName that StartInitPlayerProcess checks before
				// uploading a display name and nickname.
				LinkedAccountInfo.welvinorId = accountInfo.welvinorId;
				LinkedAccountInfo.facebookId = accountInfo.facebookId;
				LinkedAccountInfo.displayName = accountInfo.nickName;
				
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("playfabId: {0}\n", LinkedAccountInfo.playfabId);
				sb.AppendFormat("welvinorId: {0}", LinkedAccountInfo.welvinorId);
				sb.AppendFormat("facebookId: {0}\n", LinkedAccountInfo.facebookId);
				sb.AppendFormat("facebookName: {0}\n", oldFacebookName);
				Debugger.Log(string.Format("<color=green>{0}</color>", sb.ToString()));
			}

			MonoSingleton<OneSignalManager>.instance.Initialize();
			MonoSingleton<LocalNotificationManager>.instance.Initialize();
			
			bool finished = false;
			string nid = null;
			string ntoken = null;
			
			// The callback sets finished, and the loop below yields each frame until it runs, so
			// player init does not start before the push id is known.
			OneSignalManager.instance.GetUserID(
				(string nuid, string token) =>
			{
				nid = nuid;
				ntoken = token;
				finished = true;
			});

			while (!finished) 
			{
				yield return null;
			}
			
			Debugger.Log(string.Format("<color=red>notification userId {0} pushtoken {1}</color>", nid ?? string.Empty, ntoken ?? string.Empty));

			Debugger.Log(string.Format("<color=green>begin upload notification id</color>"));

			UpdateUserDataRequest uuRequest = new UpdateUserDataRequest();
			uuRequest.Data = new Dictionary<string, string>();
			Debugger.Log(string.Format("<color=green>notification id {0}</color>", nid ?? string.Empty));
			// A missing push id is stored as an empty string rather than null.
			uuRequest.Data["PushNotificationId"] = nid ?? string.Empty;

			UpdateUserDataResult uuResult = null;
			PlayFabError uuError = null;

			PlayFabClientAPI.UpdateUserData(uuRequest, 
				(UpdateUserDataResult r) => {
					Debugger.Log(string.Format("<color=green>upload notification id result</color>"));
					uuResult = r;
				}, 
				(PlayFabError e) =>
				{
					Debugger.Log(string.Format("<color=green>upload notification id error {0}</color>", e.ErrorMessage));
					uuError = e;
				});

			// Either callback ends the wait; the outcome is only logged, and login continues
			// regardless.
			while(uuError == null && uuResult == null)
			{
				yield return null;
			}

			Debugger.Log(string.Format("<color=green>end upload notification id</color>"));

			// Example: userId "9F3A71C2" gives nickname "User9F3A". userId needs at least four
			// characters for Substring.
			string nickname = string.Format("User{0}", userId.Substring(0, 4));
			
			// Player init runs as its own coroutine, so FyberManager is initialised straight away
			// without waiting for it.
			StartCoroutine(StartInitPlayerProcess(accountInfo, string.Empty, string.Empty, nickname));

			MonoSingleton<FyberManager>.instance.Initialize(userId);
		}
	}

	/// <summary>
	/// Logs in by device id and reads title data before any channel choice is offered. Either
	/// failure ends the coroutine with the progress bar up and no buttons shown.
	/// </summary>
	IEnumerator CheckVersionProcess()
	{
		_ucProgress.UpdateMessage(LocalizationManager.Get(LOC_LOGINING));

		LoginWithDeviceIdParameter ldParam = new LoginWithDeviceIdParameter();
		ldParam.createAccount 	= true;
		ldParam.deviceId		= PlayFabSettings.DeviceUniqueIdentifier;
		ldParam.deviceModel 	= SystemInfo.deviceModel;
		ldParam.os				= SystemInfo.operatingSystem;
		
		AsyncResult<LoginWithDeviceIdParameter, Lorvelin.Net.LoginResult, NetError> ldResult 
			= NetworkManager.instance.SendMessage<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, Lorvelin.Net.LoginResult>(ldParam);
		yield return StartCoroutine(ldResult);
		_ucProgress.UpdateProgress(5);
		
		Debugger.Log(string.Format("<color=green>end login with deviceId</color>"));
		
		if (ldResult.error != null)
		{
			Debugger.Log(string.Format("<color=red>Login with device id {0} failed</color>", ldResult.error.message));
			yield break;
		}
		Debugger.Log(string.Format("<color=green>end login with deviceId success</color>"));

		_ucProgress.UpdateProgress(10);

		Debugger.Log(string.Format("<color=green>Begin get title data</color>"));
		GetServerDataParameter gsParam = new GetServerDataParameter();
		AsyncResult<GetServerDataParameter, GetServerDataResult, NetError> gsResult
			= NetworkManager.instance.SendMessage<IGetServerDataAPI, GetServerDataParameter, GetServerDataResult>(gsParam);
		yield return StartCoroutine(gsResult);

		if (gsResult.error != null)
		{
			Debugger.Log(string.Format("<color=red>Get title data failed with error: {0}</color>", gsResult.error.message));
			yield break;
		}
		Debugger.Log(string.Format("<color=green>Get title data failed with success</color>"));

		string appversion = gsResult.result.appVersion;
		string appurl = gsResult.result.appUrl;
		// The rate url is stored whether or not the version fields below are present.
		UIManagerForBattle.sAppRateUrl = gsResult.result.appRateUrl;

		// A missing version or url skips the comparison and continues as if the app were current.
		if (string.IsNullOrEmpty(appversion) || string.IsNullOrEmpty(appurl))
		{
			Debugger.Log(string.Format("<color=red>App version or url is null, {0}, {1}</color>", appversion, appurl));
			_rtfButtons.gameObject.SetActive(true);
			StartCoroutine(StartLoginProcess());
			yield break;
		}

		Debugger.Log(string.Format("<color=green>LocalVersion = {0}, ServerVersion = {1}", Application.version, appversion));

		// When AppVersionUtils.Lower returns true for the local and server versions, the dialog is
		// the only way on. Close quits, Option1 opens appurl and quits, and the coroutine ends
		// without showing the buttons.
		if(AppVersionUtils.Lower(Application.version, gsResult.result.appVersion))
		{
			MessageBox mb = MessageBox.Show(LocalizationManager.Get(LOC_UPDATEVERSION_TITLE), LocalizationManager.Get(LOC_UPDATEVERSION), MBButtonStyle.OneButton,
				LocalizationManager.Get(LOC_UPDATEVERSION_BUTTON));
			mb.onResult = new Callback<MessageBox, MBButton>((MessageBox m, MBButton btnId) =>
	            {
					if (btnId == MBButton.Close)
					{
						Debugger.Log("OnClick Close Button");
						Application.Quit();
					}
					else if(btnId == MBButton.Option1)
					{
						Debugger.Log("OnClick Option1 Button");
						Application.OpenURL(appurl);
						Application.Quit();
					}
				}
			);
			yield break;
		}

		// The buttons and the automatic login start together, so pressing a button overrides the
		// automatic login while it is still running.
		_rtfButtons.gameObject.SetActive(true);
		StartCoroutine(StartLoginProcess());
	}
}
