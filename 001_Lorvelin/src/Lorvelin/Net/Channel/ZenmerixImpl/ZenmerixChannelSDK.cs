/*
 * Runs a channel login inside Unity and reports results through callbacks. Either a saved login
 * record or the login dialog starts a DowAPI login, by refresh token or by username and password.
 * On success the flow signs into PlayFab with a custom id built from the user id, links the two
 * accounts, saves a login record, sets _user and starts a looping token refresh. Login stores the
 * caller's handlers in fields, and the dialog and step callbacks call them later. Each DowAPI step
 * resets a ChannelAsyncHandle, has its callbacks fill data or error and set finished, and yields
 * on it before reading the outcome.
 */
#define CHANNEL_LOG
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using RentaBex.Common.Plugin.Domain.Players;

namespace Lorvelin.Net.Channel.ZenmerixImpl
{
	/// <summary>
	/// Singleton channel implementation; every coroutine runs on this MonoBehaviour, so
	/// StartCoroutine and StopCoroutine act on this instance.
	/// </summary>
	public class ZenmerixChannelSDK : MonoSingleton<ZenmerixChannelSDK>, IChannelSDK
	{
		#region Singleton Methods

		public ZenmerixChannelSDK ()
		{
		}


		#endregion

		#region Properties
		
		/// <summary>
		/// Channel name stamped on every User and LoginRecord this class builds; a saved record
		/// counts only if its channel matches this value.
		/// </summary>
		public string id {
			get {
				return _id;
			}
		}

		/// <summary>
		/// True only once OnLoginWithInternalSuccess has set _user, after the DowAPI and PlayFab
		/// steps have both succeeded; Logout clears it.
		/// </summary>
		public bool isLogin {
			get {
				return _user != null;
			}
		}

		public User user {
			get {
				return _user;
			}
		}
		
		#endregion

		#region Login/Logout Methods

		/// <summary>
		/// These texts are shown to the player through the dialog's status field by
		/// OnLoginWithDowError and OnLoginWithInternalError.
		/// </summary>
		private const string ERROR_MESSAGE_INVALID_LOGIN_OR_PASSWORD	= "Invalid Login or Password!";
		private const string ERROR_MESSAGE_USERNAME_NOT_FOUND			= "User not found!";
		private const string ERROR_MESSAGE_LOGIN_FAILED					= "Login failed!";

		/// <summary>
		/// Logged-in user; RunGetFriendListProcess and the refresh loop read its userid and other
		/// fields.
		/// </summary>
		private User _user = null;
		
		/// <summary>
		/// Handlers from the latest Login call; each call overwrites them, and the dialog and login
		/// callbacks call them later.
		/// </summary>
		private Callback<User> _loginSuccessHandle = null;
		private Callback<Error> _loginErrorHandle = null;
		private Callback _loginCancelHandle = null;

		/// <summary>
		/// Enumerator of the running refresh loop, kept so EndRefreshTokenProcess can stop that
		/// exact coroutine.
		/// </summary>
		private IEnumerator _refreshTokenHandle = null;

