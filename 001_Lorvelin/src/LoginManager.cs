/*
 * Runs the player sign-in flows for four channels (a PlayFab username and password form, a
 * form-based channel tagged "zenmerix", Facebook, and a guest login by device id) and reports the
 * outcome through the public delegate fields. Each public Login method starts a coroutine. The
 * coroutine calls asynchronous SDK or network APIs and waits by polling flags or result fields
 * that the callbacks set, yielding one frame at a time. On success it saves a LoginRecord through
 * LoginRecordManager and then raises onLoginSuccess. The two form-based flows share one login
 * dialog and can log in again on their own from a saved record whose channel matches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using RentaBex.Common.Plugin.Domain;
using RentaBex.Common.Plugin.Domain.Players;

using Lorvelin.Net;

using PlayFab;
using PlayFab.ClientModels;

using Facebook.Unity;

/// <summary>
/// A MonoSingleton, so the coroutines run on one shared component, and callers subscribe to its
/// delegate fields before calling a Login method.
/// </summary>
public class LoginManager : MonoSingleton<LoginManager>
{
    /// <summary>
    /// Raised once per successful login with the channel string, the internal id, the channel user
    /// id, the username, the password and the token. The values differ by flow, for example the
    /// Facebook flow passes an empty username and a masked password.
    /// </summary>
    public OnLoginSuccess onLoginSuccess;
    /// <summary>
    /// Declared for callers, but none of the methods in this class invoke it; failures are shown in
    /// the dialog status or only logged.
    /// </summary>
    public OnLoginError onLoginError;
    /// <summary>
    /// Raised only from the dialog's close handler, which both form-based flows install.
    /// </summary>
    public OnLoginCancel onLoginCancel;

    #region Playfab Login
    /// <summary>
    /// Returns the single login dialog under the object named "Canvas", creating it from the
    /// Resources prefab on first use. Reusing it by name means repeated calls share one dialog and
    /// its handlers.
    /// </summary>
    UIDialogLogin GetLoginDialog()
    {
        RectTransform canvasTransform = GameObject.Find("Canvas").GetComponent<RectTransform>();
        // FindChild only checks direct children of the canvas, so a dialog nested deeper would not
        // be found and a second one would be created.
        Transform dlgTransform = canvasTransform.FindChild("UIDialogLogin");
        UIDialogLogin dlg = dlgTransform == null ? null : dlgTransform.GetComponent<UIDialogLogin>();
        if (dlg == null)
        {
            GameObject prefabLoginDialog = Resources.Load("UIDialogLogin") as GameObject;

            // Create Instance Dialog
            GameObject goLoginDialog = GameObject.Instantiate(prefabLoginDialog) as GameObject;
            // The name is set so that the FindChild lookup above finds this instance on later
            // calls.
            goLoginDialog.name = "UIDialogLogin";

            dlg = goLoginDialog.gameObject.GetComponent<UIDialogLogin>();

            // Passing false keeps the prefab's local layout instead of preserving its world
            // position when it is re-parented under the canvas.
            dlg.rectTransform.SetParent(canvasTransform, false);

            // A new dialog starts inactive; callers make it visible with Show().
            goLoginDialog.SetActive(false);
        }

        return dlg;
    }

    /// <summary>
    /// Opens the dialog for the PlayFab username and password channel, resets its fields and
    /// handlers, and tries an automatic login if a saved record exists.
    /// </summary>
    public void LoginWithPlayFab()
    {
        var loginDialog = GetLoginDialog();

        loginDialog.Show();

        loginDialog.loading = false;
        loginDialog.status = string.Empty;

        loginDialog.username = string.Empty;
        loginDialog.password = string.Empty;

        // The handlers are assigned with '=', so they replace whatever another flow installed on
        // the shared dialog.
        loginDialog.onClickLogin = (UIDialogLogin dlg, string username, string password, string reserved) =>
        {
            Debug.Log("OnClickLogin");
            StartCoroutine(LoginWithPlayFabProcess(dlg, username, password));
        };

        loginDialog.onClickClose = (UIDialogLogin dlg) =>
        {
            if (onLoginCancel != null)
            {
                onLoginCancel();
            }
        };

        // Auto-login path: a saved record for this channel fills the dialog and starts the same
        // coroutine the Login button uses.
        var loginRecord = LoginRecordManager.instance.Load();
        if (loginRecord != null)
        {
            // A record from any other channel is deleted and the method returns, leaving the empty
            // dialog open for manual entry.
            if (loginRecord.channel != "playfab")
            {
                LoginRecordManager.instance.Delete();
                return;
            }

            loginDialog.loading = true;
            loginDialog.username = loginRecord.username;
            loginDialog.password = loginRecord.password;
            StartCoroutine(LoginWithPlayFabProcess(loginDialog, loginRecord.username, loginRecord.password));
        }
    }

    /// <summary>
    /// Validates the input, sends a login message to the game server, and on success saves the
    /// record, hides the dialog and raises onLoginSuccess. Each failure path clears loading and
    /// leaves a message in the dialog status.
    /// </summary>
    IEnumerator LoginWithPlayFabProcess(UIDialogLogin dialog, string username, string password)
    {
        dialog.loading = true;
        dialog.status = "Login...";

        // An empty username or password fails here, before any network call or analytics timing
        // starts.
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
        {
            dialog.status = "Invalid Username or Password.";
            dialog.loading = false;
            yield break;
        }

        string internalId = string.Empty;
        
        AnalyticsLogger.instance.LogTimingEventStart("Account", "Login", "Login");

        // Server Login
        ILoginAPI loginApi = NetAPI.GetAPI<ILoginAPI>();
        LoginParameter loginParam = new LoginParameter();

        loginParam.username = username;
        loginParam.password = password;

        // The returned object serves both as the coroutine to wait on and as the holder of
        // hasError and result once it finishes.
        var loginResult = NetworkManager.instance.SendMessage<ILoginAPI, LoginParameter, Lorvelin.Net.LoginResult>(loginParam);

        yield return StartCoroutine(loginResult);

        if (loginResult.hasError)
        {
            Debug.Log(string.Format("<color=red>login failed!</color>"));

            // The saved record is deleted only when the network is online, so a failure while
            // offline keeps the credentials for a later retry.
            if (!NetworkManager.instance.offline)
            {
                Debug.Log(string.Format("<color=red>deleting login record.</color>"));
                LoginRecordManager.instance.Delete();
            }

			dialog.status = "Login Error!";
            dialog.loading = false;
            yield break;
        }
        
        internalId = loginResult.result.id;
        
        Debug.Log(string.Format("<color=green>login success!</color>"));

        // Save login record
        LoginRecord record = new LoginRecord();
        record.channel = "playfab";
        record.internalId = internalId;
        record.userid = internalId;
        record.username = username;
        record.password = password;
        record.date = System.DateTime.Now;
        record.token = string.Empty;
        record.channeldata = string.Empty;

        Debug.Log(string.Format("<color=green>saving login record...</color>"));
        LoginRecordManager.instance.Save(record);

        AnalyticsLogger.instance.LogTimingEventEnd("Account", "Login", "Login");

        dialog.loading = false;
        dialog.status = string.Empty;
        dialog.Hide();

        // The server id is passed as both the user id and the internal id.
        AnalyticsLogger.instance.SetupUserProperties(loginResult.result.id, loginResult.result.id, "playfab", "dev", true);

        if (onLoginSuccess != null)
        {
            onLoginSuccess("playfab", loginResult.result.id, loginResult.result.id, username, password, string.Empty);
        }
    }
    #endregion

    #region Playground Login

    /// <summary>
    /// Opens the dialog for the "zenmerix" channel. Its auto-login reuses a saved refresh token
    /// instead of the password.
    /// </summary>
    public void LoginWithPlayground()
    {
        var loginDialog = GetLoginDialog();

        loginDialog.Show();

        loginDialog.loading = false;
        loginDialog.status = string.Empty;

        loginDialog.username = string.Empty;
        loginDialog.password = string.Empty;

        loginDialog.onClickLogin = (UIDialogLogin dlg, string username, string password, string reserved) =>
        {
            Debug.Log("OnClickLogin");
            StartCoroutine(LoginWithPlaygroundProcess(dlg, username, password, null, null));
        };

        loginDialog.onClickClose = (UIDialogLogin dlg) =>
        {
            if (onLoginCancel != null)
            {
                onLoginCancel();
            }
        };

        var loginRecord = LoginRecordManager.instance.Load();
        if (loginRecord != null)
        {
            // A saved record is only reused when it belongs to this channel and has a token;
            // otherwise it is deleted and the user logs in by hand.
            if (loginRecord.channel != "zenmerix" ||  string.IsNullOrEmpty(loginRecord.token))
            {
                LoginRecordManager.instance.Delete();
                return;
            }

            loginDialog.loading = true;
            loginDialog.username = loginRecord.username;
            loginDialog.password = loginRecord.password;
            // Passing the token sends the coroutine down its refresh-token branch, so the stored
            // username and password are only carried along.
            StartCoroutine(LoginWithPlaygroundProcess(loginDialog, loginRecord.username, loginRecord.password, loginRecord.token, loginRecord.userid));
        }
    }

    /// <summary>
    /// Has two paths. With a refresh token it exchanges the token and goes straight to the PlayFab
    /// stage. Without one it connects, looks up the user, logs in with the password, and then runs
    /// the same PlayFab stage.
    /// </summary>
    IEnumerator LoginWithPlaygroundProcess(UIDialogLogin dialog, string username, string password, string refreshToken, string userId)
    {
        dialog.loading = true;
        dialog.status = "Connecting...";
        
        // The waiting, success and error locals are set by the callbacks and polled one frame at a
        // time. Each stage resets them before its call so an earlier result cannot be read again.
        bool waiting = false;
        bool success = false;
        string error = string.Empty;

        string token = refreshToken;

        if (!string.IsNullOrEmpty(token))
        {
            waiting = true;
            success = false;
            error = string.Empty;

            Debug.Log("<color=green>begin refresh token.</color>");

            // On success the refreshed token replaces the one passed in, so the PlayFab stage and
            // the saved record get the new value.
            DowAPI.LoginWithRefreshToken(token, (string t) =>
                {
                    token = t;

                    waiting = false;
                    success = true;
                }, 
            (string e) =>
                {
                    error = e;

                    waiting = false;
                });

            while (waiting) yield return null;

            Debug.Log("<color=green>end refresh token.</color>");

            // A refresh failure clears the status and the password and stops. The stale record
            // stays saved, so the next auto-login attempt will try the same token again.
            if (!success || !string.IsNullOrEmpty(error))
            {
                Debug.Log(string.Format("<color=red>refresh token failed: {0}.</color>", error ?? string.Empty));

                dialog.status = string.Empty;
                dialog.loading = false;

                dialog.password = string.Empty;

                yield break;
            }

            Debug.Log("<color=green>refresh token success</color>");

            // Yielding an IEnumerator from a Unity coroutine runs it as a nested coroutine, so
            // this method finishes only after the PlayFab stage does.
            yield return LoginWithPlaygroundInternalLoginProgress(dialog, userId, username, password, token);

            yield break;
        }

        // The credentials are checked only on the password path, since the refresh path does not
        // need them.
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
        {
            dialog.status = "Invalid Username or Password.";
            dialog.loading = false;
            yield break;
        }

        // connect
        Debug.Log("<color=green>begin connect.</color>");
        waiting = true;
        success = false;
        // The connection must succeed before the user lookup; either a false success flag or a
        // non-empty error ends the flow with "Connection Failed.".
        DowAPI.Connect
        (
            (string t) =>
            {
                waiting = false;

                success = true;
            },
            (string e) =>
            {
                error = e;
                waiting = false;
                success = false;
            }
        );

        while (waiting) yield return null;

        if (!success || !string.IsNullOrEmpty(error))
        {
            dialog.loading = false;
            dialog.status = "Connection Failed.";
            
            Debug.Log(string.Format("<color=red>connect failed: {0}.</color>", error ?? string.Empty));

            yield break;
        }

        Debug.Log("<color=green>connect success.</color>");

        // Status
        dialog.status = string.Empty;

        Debug.Log("<color=green>end connect.</color>");

        Debug.Log("<color=green>begin search user.</color>");
        // search user
        waiting = true;
        success = false;
        error = string.Empty;

        dialog.status = "Login...";
        
        User user = null;

        // The text the user typed chooses the lookup. An address that passes DowAPI.IsEmail is
        // looked up by email, and anything else by username.
        if (DowAPI.IsEmail(username))
        {
            DowAPI.GetUserByEmail(username, (User u) =>
                {
                    user = u;
                    waiting = false;
                }, 
            (string e) =>
                {
                    waiting = false;
                });
        }
        else
        {
            DowAPI.GetUserByUsername(username, (User u) =>
                {
                    user = u;
                    waiting = false;
                }, 
            (string e) =>
                {
                    waiting = false;
                });
        }

        while (waiting) yield return null;

        if (!string.IsNullOrEmpty(error))
        {
            Debug.Log(string.Format("<color=red>user not found: {0}</color>", error));

            dialog.loading = false;
            dialog.status = error;

            yield break;
        }
            
        // A lookup that finishes without a user shows "User not found." and stops.
        if (user == null)
        {
            Debug.Log("<color=red>User not found.</color>");

            dialog.loading = false;
            dialog.status = "User not found.";

            yield break;
        }
            
        Debug.Log("<color=green>end search user.</color>");
        Debug.Log("<color=green>begin login user.</color>");

        // login
        waiting = true;
        success = false;
        error = string.Empty;

        // The login uses the Login value from the found user rather than the typed text, so a user
        // who typed an email still logs in with the account's login name.
        DowAPI.Login
        (
            user.Login, 
            password, 
            (string t) =>
                {
                    token = t;

                    waiting = false;
                    success = true;
                },
            (string e) =>
                {
                    error = e;

                    waiting = false;
                }
        );

        while (waiting) yield return null;

        if (!string.IsNullOrEmpty(error))
        {
            Debug.Log(string.Format("<color=red>login failed. {0}</color>", error ?? string.Empty));
            dialog.loading = false;
            dialog.status = error;
            yield break;
        }

        Debug.Log("<color=green>end login user.</color>");

        // The user's DoWID, converted to a string, becomes the id the PlayFab stage builds its
        // custom id from.
        yield return LoginWithPlaygroundInternalLoginProgress(dialog, user.DoWID.ToString(), username, password, token);
    }

    /// <summary>
    /// Signs in to PlayFab with a custom id built from the channel user id, links the two accounts
    /// in both directions, saves the record, raises onLoginSuccess and hides the dialog. Only a
    /// failed PlayFab login stops it early.
    /// </summary>
    IEnumerator LoginWithPlaygroundInternalLoginProgress(UIDialogLogin dialog, string userId, string username, string password, string token)
    {
        Debug.Log("<color=green>begin login playfab with custom id.</color>");

        string internalId = string.Empty;

        #region Login Playfab
        PlayFab.ClientModels.LoginResult loginResult = null;
        PlayFabError loginError = null;

        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest();
        PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
        request.TitleId = PlayFabSettings.TitleId;
        // For a userId of "42", for example, the custom id is "zenmerix_42", so each channel user
        // maps to one PlayFab account.
        request.CustomId = string.Format("{0}_{1}", "zenmerix", userId);
        // With CreateAccount set, the first login for a custom id creates the PlayFab account
        // instead of failing.
        request.CreateAccount = true;

        Debug.Log(string.Format("<color=green>login with custom id {0}.</color>", request.CustomId));

        PlayFabClientAPI.LoginWithCustomID(request,
            (PlayFab.ClientModels.LoginResult result) =>
            {
                internalId = result.PlayFabId;
                loginResult = result;
            },
            (PlayFabError error) =>
            {
                loginError = error;
            }
        );

        while ( loginError == null && loginResult == null) yield return null;

        if (loginResult != null)
        {
            Debug.Log(string.Format("<color=green>login success. playfabId: {0}.</color>", loginResult.PlayFabId));
        }
        else
        {
            dialog.loading = false;
            dialog.status = loginError.ErrorMessage;

            Debug.Log("<color=red>login failed.</color>");

            yield break;
        }

        Debug.Log("end login playfab with custom id.");
        #endregion

        #region Link PlayFab
        Debug.Log("<color=green>begin link dow id to playfab.</color>");

        ExecuteCloudScriptResult linkResult = null;
        PlayFabError linkError = null;

        // Runs the cloud script function "linkdowAccount" with the channel user id as
        // linkAccountId, so the PlayFab account records the link.
        ExecuteCloudScriptRequest linkRequest = new ExecuteCloudScriptRequest();
        linkRequest.FunctionName = "linkdowAccount";

        Dictionary<string, string> linkdata = new Dictionary<string, string>();
        linkdata["linkAccountId"] = userId;

        linkRequest.FunctionParameter = linkdata;

        PlayFabClientAPI.ExecuteCloudScript(linkRequest,
            (ExecuteCloudScriptResult result) => { linkResult = result; },
            (PlayFabError error) => { linkError = error; }
        );

        while (linkResult == null && linkError == null) yield return null;

        Debug.Log("End Link PlayFab Account...");

        // On failure, the error text is put in the dialog status, but the method carries on to the
        // next link step and the save.
        if (linkResult != null)
        {
            Debug.Log("<color=green>link playfab success!</color>");
            Debug.Log(string.Format("{0}", linkResult.FunctionResult != null ? linkResult.FunctionResult.ToString() : "NULL"));
        }
        else
        {
            Debug.Log(string.Format("<color=red>link playfab failed! {0}</color>", linkError.ErrorMessage));

            dialog.loading = false;
            dialog.status = linkError.ErrorMessage;
        }
    
        Debug.Log("<color=green>end link dow id to playfab.</color>");
        #endregion
            
        #region Link DoW Account
                    
        Debug.Log("<color=green>begin link playfab id to dow id.</color>");
        bool waiting = true;
        string error = null;
        bool success = false;
        // Registers the PlayFab id with the channel under the partner id "19". The result is only
        // logged and does not change what happens next.
        DowAPI.LinkPartnerUserId("19", internalId, 
                () => 
                {
                    success = true;
                    waiting = false;
                }, 
                (string e) => 
                {
                    error = e;
                    waiting = false;
                });

        while (waiting) yield return null;

        if (!success || error != null)
        {
            Debug.Log(string.Format("<color=red>Link failed. {0}</color>", error ?? string.Empty));
        }
        else
        {
            Debug.Log("<color=green>Link success.</color>");
        }

        Debug.Log("<color=green>end link playfab id to dow id.</color>");

        #endregion

        // Save login record
        LoginRecord record = new LoginRecord();
        record.channel = "zenmerix";
        record.internalId = internalId;
        record.userid = userId;
        record.username = username;
        // Only a masked password is stored for this channel, since auto-login relies on the token
        // instead.
        record.password = "******";
        record.token = token;
        record.date = System.DateTime.Now;
        record.channeldata = string.Empty;
        LoginRecordManager.instance.Save(record);

        AnalyticsLogger.instance.SetupUserId(userId);

        // The callback runs before the dialog is hidden and gets the real password, which the
        // saved record does not keep.
        if (onLoginSuccess != null)
        {
            onLoginSuccess(record.channel, internalId, userId, username, password, token);
        }

        dialog.loading = false;
        dialog.Hide();
    }
    #endregion

    #region Facebook Login

    /// <summary>
    /// Starts the Facebook flow. It uses no dialog, shows the shared loading screen only during the
    /// PlayFab step, and never raises onLoginCancel.
    /// </summary>
    public void LoginWithFacebook()
    {
        StartCoroutine(LoginWithFacebookProcess());
    }

    /// <summary>
    /// Initialises the Facebook SDK if needed, logs in with read permissions if there is no usable
    /// session, then exchanges the current access token for a PlayFab login and saves the record.
    /// </summary>
    IEnumerator LoginWithFacebookProcess()
    {
        Debugger.Log("<color=green>Begin facebook init.</color>");

        bool success = false;
        bool waiting = false;
        string error = string.Empty;

        // facebook sdk init
        waiting = true;
        success = false;
        error = string.Empty;

        // Init runs only once per session. When the SDK is already initialised, the flags set
        // above are never polled, so the flow goes straight on to the login check.
        if (!Facebook.Unity.FB.IsInitialized)
        {
            Debugger.Log("InitFaceBook...");

            Facebook.Unity.FB.Init(
                () =>
                {
                    Debugger.Log("FB Init: Init Complete");
                    Debugger.Log(string.Format("FB Init: Status IsLogin = {0}, IsInitialized {1}", FB.IsLoggedIn, FB.IsInitialized));
                    Debugger.Log(string.Format("FB Init: Token:\n {0}", AccessToken.CurrentAccessToken == null ? "null" : "<hidden>"));

                    success = true;

                    waiting = false;
                },
                (isUnityShown) =>
                {
                    Debugger.Log(string.Format("FB Init: Unity Shown = {0}", isUnityShown));
                }
            );

            while (waiting) yield return null;
        }

        Debugger.Log("<color=green>End facebook init.</color>");

        Debugger.Log("<color=green>Begin facebook login.</color>");

        // A new Facebook login is needed when the user is not logged in or no current access token
        // exists.
        if (!FB.IsLoggedIn || AccessToken.CurrentAccessToken == null)
        {
            // Logging out when the token is missing clears a logged-in state that has no token
            // before a new login is requested.
            if (AccessToken.CurrentAccessToken == null)
            {
                FB.LogOut();
            }

            Debugger.Log("Facebook Login...");

            waiting = true;
            success = false;
            error = string.Empty;

            FB.LogInWithReadPermissions(
                new List<string>() { "public_profile", "email", "user_friends" }, 
                (Facebook.Unity.ILoginResult result) =>
                {
                    // The result is checked in this order: null, then error text, then cancelled,
                    // then an empty raw result. Only a result that passes all four sets success.
                    if (result == null)
                    {
                        Debugger.Log(string.Format("FB Login: Result is Null"));

                        FB.LogOut();
                        error = "FB login result is null";
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(result.Error))
                        {
                            Debugger.Log(string.Format("FB Login: Login Error {0}", result.Error));
                            FB.LogOut();
                            error = string.Format("Fb Login: Login Error {0}", result.Error);
                        }
                        else if (result.Cancelled)
                        {
                            Debugger.Log(string.Format("FB Login: Login canceled"));
                            error = "FB Login canceled";
                        }
                        else if (string.IsNullOrEmpty(result.RawResult))
                        {
                            Debugger.Log(string.Format("FB Login: Login canceled"));
                            error = "FB Login: empty raw result.";
                        }
                        else
                        {
                            Debugger.Log(string.Format("FB Login: Raw Token:\n {0}", result.RawResult == null ? "null" : "<hidden>"));
                            Debugger.Log(string.Format("FB Login: Success"));
                            Debugger.Log(string.Format("FB Login: Status IsLogin = {0}, IsInitialized {1}", FB.IsLoggedIn, FB.IsInitialized));
                            Debugger.Log(string.Format("FB Login: Token:\n {0}", result.AccessToken == null ? "null" : "<hidden>"));
                            Debugger.Log(string.Format("FB Login: UserId {0}", AccessToken.CurrentAccessToken.UserId));

                            success = true;
                        }
                    }

                    waiting = false;
                }
            );

            while (waiting) yield return null;

            // Any Facebook failure ends the flow here with only a log entry, before the loading
            // screen appears.
            if (!success || !string.IsNullOrEmpty(error))
            {
                Debugger.Log(string.Format("<color=red>FB login: {0}</color>", error ?? string.Empty));
                yield break;
            }
        }
        
        LoadingManager.instance.ShowLoading();

        Debugger.Log("<color=green>Begin playfab login.</color>");

        PlayFab.ClientModels.LoginResult loginResult = null;
        PlayFabError loginError = null;

        // The PlayFab request uses whatever Facebook access token is current, whether it comes
        // from the new login or from an existing session.
        PlayFabClientAPI.LoginWithFacebook(
            new LoginWithFacebookRequest()
            {
                AccessToken = AccessToken.CurrentAccessToken.TokenString,
                CreateAccount = true,
                TitleId = PlayFabSettings.TitleId
            },
            (PlayFab.ClientModels.LoginResult result) =>
                {
                    Debugger.Log("<color=green>PlayFab login success.</color>");
                    loginResult = result;
                }, 
            (PlayFabError error) =>
                {
                    Debugger.Log(string.Format("<color=red>PlayFab login failed. {0}</color>", error.ErrorMessage ?? "null"));
                    loginError = error;
                }
        );

        while (loginError == null && loginResult == null) yield return null;

        Debugger.Log("<color=green>End playfab login.</color>");

        // A PlayFab failure hides the loading screen and stops without saving, so no record is
        // written for this attempt.
        if (loginError != null)
        {
            Debugger.Log(string.Format("PlayFab: Login Error {0}", loginError.ErrorMessage));
            LoadingManager.instance.HideLoading();
            yield break;
        }

        Debugger.Log(string.Format("PlayFab: Login Success, UserId {0}", loginResult.PlayFabId));

        // The Facebook user id becomes the channel user id. The token goes to the callback, but
        // the saved record keeps an empty token.
        string internalId = loginResult.PlayFabId;
        string channel = "facebook";
        string userId = AccessToken.CurrentAccessToken.UserId;
        string username = string.Empty;
        string password = "******";
        string token = AccessToken.CurrentAccessToken.TokenString;

        // Save login record
        LoginRecord record = new LoginRecord();
        record.channel = channel;
        record.internalId = internalId;
        record.userid = userId;
        record.username = username;
        record.password = password;
        record.token = string.Empty;
        record.date = System.DateTime.Now;
        record.channeldata = string.Empty;

        LoginRecordManager.instance.Save(record);

        LoadingManager.instance.HideLoading();

        // Unlike the PlayFab form flow, the channel user id and the internal id passed here are
        // different values.
        AnalyticsLogger.instance.SetupUserProperties(userId, internalId, "facebook", "dev", true);
     
        if (onLoginSuccess != null)
        {
            onLoginSuccess(record.channel, internalId, userId, username, password, token);
        }
    }
    #endregion

    #region DeviceId Login

    /// <summary>
    /// Starts the guest login, which needs no user input and shows only the loading screen.
    /// </summary>
    public void LoginWithDeviceId()
    {
        StartCoroutine(LoginWithDeviceIdProcess());
    }

    /// <summary>
    /// Sends the device id, model and OS to the game server, then saves a record that uses the
    /// device id as both user id and username.
    /// </summary>
    IEnumerator LoginWithDeviceIdProcess()
    {
        LoadingManager.instance.ShowLoading();

        AnalyticsLogger.instance.LogTimingEventStart("Account", "Login", "GuestLogin");

        LoadingManager.instance.UpdateProgress("Guest Login");

        ILoginWithDeviceIdAPI loginApi =  NetAPI.GetAPI<ILoginWithDeviceIdAPI>();
        LoginWithDeviceIdParameter loginParam = new LoginWithDeviceIdParameter();

        // The device id comes from PlayFabSettings.DeviceUniqueIdentifier, so the server account
        // is tied to this device.
        string deviceId = PlayFabSettings.DeviceUniqueIdentifier;
        string deviceModel = SystemInfo.deviceModel;
        string os = SystemInfo.operatingSystem;

        loginParam.deviceId = deviceId;
    
        loginParam.deviceModel = deviceModel;
        loginParam.os = os;

        string channel = string.Empty;
        // The channel string is set to "androiddeviceid" on every platform.
        channel = "androiddeviceid";

        // Login
        var loginResult = NetworkManager.instance.SendMessage<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, Lorvelin.Net.LoginResult>(loginParam);

        yield return StartCoroutine(loginResult);

        if (loginResult.hasError)
        {
            Debug.Log(string.Format("<color=red>guest failed!</color>"));

            // As in the PlayFab form flow, the saved record is deleted only when the network is
            // online.
            if (!NetworkManager.instance.offline)
            {
                Debug.Log(string.Format("<color=red>deleting login record.</color>"));
                LoginRecordManager.instance.Delete();
            }

            LoadingManager.instance.HideLoading();
            yield break;
        }

        Debug.Log(string.Format("<color=green>guest success!</color>"));

        // Save login record
        LoginRecord record = new LoginRecord();
        record.channel = channel;
        record.internalId = loginResult.result.id;
        record.userid = deviceId;
        record.username = deviceId;
        record.password = string.Empty;
        record.token = string.Empty;
        record.date = System.DateTime.Now;
        record.channeldata = string.Empty;

        Debug.Log(string.Format("<color=green>saving login record: username {0}, password {1}, date {2}</color>", record.username, record.password, record.date));

        LoginRecordManager.instance.Save(record);

        Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!~~~~~~~~~~~~~~~~~~~~~~!@########################");

        AnalyticsLogger.instance.LogTimingEventEnd("Account", "Login", "GuestLogin");

        AnalyticsLogger.instance.SetupUserProperties(deviceId, loginResult.result.id, channel, "dev", true);

        LoadingManager.instance.HideLoading();

        // The password and token are passed as empty strings, and the server id is the internal
        // id.
        onLoginSuccess(channel, loginResult.result.id, deviceId, deviceId, string.Empty, string.Empty);
    }
    
    #endregion

    #region Callbacks

    /// <summary>
    /// The callback arguments come in the same order that each flow passes them in above.
    /// </summary>
    public delegate void OnLoginSuccess(string channel, string internalId, string userId, string username, string password, string token);
    public delegate void OnLoginError(string channel, string error);
    public delegate void OnLoginCancel();
    #endregion
}
