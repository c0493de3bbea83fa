/*
 * Drives the login screen: account login, registration and device-ID guest login each run as a
 * chain of coroutines that ends in StartInitPlayerProcess. Most requests go through
 * NetworkManager.SendMessage, which returns a result object that is run as a nested coroutine and
 * then checked through hasError. Any failure logs a message and stops the chain with yield break.
 * Along the way the code keeps UserProfile.current and the UserProfileManager store in step with
 * server replies, saving after each step, then waits for a resource update and loads MainScenes.
 * The outer coroutines show the loading overlay before the chain and hide it when the chain
 * returns, whether it failed or not.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using PlayFab;
using PlayFab.ClientModels;

using Lorvelin.Net;
using Lorvelin.Network.SimpleS3Helper.SimpleS3Client;

public class LoginPanel : MonoBehaviour
{
    //登录界面
    public Toggle loginToggle;
    public Toggle registerToggle;
    public InputField username;
    public InputField password;             //用于登录和注册
    public InputField email;                //用于注册
    /// <summary>
    /// Shown only in register mode, as set by InitUI.
    /// </summary>
    public GameObject emailObj;
    public GameObject LoginButton;
    public GameObject registerButton;

    [SerializeField]
    private GameObject _debugInfoPanel;

    [SerializeField]
    private Text _txtTitleId;

    [SerializeField]
    private Text _txtLogUrl;

    /// <summary>
    /// Holds the device description built in Start; it is only logged.
    /// </summary>
    string message = string.Empty;        // 机器信息

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Runs in Awake so NetAPI is initialized before Start and before any button handler can
        // start a login coroutine.
        NetAPI.Initialize();
    }

    // Use this for initialization
    void Start()
    {
        // A login from here plays online again after a guest session.
        MonoSingleton<NetworkManager>.instance.offline = false;
        DeviceInfo deviceInfo = DeviceInfo.Get();
        message = deviceInfo.ToString();

        //添加访问日志
        
        Debug.Log(message);


        // The title ID and the log upload URL fill the debug panel; the URL is empty when no
        // SimpleS3Client exists in the scene.
        _txtTitleId.text = Lorvelin.Net.PlayFabImpl.PlayFabConfig.TitleID;

        var s3Client = FindObjectOfType<SimpleS3Client>();
        _txtLogUrl.text = (s3Client == null ? string.Empty : s3Client.url);
        InitUI();
    }

    void OnGUI()
    {
        // OnGUI runs on every GUI event, so the debug panel follows Debugger.ShowDebug as soon as
        // that flag changes.
        _debugInfoPanel.SetActive(Debugger.ShowDebug);
    }

    private void InitUI()
    {
        // Register mode shows the email field and register button and hides the login button;
        // otherwise the email field and register button are hidden, the login button is left as it
        // is, and the login toggle is turned on.
        if (registerToggle.isOn == true)
        {
            emailObj.SetActive(true);
            registerButton.SetActive(true);
            LoginButton.SetActive(false);
            registerToggle.isOn = true;
        }
        else
        {
            emailObj.SetActive(false);
            registerButton.SetActive(false);
            loginToggle.isOn = true;
        }
    }
    //切换登录请求函数
    public void OnClickLogin()
    {
        Debug.Log("OnClickLogin");
        StartCoroutine(Login(username.text, password.text));
    }

    public void OnClickRegister()
    {
        // The current profile is cleared before registering; StartLoginProcess sets it again once
        // registration succeeds.
        UserProfile.current = null;
        Debug.Log("OnClickRegister");
        StartCoroutine(Register(username.text, password.text, email.text));
    }

    //用设备id的方式，登录游戏
    public void GuestLogin()
    {
        StartCoroutine(LoginWithDeviceID());
    }

    //根据名和密码登录到游戏
    private IEnumerator Login(string username, string password)
    {
        // Empty fields stop here, before the loading overlay is shown, so there is nothing to
        // hide.
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
        {
            Debug.LogFormat("<color=red>{0}</color>", "invalid params in login!");
            yield break;
        }

        MonoSingleton<LoadingManager>.instance.ShowLoading();
        this.username.text = username;
        this.password.text = password;

        yield return StartCoroutine(StartLoginProcess(username, password));

        // Reached on success and on failure alike, since the inner chain ends with yield break
        // rather than an exception, so the fields are cleared and the overlay hidden either way.
        this.username.text = string.Empty;
        this.password.text = string.Empty;

        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    //注册
    private IEnumerator Register(string username, string password, string email)
    {
        // All three fields are required; a missing one aborts before the overlay appears.
        if (string.IsNullOrEmpty(username) ||
            string.IsNullOrEmpty(password) ||
            string.IsNullOrEmpty(email))
        {
            Debug.LogFormat("<color=red>{0}</color>", "invalid params in register!");
            yield break;
        }

        MonoSingleton<LoadingManager>.instance.ShowLoading();

        yield return StartCoroutine(StartRegisterProcess(username, password, email));

        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    private IEnumerator StartLoginProcess(string username, string password)
    {
        // Real time since startup is used for the duration log, so the measured time does not
        // depend on Time.timeScale.
        float beginTime = Time.realtimeSinceStartup;

        MonoSingleton<AnalyticsLogger>.instance.LogTimingEventStart(
            "Account",
            "Login",
            "Login"
            );

        // The locally stored profile for this username, or whatever Load returns when there is
        // none, becomes current before the server is contacted.
        UserProfile.current = UserProfileManager.instance.Load(username);

        MonoSingleton<LoadingManager>.instance.UpdateProgress("Login");

        ILoginAPI loginApi = NetAPI.GetAPI<ILoginAPI>();
        var loginParam = new LoginParameter();
        loginParam.username = username;
        loginParam.password = password;

        // The result's hasError and result fields are read only after the nested coroutine below
        // has finished.
        var loginResult = MonoSingleton<NetworkManager>.instance.SendMessage
            <ILoginAPI, LoginParameter, Lorvelin.Net.LoginResult>(loginParam);
        yield return StartCoroutine(loginResult);

        if (loginResult.hasError)
        {
            Debug.LogFormat("<color=red>{0}</color>", "login failed!");

            // The saved login record is deleted only when online; a failure in offline mode keeps
            // it.
            if (MonoSingleton<NetworkManager>.instance.offline == false)
            {
                Debug.LogFormat("<color=red>deleting login record.</color>");
                LoginRecordManager.instance.Delete();
            }

            yield break;
        }

        Debug.LogFormat("<color=green>{0}</color>", "login success!");

        // The record keeps the username and password as entered, plus the local time of this
        // login.
        LoginRecord record = new LoginRecord();
        record.username = username;
        record.password = password;
        record.date = System.DateTime.Now;

        Debug.LogFormat("<color=green>saving login record: username {0}, date {1}</color>", record.username, record.date);

        LoginRecordManager.instance.Save(record);

        float endTime = Time.realtimeSinceStartup;
        float costTime = endTime - beginTime;
        Debugger.Log(string.Format("Login takes {0:F2} seconds", costTime));

        MonoSingleton<AnalyticsLogger>.instance.LogTimingEventEnd(
            "Account",
            "Login",
            "Login"
            );
        // The server's account id becomes the user id, and for account logins the username doubles
        // as the nickname.
        yield return StartCoroutine(StartInitPlayerProcess(loginResult.result.id, username, password, username));
    }

    private IEnumerator StartRegisterProcess(string username, string password, string email)
    {
        MonoSingleton<LoadingManager>.instance.UpdateProgress("Register");

        IRegisterAPI regApi = NetAPI.GetAPI<IRegisterAPI>();
        var regParam = new RegisterParameter();
        regParam.username = username;
        regParam.password = password;
        regParam.email = email;

        var regResult = MonoSingleton<NetworkManager>.instance.SendMessage
            <IRegisterAPI, RegisterParameter, RegisterResult>(regParam);
        yield return StartCoroutine(regResult);

        if (regResult.hasError)
        {
            Debug.LogFormat("<color=red>{0}</color>", "register failed!");

            yield break;
        }

        Debug.LogFormat("<color=green>{0}</color>", "register success!");

        // A successful registration logs in straight away with the same credentials, so the user
        // reaches player setup without a second click.
        yield return StartCoroutine(StartLoginProcess(username, password));
    }

    private IEnumerator StartInitPlayerProcess(string userid, string username, string password, string nickname)
    {
        // Steps run in a fixed order: InitPlayer, GetPlayerInfo, an optional nickname upload,
        // GetMailList, a resource update, then loading MainScenes; a failed request stops the
        // remaining steps, leaving the profile saved as far as the chain got.
        MonoSingleton<AnalyticsLogger>.instance.LogEvent(
           "Account",
           "Login",
           userid, 
           0);

        float beginTime = 0;

        MonoSingleton<LoadingManager>.instance.UpdateProgress("InitPlayer");

        bool newProfile = false;

        // An unknown username gets a fresh profile, and newProfile decides below whether local
        // data is sent up or server data is taken down.
        UserProfile profile = UserProfileManager.instance.Load(username);
        if (profile == null)
        {
            profile = new UserProfile();
            newProfile = true;
        }

        // The account fields are overwritten on every login, and the profile is made current and
        // saved before any further request.
        profile.account.id = userid;
        profile.account.username = username;
        profile.account.password = password;
        profile.account.authenticated = true;
        profile.userInfo.nickname = nickname;

        UserProfile.current = profile;
        UserProfileManager.instance.Save();

        // The first InitPlayer timing spans only the building of initParam, because the clock
        // restarts here after the profile is saved.
        beginTime = Time.realtimeSinceStartup;

        IInitPlayerAPI initAPI = NetAPI.GetAPI<IInitPlayerAPI>();
        var initParam = new InitPlayerParameter();

        // An existing profile sends its local progress, currency, energy and collections and
        // starts energy tracking right away; a new profile sends a default parameter and starts
        // energy tracking only after the server energy arrives further down.
        if (newProfile == false)
        {
            MonoSingleton<EnergyManager>.instance.StartWork();

            initParam.progresses = UserProfile.current.gameInfo.pveProgressInfos;
            initParam.experience = UserProfile.current.gameInfo.experience;
            initParam.level = UserProfile.current.gameInfo.level;
            initParam.gold = UserProfile.current.gameInfo.gold;
            initParam.energy = UserProfile.current.gameInfo.energy;
            initParam.dobbles = UserProfile.current.gameInfo.lorvelinInfos;
            initParam.powers = UserProfile.current.gameInfo.powerInfos;
            initParam.symbols = UserProfile.current.gameInfo.symbolInfos;
        }

        float costTime = Time.realtimeSinceStartup - beginTime;

        Debugger.Log(string.Format("InitPlayer takes {0:F2} seconds", costTime));

        beginTime = Time.realtimeSinceStartup;

        var initResult = MonoSingleton<NetworkManager>.instance.SendMessage
            <IInitPlayerAPI, InitPlayerParameter, InitPlayerResult>(initParam);
        yield return StartCoroutine(initResult);

        if (initResult.hasError)
        {
            Debug.LogFormat("<color=red>{0}</color>", "init player failed!");

            yield break;
        }

        Debug.LogFormat("<color=green>{0}</color>", "init player success!");

        {
            InitPlayerResult result = initResult.result;
            // A null battle list from the server keeps the local value, while a missing server
            // time becomes 0.
            UserProfile.current.gameInfo.pvpBattleInfos = result.battleInfos ?? UserProfile.current.gameInfo.pvpBattleInfos;
            TimeManager.instance.serverStampMilliseconds = result.serverTime ?? 0;
            if (result.battleRecords != null)
            {
                foreach (var pair in result.battleRecords)
                {
                    // The rival is the side that is not the current account: for account id A with
                    // attacker A and defender B, rivalId is B; if the account is neither side, the
                    // attacker is taken. Records are merged by key, so existing keys are replaced
                    // and others kept.
                    pair.Value.rivalId = UserProfile.current.account.id == pair.Value.attackerId ? pair.Value.defenderId : pair.Value.attackerId;
                    UserProfile.current.gameInfo.pvpBattleRecords[pair.Key] = pair.Value;
                }
            }
        }

        UserProfileManager.instance.Save();

        MonoSingleton<AnalyticsLogger>.instance.AutoUpload();

        costTime = Time.realtimeSinceStartup - beginTime;

        Debugger.Log(string.Format("InitPlayer takes {0:F2} seconds", costTime));

        beginTime = Time.realtimeSinceStartup;

        MonoSingleton<LoadingManager>.instance.UpdateProgress("Get PlayerInfo");

        // get player infomation
        IGetPlayerInfoAPI gpiApi = NetAPI.GetAPI<IGetPlayerInfoAPI>();
        var gpiParam = new GetPlayerInfoParameter();

        var gpiResult = MonoSingleton<NetworkManager>.instance.SendMessage
            <IGetPlayerInfoAPI, GetPlayerInfoParameter, GetPlayerInfoResult>(gpiParam);
        yield return StartCoroutine(gpiResult);

        if (gpiResult.hasError)
        {
            Debug.LogFormat("<color=red>{0}</color>", "get player info failed!");

            yield break;
        }

        Debug.LogFormat("<color=green>{0}</color>", "get player info success!");

        {
            GetPlayerInfoResult result = gpiResult.result;
            // Numeric fields missing from the reply reset to 0 instead of keeping local values,
            // unlike the list fields below, which fall back to the local data.
            UserProfile.current.gameInfo.gold = result.gold ?? 0;
            UserProfile.current.gameInfo.gem = result.gem ?? 0;
            UserProfile.current.gameInfo.onlineEnergy = result.onlineEnergy ?? 0;
            UserProfile.current.gameInfo.experience = result.experience ?? 0;
            UserProfile.current.gameInfo.level = result.level ?? 0;
            UserProfile.current.gameInfo.duelpoint = result.duelPoint ?? 0;
            UserProfile.current.gameInfo.eventDailySoloPoint = result.eventDailySoloPoint ?? 0;
            UserProfile.current.gameInfo.pveProgressInfos = result.pveProgressInfos ?? UserProfile.current.gameInfo.pveProgressInfos;
            UserProfile.current.gameInfo.pveChapterRewardRecords = result.pveChapterRewardRecords ?? UserProfile.current.gameInfo.pveChapterRewardRecords;
            UserProfile.current.gameInfo.lorvelinInfos = result.lorvelinInfos ?? UserProfile.current.gameInfo.lorvelinInfos;
            UserProfile.current.gameInfo.powerInfos = result.powerInfos ?? UserProfile.current.gameInfo.powerInfos;
            UserProfile.current.gameInfo.symbolInfos = result.symbolInfos ?? UserProfile.current.gameInfo.symbolInfos;
            UserProfile.current.gameInfo.inventoryItems = result.inventoryItems ?? UserProfile.current.gameInfo.inventoryItems;
            // A missing nickname becomes empty, which makes the nickname upload step run.
            UserProfile.current.userInfo.nickname = result.nickname ?? string.Empty;
            UserProfile.current.userInfo.iconId = result.iconId ?? string.Empty;
            UserProfile.current.userInfo.iconUrl = result.iconUrl ?? string.Empty;
            UserProfile.current.gameInfo.loginRewardInfo = result.loginRewardInfo ?? UserProfile.current.gameInfo.loginRewardInfo;

            if (newProfile)
            {
                // Only a new profile takes its energy from the server, stamps the recharge time as
                // now and then starts energy tracking, mirroring the earlier branch for existing
                // profiles.
                UserProfile.current.gameInfo.energy = result.energy ?? UserProfile.current.gameInfo.energy;
                UserProfile.current.gameInfo.lastEnergyRechargeTime = TimeUtility.timeStampUTC;
                MonoSingleton<EnergyManager>.instance.StartWork();
            }
        }
        UserProfileManager.instance.Save();

        costTime = Time.realtimeSinceStartup - beginTime;

        Debugger.Log(string.Format("GetPlayInfo takes {0:F2} seconds", costTime));

        // The nickname passed in, the username or Guest plus the account id, is uploaded only when
        // the server returned none, and is stored locally after the upload succeeds.
        if (string.IsNullOrEmpty(UserProfile.current.userInfo.nickname))
        {
            MonoSingleton<LoadingManager>.instance.UpdateProgress("Upload Nickname");

            UploadNicknameParameter param = new UploadNicknameParameter();
            param.nickname = nickname ?? string.Empty;
            var upResult = MonoSingleton<NetworkManager>.instance.SendMessage
                <IUploadNicknameAPI, UploadNicknameParameter, UploadNicknameResult>(param);
            yield return StartCoroutine(upResult);

            if (upResult.hasError)
            {
                Debug.LogFormat("<color=red>{0}</color>", "up load nickname failed!");

                yield break;
            }

            Debug.LogFormat("<color=green>{0}</color>", "up load nickname success!");

            UserProfile.current.userInfo.nickname = nickname;
            UserProfileManager.instance.Save();
        }

        beginTime = Time.realtimeSinceStartup;

        MonoSingleton<LoadingManager>.instance.UpdateProgress("Get Mail List");

        IGetMailListAPI mlApi = NetAPI.GetAPI<IGetMailListAPI>();
        var mlParam = new GetMailListParameter();

        // The mail list is fetched through the API's own Execute rather than
        // NetworkManager.SendMessage.
        var miResult = mlApi.Execute(mlParam);
        yield return StartCoroutine(miResult);

        if (miResult.hasError)
        {
            Debug.LogFormat("<color=red>{0}</color>", "get mail list failed!");

            yield break;
        }

        Debug.LogFormat("<color=green>{0}</color>", "get mail list success!");

        {
            GetMailListResult result = miResult.result;
            // Mail from the server replaces the local list as a whole, unless the reply carries
            // none.
            UserProfile.current.gameInfo.mailInfos = result.mails ?? UserProfile.current.gameInfo.mailInfos;
        }
        UserProfileManager.instance.Save();

        costTime = Time.realtimeSinceStartup - beginTime;

        Debugger.Log(string.Format("GetMailList takes {0:F2} seconds", costTime));

        MonoSingleton<AnalyticsLogger>.instance.LogTimingEventStart(
            "ResourceManager",
            "Update",
            "CDNData"
            );
        beginTime = Time.realtimeSinceStartup;

        // The update reports completion only through this callback; the loop polls the flag once a
        // second, so this step can last up to about a second longer than the update, and it keeps
        // waiting for as long as the callback has not run.
        bool updateCompleted = false;
        MonoSingleton<ResourceManager>.instance.InitiateUpdate(() =>
        {
            updateCompleted = true;
        });

        while (!updateCompleted)
        {
            yield return new WaitForSeconds(1);
        }

        costTime = Time.realtimeSinceStartup - beginTime;

        Debugger.Log(string.Format("Downloading CDNData takes {0:F2} seconds", costTime));
        MonoSingleton<AnalyticsLogger>.instance.LogTimingEventEnd(
            "ResourceManager",
            "Update",
            "CDNData"
            );

        beginTime = Time.realtimeSinceStartup;

        MonoSingleton<LoadingManager>.instance.UpdateProgress("Load Level");

        //提前启动加载主场景流程
        var loadlevel = Application.LoadLevelAsync("MainScenes");

        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.LOGIN_SCENE,
            AnalyticsLogger.EScreenType.MAIN_MENU,
            AnalyticsLogger.ENavActionType.BOOT_GAME
            );

        yield return loadlevel;

        costTime = Time.realtimeSinceStartup - beginTime;

        Debugger.Log(string.Format("Loading MainScenes takes {0:F2} seconds", costTime));

        yield return null;
    }

    // 快速登录游戏
    private IEnumerator LoginWithDeviceID()
    {
        // Guest profiles are stored under the device identifier, the same key later used as the
        // username.
        UserProfile.current = UserProfileManager.instance.Load(PlayFabSettings.DeviceUniqueIdentifier);

        MonoSingleton<LoadingManager>.instance.ShowLoading();

        // The fields show placeholder text during the guest login and are cleared when it returns.
        this.username.text = "Guest";
        this.password.text = "******";

        yield return StartCoroutine(StartLoginWithDeviceID());

        this.username.text = string.Empty;
        this.password.text = string.Empty;

        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    // 快速登录，首先向Guest服务器认证获得 PlayfabID
    private IEnumerator StartLoginWithDeviceID()
    {
        float beginTime = Time.realtimeSinceStartup;

        MonoSingleton<AnalyticsLogger>.instance.LogTimingEventStart(
            "Account",
            "Login",
            "GuestLogin"
            );

        MonoSingleton<LoadingManager>.instance.UpdateProgress("Guest Login");

        ILoginWithDeviceIdAPI loginApi = NetAPI.GetAPI<ILoginWithDeviceIdAPI>();
        var loginParam = new LoginWithDeviceIdParameter();
        string deviceId = PlayFabSettings.DeviceUniqueIdentifier;
        string deviceModel = SystemInfo.deviceModel;
        string os = SystemInfo.operatingSystem;
        loginParam.deviceId = deviceId;
        loginParam.deviceModel = deviceModel;
        loginParam.os = os;
        // The device identifier serves as both username and password, for the login record and for
        // the local profile.
        string username = deviceId;
        string password = deviceId;

        var loginResult = MonoSingleton<NetworkManager>.instance.SendMessage
            <ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, Lorvelin.Net.LoginResult>(loginParam);
        yield return StartCoroutine(loginResult);

        if (loginResult.hasError)
        {
            Debug.LogFormat("<color=red>{0}</color>", "guest failed!");

            // As with account login, only an online failure deletes the saved record.
            if (MonoSingleton<NetworkManager>.instance.offline == false)
            {
                Debug.LogFormat("<color=red>deleting login record.</color>");
                LoginRecordManager.instance.Delete();
            }

            yield break;
        }

        Debug.LogFormat("<color=green>{0}</color>", "guest success!");

        LoginRecord record = new LoginRecord();
        record.username = username;
        record.password = password;
        record.date = System.DateTime.Now;

        Debug.LogFormat("<color=green>saving login record: username {0}, date {1}</color>", record.username, record.date);

        LoginRecordManager.instance.Save(record);

        // The nickname is built from the returned id, for example id 1A2B gives Guest1A2B, and is
        // uploaded later only when the server has no nickname.
        string nickname = string.Format("Guest{0}", loginResult.result.id);

        float endTime = Time.realtimeSinceStartup;
        float costTime = endTime - beginTime;
        Debugger.Log(string.Format("Login with device id takes {0:F2} seconds", costTime));

        MonoSingleton<AnalyticsLogger>.instance.LogTimingEventEnd(
            "Account",
            "Login",
            "GuestLogin"
            );
        yield return StartCoroutine(StartInitPlayerProcess(loginResult.result.id, username, password, nickname));
    }
}