		/// <summary>
		/// The dialog is fetched, hidden and wired up front, so both branches below can reuse it
		/// and a failure can show it again.
		/// </summary>
		public void Login (Callback<User> successHandle, Callback cancelHandle, Callback<Error> errorHandle)
		{
			Debugger.Log ("[Message] Login.");
			_loginSuccessHandle = successHandle;
			_loginErrorHandle = errorHandle;
			_loginCancelHandle = cancelHandle;
			
			UIDialogLogin login = GetLoginDialog ();
				login.Hide ();			
				login.loading = true;
				login.status = string.Empty;
				login.onClickLogin = new System.Action<UIDialogLogin, string, string, string >( OnLoginDialogClickLogin );
				login.onClickClose = new System.Action<UIDialogLogin>( OnLoginDialogClickClose );
			
			LoginRecord loginRecord = LoginRecordManager.instance.Load ();
			// A saved record is reused only if it belongs to this channel and has a token, user id
			// and username; otherwise it is deleted and the dialog is shown for manual entry.
			if (loginRecord == null || loginRecord.channel != id || string.IsNullOrEmpty(loginRecord.token) || string.IsNullOrEmpty(loginRecord.userid) || string.IsNullOrEmpty(loginRecord.username)) {
				Debugger.Log (string.Format ("[Message] No login record."));
				LoginRecordManager.instance.Delete ();
				login.loading = false;
				login.Show ();
			} else {
				Debugger.Log (string.Format ("[Message] Found a login record."));
				login.loading = true;
				login.status = "Login...";
				login.username = loginRecord.username;
				login.password = loginRecord.password;
				// The loading overlay shown here is hidden by OnLoginWithDowError on failure.
				MonoSingleton<LoadingManager>.instance.ShowLoading ();
				// Token path; it ends in the same OnLoginWithDowSuccess and OnLoginWithDowError
				// callbacks as the dialog's username path.
				StartCoroutine (RunLoginDowWithTokenProcess(loginRecord.token
				                                            , loginRecord.userid
				                                            , loginRecord.username
				                                            , loginRecord.password
				                                            , new Callback<User>(OnLoginWithDowSuccess)
				                                            , new Callback<Error>(OnLoginWithDowError)));
			}
		}
		
		/// <summary>
		/// The refresh loop is stopped before the record is deleted, so a later refresh success
		/// cannot save a new record. Only successHandle is ever called.
		/// </summary>
		public void Logout (Callback successHandle, Callback cancelHandle, Callback<Error> errorHandle)
		{
			EndRefreshTokenProcess ();
			Debugger.Log ("[Message] Logout.");			
			_user = null;			
			LoginRecordManager.instance.Delete ();			
			if (successHandle != null) {
				successHandle();
			}			
		}
		
		#endregion

		#region Process Methods

		/// <summary>
		/// Exchanges a stored refresh token for a new token through DowAPI.LoginWithRefreshToken
		/// and builds a User from the saved fields plus that token.
		/// </summary>
		private IEnumerator RunLoginDowWithTokenProcess (string token, string userId, string userName, string password, Callback<User> successHandle, Callback<Error> errorHandle)
		{
			MonoSingleton<LoadingManager>.instance.message = "Login WelviNor";
			Debugger.Log ("[Message] Login with token.");
			// No password is needed on this path; only token, user name and user id must be
			// present.
			if (string.IsNullOrEmpty (token) || string.IsNullOrEmpty (userName) || string.IsNullOrEmpty (userId)) {
				Debugger.Log ("[Error] username or password is empty string!");
				if (errorHandle != null) {
					errorHandle (new Error (ERROR_MESSAGE_INVALID_LOGIN_OR_PASSWORD));
				}
				yield break;
			}

			Debugger.Log ("[Message] Login with token begin.");
			Debugger.Log ("<color=green>Login With Token.</color>");
			ChannelAsyncHandle handle = new ChannelAsyncHandle ();
				handle.Reset ();
			Debug.Log ("<color=green>begin refresh token.</color>");
			DowAPI.LoginWithRefreshToken (token
			                              , (string t) => {
				Debugger.Log ("<color=green>Refresh Token Success.</color>");
				handle.data = t;
				handle.finished = true;
			}
			, (string e) => {
				Debugger.Log (string.Format ("<color=red>Refresh Token Error: {0}</color>", e));
				// The DowAPI error text is only logged; the caller always gets the generic
				// login-failed message.
				handle.error = new Error (ERROR_MESSAGE_LOGIN_FAILED);
				handle.finished = true;
			});
			yield return StartCoroutine (handle);

			if (handle.error != null) {
				Debugger.Log (string.Format ("[Error] Login with token failed with error {0}", handle.error.message));
				if (errorHandle != null) {
					errorHandle (handle.error);
				}
				yield break;
			}
			Debugger.Log ("[Message] Login with token end.");

			User user = new User ();
			user.channel = this.id;
			user.userid = userId;
			user.username = userName;
			// An empty saved password becomes the fixed "******" text, so the User and the record
			// saved later never carry an empty password.
			user.password = string.IsNullOrEmpty (password) ? "******" : password;
			user.token = (string)handle.data;
			// Left empty here; RunLoginInternalProcess fills it with the PlayFab id.
			user.internalId = string.Empty;
			if (successHandle != null) {
				successHandle (user);
			}
		}

