/*
 * Signs a player in with a username and password, either silently from a saved login record or
 * through a login dialog, and lists the player's PlayFab friends. Login stores its three handlers
 * in fields because the dialog buttons and the login coroutine report back later.
 * OnLoginWithPlayFabSuccess and OnLoginWithPlayFabError are the shared endpoints of both paths.
 * Success saves the credentials as a record so the next Login can skip the dialog, while failure
 * deletes the record and reopens the dialog for another try. The dialog is found under the scene's
 * Canvas, or created from a Resources prefab on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;

namespace Lorvelin.Net.Channel.PlayFabImpl
{
	public class PlayFabChannelSDK : MonoSingleton<PlayFabChannelSDK>, IChannelSDK
	{
		private const string ERROR_MESSAGE_INVALID_LOGIN_OR_PASSWORD = "Invalid Login or Password!";
		private const string ERROR_MESSAGE_LOGIN_FAILED = "Login failed!";
		
		private User _user = null;
		private Callback<User> _loginSuccessHandle = null;
		private Callback _loginCancelHandle = null;
		private Callback<Error> _loginErrorHandle = null;
		private string _id = "playfab";
		
		public string id
		{
			get
			{
				return _id;
			}
		}
		
		public bool isLogin
		{
			get
			{
				return (_user != null) ? true : false;
			}
		}
		
		public User user
		{
			get
			{
				return _user;
			}
		}
		
		public PlayFabChannelSDK()
		{
			
		}
		
		public void Login(Callback<User> successHandle, Callback cancelHandle, Callback<Error> errorHandle)
		{
			Debugger.Log(string.Format("[Message] Login."));
			MonoSingleton<LoadingManager>.instance.message = "Login PlayFab";
			
			// Kept in fields because the dialog button callbacks fire after this method has
			// returned. A later Login call replaces them.
			_loginSuccessHandle = successHandle;
			_loginCancelHandle = cancelHandle;
			_loginErrorHandle = errorHandle;
			
			UIDialogLogin dialog = this.GetLoginDialog();
			dialog.loading = false;
			dialog.status = string.Empty;
			// The dialog starts hidden and is shown only when no usable record exists, or after a
			// failed attempt.
			dialog.Hide();
			
			dialog.onClickLogin = OnLoginDialogClickLogin;
			dialog.onClickClose = OnLoginDialogClickClose;
			
			LoginRecord loginRecord = LoginRecordManager.instance.Load();
			// Auto-login needs a record from this channel with both a username and a password.
			// Anything less is deleted and the dialog is shown instead.
			if (loginRecord == null || loginRecord.channel != id || string.IsNullOrEmpty(loginRecord.username) || string.IsNullOrEmpty(loginRecord.password))
			{
				// no login record
				Debugger.Log(string.Format("[Message] No login record."));
				LoginRecordManager.instance.Delete();
				
				dialog.Show();
			}
			else
			{
				// found login record
				Debugger.Log(string.Format("[Message] Found a login record."));
				dialog.loading = true;
				dialog.status = "Login...";
				
				dialog.username = loginRecord.username;
				dialog.password = loginRecord.password;
				
				MonoSingleton<LoadingManager>.instance.ShowLoading();
				// The saved credentials are also copied into the dialog, so if this attempt fails
				// the dialog reopens with the username already filled in.
				this.StartCoroutine(RunLoginWithPlayFabProcess(loginRecord.username, loginRecord.password, new Callback<User>(OnLoginWithPlayFabSuccess), new Callback<Error>(OnLoginWithPlayFabError)));
			}
		}
		
		/// <summary>
		/// Clears the saved record and _user, then calls successHandle right away. No server call
		/// is made and the other handlers are not used.
		/// </summary>
		public void Logout(Callback successHandle, Callback cancelHandle, Callback<Error> errorHandle)
		{
			Debugger.Log(string.Format("[Message] Logout."));
			LoginRecordManager.instance.Delete();
			_user = null;
			if (successHandle != null)
			{
				successHandle();
			}
		}
		
		public void GetFriendList(Callback<List<Friend>> successHandle, Callback<Error> errorHandle)
		{
			Debugger.Log(string.Format("[Message] GetFriendList."));
			StartCoroutine(RunGetFriendListProcess(successHandle, errorHandle));
		}
		
		/// <summary>
		/// Empty input only sets a status message and keeps the dialog open; no request is sent and
		/// no error handler is called.
		/// </summary>
		private void OnLoginDialogClickLogin(UIDialogLogin dialog, string username, string password, string reserved)
		{
			if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
			{
				dialog.status = ERROR_MESSAGE_INVALID_LOGIN_OR_PASSWORD;
				return;
			}
			
			dialog.loading = true;
			dialog.status = "Login...";
			
			this.StartCoroutine(RunLoginWithPlayFabProcess(username, password, new Callback<User>(OnLoginWithPlayFabSuccess), new Callback<Error>(OnLoginWithPlayFabError)));
		}
		
		/// <summary>
		/// Closing the dialog counts as a cancel: it hides the dialog and the overlay, then calls
		/// the stored cancel handler.
		/// </summary>
		private void OnLoginDialogClickClose(UIDialogLogin dialog)
		{
			Debugger.Log(string.Format("[Message] Login canceled"));
			dialog.loading = false;
			dialog.status = string.Empty;
			dialog.Hide();
			MonoSingleton<LoadingManager>.instance.HideLoading();
			if (_loginCancelHandle != null)
			{
				_loginCancelHandle();
			}
		}
		
		/// <summary>
		/// Stores the username and password in the record, so the auto-login branch of Login can
		/// use them next time. _user is set before the success handler runs, so isLogin is already
		/// true inside it.
		/// </summary>
		private void OnLoginWithPlayFabSuccess(User user)
		{
			Debugger.Log(string.Format("[Message] Login success"));
			
			LoginRecord loginRecord = new LoginRecord();
			loginRecord.channel = id;
			loginRecord.channeldata = string.Empty;
			loginRecord.date = DateTime.Now;
			loginRecord.userid = user.userid;
			loginRecord.username = user.username;
			loginRecord.password = user.password;
			loginRecord.token = string.Empty;
			loginRecord.internalId = user.internalId;
			LoginRecordManager.instance.Save(loginRecord);
			
			UIDialogLogin dialog = this.GetLoginDialog();
			dialog.loading = false;
			dialog.status = string.Empty;
			dialog.Hide();
			
			_user = user;
			MonoSingleton<LoadingManager>.instance.HideLoading();
			if (_loginSuccessHandle != null)
			{
				_loginSuccessHandle(user);
			}
		}
		
		/// <summary>
		/// Deleting the record stops the next Login from retrying the same credentials. The dialog
		/// reopens with the password cleared and the error shown. The stored error handler is
		/// called on every failed attempt, while the dialog stays open for a retry.
		/// </summary>
		private void OnLoginWithPlayFabError(Error error)
		{
			Debugger.Log(string.Format("[Message] Login error {0}", error.message));
			LoginRecordManager.instance.Delete();
			
			UIDialogLogin dialog = this.GetLoginDialog();
			dialog.status = error.message;
			dialog.loading = false;
			dialog.password = string.Empty;
			dialog.Show();
			
			MonoSingleton<LoadingManager>.instance.HideLoading();
			if (_loginErrorHandle != null)
			{
				_loginErrorHandle(error);
			}
		}
		
		/// <summary>
		/// Sends the credentials through NetworkManager as an ILoginAPI message and waits on the
		/// returned AsyncResult coroutine. On success it builds a User whose userid and internalId
		/// are both the server's result id.
		/// </summary>
		private IEnumerator RunLoginWithPlayFabProcess(string username, string password, Callback<User> successHandle, Callback<Error> errorHandle)
		{
			Debugger.Log(string.Format("[Message] Login with PlayFab begin."));
			if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
			{
				Debugger.Log("[Error] username or password is empty string!");
				if (errorHandle != null)
				{
					errorHandle(new Error(ERROR_MESSAGE_INVALID_LOGIN_OR_PASSWORD));	
				}
				yield break;
			}
			
			// The matching timing end is logged only on the success path below.
			MonoSingleton<AnalyticsLogger>.instance.LogTimingEventStart("Account", "Login", "Login");
			
			// login
			ILoginAPI loginApi = NetAPI.GetAPI<ILoginAPI>();
			LoginParameter loginParam = new LoginParameter();
			loginParam.username = username;
			loginParam.password = password;
			AsyncResult<LoginParameter,LoginResult, NetError> loginResult = MonoSingleton<NetworkManager>.instance.SendMessage<ILoginAPI, LoginParameter, LoginResult>(loginParam, null, null, true, 0, false, null);
			yield return StartCoroutine(loginResult);
			// Every server error is reported to the caller as the generic login-failed message;
			// the detailed message only goes to the log.
			if (loginResult.hasError)
			{
				Debugger.Log(string.Format("[Error] Login failed with error {0}!", loginResult.error.message));
				if (errorHandle != null)
				{
					errorHandle(new Error(ERROR_MESSAGE_LOGIN_FAILED));	
				}
				yield break;
			}
			
			Debugger.Log(string.Format("[Message] Login with PlayFab end."));
			User user = new User();
			user.channel = id;
			user.userid = loginResult.result.id;
			user.username = username;
			user.password = password;
			user.internalId = user.userid;
			user.token = string.Empty;
			
			MonoSingleton<AnalyticsLogger>.instance.LogTimingEventEnd("Account", "Login", "Login");
			
			if (successHandle != null)
			{
				successHandle(user);	
			}
		}
		
		/// <summary>
		/// Asks PlayFab for friends and waits frame by frame for either callback. Unlike the
		/// Facebook channel, every returned friend is kept, and both ids come from FriendPlayFabId.
		/// </summary>
		private IEnumerator RunGetFriendListProcess(Callback<List<Friend>> successHandle, Callback<Error> errorHandle)
		{
			Debugger.Log("[Message] Get friend list begin");
			PlayFab.ClientModels.GetFriendsListRequest request = new PlayFab.ClientModels.GetFriendsListRequest();
			PlayFab.ClientModels.GetFriendsListResult result = null;
			PlayFab.PlayFabError error = null;
			PlayFab.PlayFabClientAPI.GetFriendsList(request,
				(PlayFab.ClientModels.GetFriendsListResult r) =>
				{
					result = r;
					Debugger.Log(string.Format("[Message] GetFriendList result. friend count: {0}", (r.Friends == null) ? "Null" : r.Friends.Count.ToString()));	
				},
				(PlayFabError e) =>
				{
					error = e;
					Debugger.Log(string.Format("[Error] GetFriendList failed with error {0}", e.ErrorMessage));
				});
			while (result == null && error == null)
			{
				yield return null;
			}

			if (error != null)
			{
				Debugger.Log(string.Format("[Error] Get friend list failed with error {0}", error.ErrorMessage));
				if (errorHandle != null)
				{
					errorHandle(new Error(error.ErrorMessage));
				}
				yield break;
			}
			
			Debugger.Log("[Message] Get friend list end");
			
			List<Friend> friends = new List<Friend>();
			if (result.Friends != null && result.Friends.Count > 0)
			{
				for (int i = 0; i < result.Friends.Count; i++)
				{
					var info = result.Friends[i];
					Friend temp = new Friend();
					temp.internalId = info.FriendPlayFabId;
					temp.name = info.Username;
					temp.userid = info.FriendPlayFabId;
					friends.Add(temp);
				}
			}
			
			if (successHandle != null)
			{
				successHandle(friends);
			}
		}
		
		/// <summary>
		/// Finds the Canvas by name, then a child named UIDialogLogin. If none exists, it
		/// instantiates the Resources prefab and gives it that exact name so later calls find it
		/// instead of creating another. The new dialog is left inactive until Show is called.
		/// </summary>
		private UIDialogLogin GetLoginDialog()
		{
			RectTransform canvasTransform = GameObject.Find("Canvas").GetComponent<RectTransform>();
			
			Transform dialogTransform = canvasTransform.FindChild("UIDialogLogin");
			UIDialogLogin dialog = (dialogTransform == null) ? null : dialogTransform.GetComponent<UIDialogLogin>();
			if (dialog == null)
			{
				var prefab = Resources.Load("UIDialogLogin") as GameObject;
				var obj = GameObject.Instantiate(prefab) as GameObject;
				obj.name = "UIDialogLogin";
				dialog = obj.gameObject.GetComponent<UIDialogLogin>();
				dialog.rectTransform.SetParent(canvasTransform, false);//可保持obj相对变换信息，且也保持了obj的localScale值
				obj.SetActive(false);
			}
			return dialog;
		}
	}
}