		/// <summary>
		/// Runs three DowAPI steps in order on one handle: Connect, a user lookup, then Login. Any
		/// error stops the chain and goes to errorHandle.
		/// </summary>
		private IEnumerator RunLoginDowWithUsernameProcess (string username, string password, Callback<User> successHandle, Callback<Error> errorHandle)
		{
			Debugger.Log ("[Message] Login with username and password");
			if (string.IsNullOrEmpty (username) || string.IsNullOrEmpty (password)) {
				Debugger.Log ("[Error] username or password is empty string!");
				if (errorHandle != null) {
					errorHandle (new Error (ERROR_MESSAGE_INVALID_LOGIN_OR_PASSWORD));
				}				
				yield break;
			}
			
			Debugger.Log ("[Message] Connect begin.");
			ChannelAsyncHandle handle = new ChannelAsyncHandle ();
			handle.Reset ();
			DowAPI.Connect (
				(string t) => {
					handle.finished = true;
				}
				, (string e) => {
					handle.error = new Error (e);
					handle.finished = true;
				}
			);
			yield return StartCoroutine (handle);
			if (handle.error != null) {
				Debugger.Log (string.Format ("[Message] Connect failed with error {0}.", handle.error.message));
				if (errorHandle != null) {
					errorHandle (handle.error);
				}
				yield break;
			}
			Debugger.Log ("[Message] Connect end.");
			
			Debugger.Log ("[Message] Search user begin.");
			// Reset clears the previous step's data and error before the handle is reused.
			handle.Reset ();
			// IsEmail picks the lookup, so the player may type either an email address or a
			// username.
			if (DowAPI.IsEmail (username)) {
				DowAPI.GetUserByEmail (
					username
					, (RentaBex.Common.Plugin.Domain.Players.User u) => {
						handle.data = u;
						// A lookup that succeeds but returns no user is treated as not found.
						if (handle.data == null) {
							handle.error = new Error (ERROR_MESSAGE_USERNAME_NOT_FOUND);
						}
						handle.finished = true;
					}
					, (string e) => {
						Debugger.Log (string.Format ("[Message] Search user by username failed with error {0}.", e));
						handle.error = new Error (ERROR_MESSAGE_USERNAME_NOT_FOUND);
						handle.finished = true;
					}
				);
			} else {
				DowAPI.GetUserByUsername (
					username
					, (RentaBex.Common.Plugin.Domain.Players.User u) => {
						handle.data = u;
						if (handle.data == null) {
							handle.error = new Error (ERROR_MESSAGE_USERNAME_NOT_FOUND);
						}
						handle.finished = true;
					}
					, (string e) => {
						Debugger.Log (string.Format ("[Message] Search user by email failed with error {0}.", e));
						handle.error = new Error (ERROR_MESSAGE_USERNAME_NOT_FOUND);
						handle.finished = true;
					}
				);
			}
			yield return StartCoroutine (handle);
			if (handle.error != null) {
				if (errorHandle != null) {
					errorHandle (handle.error);
				}
				yield break;
			}
			RentaBex.Common.Plugin.Domain.Players.User dowUser = handle.data as RentaBex.Common.Plugin.Domain.Players.User;
			Debugger.Log ("[Message] Search user end.");
			
			Debugger.Log ("[Message] Login with user begin.");
			handle.Reset ();
			// Logs in with the found account's Login value rather than the typed text, so an email
			// entry is turned into the account login.
			DowAPI.Login (
				dowUser.Login
				, password
				, (string t) => {
					Debugger.Log ("<color=green>Login Username Token received.</color>");
					handle.data = t;
					handle.finished = true;
				}
				, (string e) => {
					Debugger.Log (string.Format ("[Message] Connect failed with error {0}.", e ?? string.Empty));
					handle.error = new Error (ERROR_MESSAGE_LOGIN_FAILED);
					handle.finished = true;
				}
			);
		
			yield return StartCoroutine (handle);
			
			if (handle.error != null) {
				if (errorHandle != null) {
					errorHandle (handle.error);
				}
				yield break;
			}	
			Debugger.Log ("[Message] Login with user end.");
			
			// Masks the password one character per character, keeping its length: "abc" becomes
			// "***".
			char[] p = password.ToCharArray ();
			for (int i = 0; i < p.Length; ++i) {
				p [i] = '*';
			}
			User user = new User ();
			user.channel = this.id;
			user.token = (string)handle.data;
			// The user id comes from the account's DoWID, not from the typed name.
			user.userid = dowUser.DoWID.ToString ();
			user.username = username;
			user.password = new string (p);
			user.internalId = string.Empty;
			if (successHandle != null) {
				successHandle (user);
			}
		}

		/// <summary>
		/// Signs into PlayFab with a custom id, asks a cloud script to link the accounts, then
		/// registers the PlayFab id with DowAPI before reporting success.
		/// </summary>
		private IEnumerator RunLoginInternalProcess (User user, Callback<User> successHandle, Callback<Error> errorHandle)
		{
			Debugger.Log ("[Message] Login PlayFab with custom id end");
			string internalId = string.Empty;
			PlayFab.ClientModels.LoginResult result = null;
			PlayFab.PlayFabError error = null;
			PlayFab.ClientModels.LoginWithCustomIDRequest request = new PlayFab.ClientModels.LoginWithCustomIDRequest ();
				request.TitleId =PlayFab.PlayFabSettings.TitleId;
				// Custom id is "daysofwonder_" followed by the user id, e.g. user id 42 gives
				// "daysofwonder_42". CreateAccount makes the first login create the PlayFab
				// account.
				request.CustomId = string.Format("{0}_{1}", "daysofwonder", user.userid);
				request.CreateAccount = true;
				Debug.Log(string.Format("<color=green>login with custom id {0}.</color>", request.CustomId));
			PlayFab.PlayFabClientAPI.LoginWithCustomID (
				request
				, (PlayFab.ClientModels.LoginResult r) => {
					internalId = r.PlayFabId;
					result = r;
				}
				, (PlayFab.PlayFabError e) => {
					Debugger.Log (string.Format ("[Message] Login with debug id failed with error {0}", e.ErrorMessage ?? "NULL"));
					error = e;
				}
				, null);
			// PlayFab reports through callbacks, so the loop waits one frame at a time until one
			// of them has set its variable.
			while (error == null && result == null) {
				yield return null;
			}

			// A PlayFab login failure ends the chain with the generic login-failed error.
			if (result != null) {
				Debug.Log(string.Format("<color=green>login success. playfabId: {0}.</color>", result.PlayFabId));
				user.internalId = result.PlayFabId;
			} else {
				if (errorHandle != null) {
					errorHandle (new Error (ERROR_MESSAGE_LOGIN_FAILED));
				}
				yield break;
			}
			Debugger.Log ("[Message] Login PlayFab with custom id end");


			// The outcome of the linkdowAccount cloud script is only logged; neither result stops
			// the chain.
			Debugger.Log ("[Message] Link dow to playfab begin.");
			PlayFab.ClientModels.ExecuteCloudScriptResult result1 = null;
			PlayFab.PlayFabError error1  = null;
			PlayFab.ClientModels.ExecuteCloudScriptRequest request1 = new PlayFab.ClientModels.ExecuteCloudScriptRequest ();
				request1.FunctionName = "linkdowAccount";
				Dictionary<string, string> data = new Dictionary<string, string> ();
				data ["linkAccountId"] = user.userid;
				request1.FunctionParameter = data;
			PlayFab.PlayFabClientAPI.ExecuteCloudScript (
				request1
				, (PlayFab.ClientModels.ExecuteCloudScriptResult r) => {
					result1 = r;
				}
				, (PlayFab.PlayFabError e) => {
					error1 = e;
				}
				, null);
			while (result1 == null && error1 == null) {
				yield return null;
			}
			if (result1 != null) {
				Debugger.Log ("[Message] Link dow to playfab success!</color>");				
				Debugger.Log (result1.FunctionResult != null ? result1.FunctionResult.ToString () : "NULL");
			}
			Debugger.Log ("[Message] Link dow to playfab end.");

	

			Debugger.Log ("[Message] Link playfab to dow begin.");
			ChannelAsyncHandle handle = new ChannelAsyncHandle ();
			handle.Reset ();
			// Passes the PlayFab id captured by the login callback to DowAPI.LinkPartnerUserId.
			DowAPI.LinkPartnerUserId ("19", internalId
				, () => {
					handle.finished = true;
				}
				, (string e) => {
					Debugger.Log (string.Format ("[Error] Link playfab to dow failed with error {0}.", e));
					handle.error = new Error();
					handle.finished = true;
				}
			);
			yield return StartCoroutine (handle);
			Debugger.Log ("[Message] Link playfab to dow begin.");


			if (successHandle != null) {
				successHandle (user);
			}
		}

		/// <summary>
		/// Returns at once; the list arrives later through successHandle or errorHandle.
		/// </summary>
		public void GetFriendList (Callback<List<Friend>> successHandle, Callback<Error> errorHandle)
		{
			Debugger.Log ("[Message] GetFriendList.");
			StartCoroutine (RunGetFriendListProcess (successHandle, errorHandle));
		}

		/// <summary>
		/// Fetches DowAPI friends, then sends their ids to the getDowFriends cloud script and
		/// parses the reply into Friend objects.
		/// </summary>
		private IEnumerator RunGetFriendListProcess (Callback<List<Friend>> successHandle, Callback<Error> errorHandle)
		{
			Debugger.Log ("[Message] Get dow friend list begin.");
			ChannelAsyncHandle handle = new ChannelAsyncHandle ();
				handle.Reset ();
				DowAPI.GetFriendList (
					(List<RentaBex.Common.Plugin.Domain.Players.User> ul) => {					
						handle.data = ul;
						handle.finished = true;
					}
					, (string e) => {
						Debug.Log(string.Format("[Error] Get friends from dow failed with error {0}", e));
						handle.error = new Error (e);
						handle.finished = true;
					}
				);
			yield return StartCoroutine (handle);
			Debugger.Log ("[Message] Get dow friend list end.");
			if (handle.error != null) {
				if (errorHandle != null) {
					errorHandle (handle.error);
				}
				yield break;
			}

			List<RentaBex.Common.Plugin.Domain.Players.User> fl = handle.data as List<RentaBex.Common.Plugin.Domain.Players.User>;
			// A null or empty DowAPI list reports an empty list as success and skips the PlayFab
			// call.
			if (fl == null || fl.Count == 0) {
					Debugger.Log ("[Message] no friend found!");
					if (successHandle != null) {
							successHandle (new List<Friend> ());
					}
					yield break;
			}

			StringBuilder sb = new StringBuilder ();
			for (int i = 0; i < fl.Count; ++i) {
					sb.AppendFormat ("[{0}-{1}]\n", fl [i].DoWID, fl [i].Login ?? "null");
			}
			Debugger.Log (sb.ToString ());


			Debugger.Log ("[Message] Get PlayFab friend list begin.");
			PlayFab.ClientModels.ExecuteCloudScriptResult result = null;
			PlayFab.PlayFabError error = null;
			ArrayList arr = new ArrayList ();
			// Friend DoWIDs are sent as strings in a JSON array under "dowFriends".
			for (int i = 0; i < fl.Count; ++i) {
				arr.Add (fl [i].DoWID.ToString());
			}
			PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest ();
				request.FunctionName = "getDowFriends";
				Dictionary<string, string> data = new Dictionary<string, string> ();
				// Reads _user, so a login must have completed before this runs.
				data ["linkAccountId"] = _user.userid;
				data ["dowFriends"] = JSON.JsonEncode (arr);
				request.FunctionParameter = data;
			PlayFab.PlayFabClientAPI.ExecuteCloudScript (
				request
				, (PlayFab.ClientModels.ExecuteCloudScriptResult r) => {
				  result = r;
				}
				, (PlayFab.PlayFabError e) => {
				  error = e;
				}
				, null);
			while (result == null && error == null) {
				yield return null;
			}
			Debugger.Log ("[Message] Get PlayFab friend list end.");
			if (error != null) {
				Debugger.Log (string.Format ("[Error] Get PlayFab firends failed with error {0}", error.ErrorMessage));
				if (errorHandle != null) {
					errorHandle (new Error (error.ErrorMessage));
				}
				yield break;
			}

			// A successful call whose FunctionResult is null is reported as an error.
			if (result != null && result.FunctionResult != null) {
				Debugger.Log (string.Format ("[Message] Get PlayFab friend list success. \n{0}", result.FunctionResult.ToString ()));
				Error pe = null;
				List<Friend> friends = ParseData (result.FunctionResult.ToString (), out pe);
				if (pe != null) {
					Debugger.Log (string.Format ("[Error] Get PlayFab firends failed with error {0}", pe.message));
					if (errorHandle != null) {
						errorHandle (pe);
					}		
					yield break;
								
				}
				if (successHandle != null) {
					successHandle (friends);
				}
			} else {
				Debugger.Log (string.Format ("[Error] Get PlayFab firends failed with error {0}", "Function result is null"));
				if (errorHandle != null) {
					errorHandle (new Error ("Custom result is null"));
				}
			}
		}

		/// <summary>
		/// Expects JSON shaped {"Result":{"data":{accountId:internalId,...}}}. Each key becomes one
		/// Friend whose name and userid are the key and whose internalId is the value:
		/// {"Result":{"data":{"7":"A1"}}} gives one Friend with userid "7" and internalId "A1".
		/// </summary>
		private List<Friend> ParseData (string json, out Error error)
		{
			error = null;
			// Null or empty input returns null with an error and is not parsed.
			if (string.IsNullOrEmpty (json)) {
				error = new Error ("Empty json");
				return null;
			}
			List<Friend> fl = null;
			try {
				Hashtable records = JSON.JsonDecode (json) as Hashtable;
				// A missing level makes this line throw, and a value that is not a string fails
				// the cast below; the catch turns both into an Error and returns null.
				Hashtable jfs = (records ["Result"] as Hashtable) ["data"] as Hashtable;
				fl = new List<Friend> ();
				foreach (string accountid in jfs.Keys) {
					Friend f = new Friend ();
					f.internalId = (string)jfs [accountid];
					f.name = accountid;
					f.userid = accountid;
					fl.Add (f);
				}

			} catch (System.Exception e) {
				error = new Error (string.Format ("Json parse exception {0}", e.Message));
				return null;
			}

			return fl;
		}

		/// <summary>
		/// Empty fields keep the dialog open with an error message and start no coroutine.
		/// </summary>
		private void OnLoginDialogClickLogin (UIDialogLogin dialog, string username, string password, string reserved)
		{
			if (string.IsNullOrEmpty (username) || string.IsNullOrEmpty (password)) {
				dialog.status = ERROR_MESSAGE_INVALID_LOGIN_OR_PASSWORD;
				return;
			}
			dialog.loading = true;
			dialog.status = "Login...";
			StartCoroutine (RunLoginDowWithUsernameProcess (username, password, new Callback<User> (OnLoginWithDowSuccess), new Callback<Error> (OnLoginWithDowError)));
		}
		
		/// <summary>
		/// Closing hides the dialog and calls the cancel handler; no login is started.
		/// </summary>
		private void OnLoginDialogClickClose (UIDialogLogin dialog)
		{
			Debugger.Log ("[Message] Login canceled");
			dialog.loading = false;
			dialog.status = string.Empty;
			dialog.Hide ();
			
			if (_loginCancelHandle != null) {
				_loginCancelHandle ();
			}
		}

		/// <summary>
		/// First stage done; the PlayFab stage follows and ends in OnLoginWithInternalSuccess or
		/// OnLoginWithInternalError.
		/// </summary>
		private void OnLoginWithDowSuccess (User user)
		{
			Debugger.Log ("[Message] Login dow success.");
			StartCoroutine(RunLoginInternalProcess(user, OnLoginWithInternalSuccess, OnLoginWithInternalError));
		}

		/// <summary>
		/// Deleting the record means the next Login shows the dialog instead of retrying the same
		/// failed token. The password field is cleared and the dialog shown again.
		/// </summary>
		private void OnLoginWithDowError (Error error)
		{
			Debugger.Log (string.Format ("[Message] Login dow error {0}", error.message));
			LoginRecordManager.instance.Delete ();
			MonoSingleton<LoadingManager>.instance.HideLoading ();
			
			UIDialogLogin login = GetLoginDialog ();
				login.status = error.message;
				login.password = string.Empty;
				login.loading = false;
				login.Show ();
			
			if (_loginErrorHandle != null) {
				_loginErrorHandle (error);
			}
		}

		/// <summary>
		/// Saves a record holding the token, the masked or saved password and the PlayFab id, so
		/// the next Login can take the token path.
		/// </summary>
		private void OnLoginWithInternalSuccess (User user)
		{
			Debugger.Log ("[Message] Login internal success.");
			LoginRecord login = new LoginRecord ();
			login.channel = id;
			login.channeldata = string.Empty;
			login.date = System.DateTime.Now;
			login.userid = user.userid;
			login.username = user.username;
			login.password = user.password;
			login.token = user.token;
			Debugger.Log("<color=green>Save Token.</color>");
			login.internalId = user.internalId;
			
			LoginRecordManager.instance.Save (login);

			UIDialogLogin loginDialog = GetLoginDialog ();
				loginDialog.loading = false;
				loginDialog.status = string.Empty;
				loginDialog.Hide ();
			
			// _user is set before the refresh starts, because the refresh loop reads _user when it
			// must rebuild a missing record.
			_user = user;
			BeginRefreshTokenProcess (_user.token);
			
			if (_loginSuccessHandle != null) {
				_loginSuccessHandle (user);
			}
			
		}	

		private void OnLoginWithInternalError (Error error)
		{
			Debugger.Log (string.Format ("[Message] Login internal error {0}", error.message));
			LoginRecordManager.instance.Delete ();

			UIDialogLogin login = GetLoginDialog ();
				login.status = error.message;
				login.password = string.Empty;
				login.loading = false;
				login.Show ();						
			
			if (_loginErrorHandle != null) {
				_loginErrorHandle (error);
			}
		}

		#endregion

		#region Refresh Token

		/// <summary>
		/// Stops any earlier loop first, so only one refresh coroutine runs at a time.
		/// </summary>
		private void BeginRefreshTokenProcess (string refreshToken)
		{
			EndRefreshTokenProcess ();
			_refreshTokenHandle = RunRefreshTokenProcess (refreshToken);
			StartCoroutine (_refreshTokenHandle);			
		}

		/// <summary>
		/// Loops until stopped. It waits 80% of DowAPI.expireTimeSeconds, e.g. 3600 gives 2880
		/// seconds, then refreshes. Success stores the new token and recomputes the wait; failure
		/// retries after 10 seconds.
		/// </summary>
		private IEnumerator RunRefreshTokenProcess (string token)
		{
			string refreshToken = token;
			int expireTime = (int)(DowAPI.expireTimeSeconds * 0.8f);
			int waitseconds = expireTime;
			ChannelAsyncHandle handle = new ChannelAsyncHandle ();
			while (true) {
				yield return new WaitForSeconds (waitseconds);
				handle.Reset ();
				DowAPI.LoginWithRefreshToken (
					refreshToken
					, (string t) => {
						refreshToken = t;
						Debugger.Log ("[Message] Refresh token success");
						Debugger.Log (string.Format ("[Message] Access token expires in {0} seconds", DowAPI.expireTimeSeconds));
						Debug.Log ("[Message] Refresh token success");
						Debug.Log (string.Format ("[Message] Access token expires in {0} seconds", DowAPI.expireTimeSeconds));
						expireTime = (int)(DowAPI.expireTimeSeconds * 0.8f);
						// If the record was deleted, one is rebuilt from _user so the new token is
						// still saved.
						LoginRecord loginRecord = LoginRecordManager.instance.Load ();
						if (loginRecord == null){
							loginRecord = new LoginRecord ();
							loginRecord.channel = id;
							loginRecord.channeldata = string.Empty;
							loginRecord.date = System.DateTime.Now;
							loginRecord.userid = _user.userid;
							loginRecord.username = _user.username;
							loginRecord.password = _user.password;
							loginRecord.internalId = _user.internalId;
						}
						loginRecord.token = t;
						LoginRecordManager.instance.Save(loginRecord);
						waitseconds = expireTime;
						handle.finished = true;
					}
					, (string e) => {
						Debugger.Log (string.Format ("[Error] refresh token failed with error {0}", e));
						Debug.Log (string.Format ("[Error] refresh token failed with error {0}", e));
						waitseconds = 10;
						expireTime -= 10;
						// Keeps expireTime at 10 or more: from 15, a failure gives 5, which is
						// raised to 10.
						expireTime = Mathf.Max(10, expireTime);
						handle.finished = true;
					}
				);
				// Waits frame by frame until either callback sets finished before looping back to
				// the next wait.
				while (!handle.finished) {
					yield return null;
				}
			}
		}

		private void EndRefreshTokenProcess ()
		{
			if (_refreshTokenHandle != null) {
				StopCoroutine (_refreshTokenHandle);
			}
		}

		#endregion

		#region Login Dialog

		/// <summary>
		/// Finds the child named "UIDialogLogin" under the object named "Canvas". If it is missing,
		/// the prefab is loaded from Resources and added there, starting inactive.
		/// </summary>
		private UIDialogLogin GetLoginDialog ()
		{
			RectTransform canvas = GameObject.Find ("Canvas").GetComponent<RectTransform> ();
			Transform tf = canvas.FindChild ("UIDialogLogin");			
			UIDialogLogin login = tf == null ? null : tf.GetComponent<UIDialogLogin> ();
			if (login == null) {
				GameObject loginDialogPrefab = Resources.Load ("UIDialogLogin") as GameObject;
				GameObject loginDialog = GameObject.Instantiate (loginDialogPrefab) as GameObject;
				// The instance is renamed so later lookups by name find it instead of creating
				// another one.
				loginDialog.name = "UIDialogLogin";
				login = loginDialog.gameObject.GetComponent<UIDialogLogin> ();
				// SetParent with false keeps the prefab's local layout under the canvas.
				login.rectTransform.SetParent (canvas, false);
				loginDialog.SetActive (false);
			}
			return login;
		}
		#endregion

		#region Fields

		/// <summary>
		/// Channel id returned by the id property.
		/// </summary>
		private string _id = "daysofwonder";
		
		#endregion	
	
	}

}
