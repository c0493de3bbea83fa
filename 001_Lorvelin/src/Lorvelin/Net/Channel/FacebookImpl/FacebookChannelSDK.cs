/*
 * Signs a player in through Facebook and then into PlayFab using the Facebook access token, and
 * lists PlayFab friends who have Facebook info linked. Login starts a coroutine that initialises
 * the Facebook SDK if needed and asks for read permissions unless a session already exists. It
 * then exchanges the token for a PlayFab session, waiting on each asynchronous callback by
 * yielding until that callback fires. The signed-in User is kept in _user, which isLogin and user
 * expose and SaveRecord persists through LoginRecordManager. Each completed run hides the loading
 * overlay and then calls at most one of the three handlers passed to Login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.Channel.FacebookImpl
{
	public class FacebookChannelSDK : MonoSingleton<FacebookChannelSDK>, IChannelSDK
	{
		private const string ERROR_MESSAGE_INVALID_LOGIN_OR_PASSWORD = "Invalid Login or Password!";
		private const string ERROR_MESSAGE_USERNAME_NOT_FOUND = "User not found!";
		private const string ERROR_MESSAGE_LOGIN_FAILED = "Login failed!";
		private const string ERROR_MESSAGE_FACEBOOK_SDK_INIT_FAILED = "Facebook init failed!";
		
		private User _user = null;
		private string _id = "facebook";
		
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
				// Becomes true only after the PlayFab step of RunLoginProcess succeeds, not merely
				// after the Facebook login.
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
		
		public FacebookChannelSDK()
		{
			
		}
		
		public void Login(Callback<User> successHandle, Callback cancelHandle, Callback<Error> errorHandle)
		{
			// A missing record, or one saved by another channel, is deleted before the coroutine
			// starts, so only a Facebook record survives into this run.
			LoginRecord loginRecord = LoginRecordManager.instance.Load();
			if (loginRecord == null || loginRecord.channel != id)
			{
				LoginRecordManager.instance.Delete();
			}
			
			StartCoroutine(RunLoginProcess(successHandle, cancelHandle, errorHandle));
		}
		
		/// <summary>
		/// Runs synchronously: it ends the Facebook session, clears _user and the saved record,
		/// then calls only successHandle. The cancel and error handlers are never used here.
		/// </summary>
		public void Logout(Callback successHandle, Callback cancelHandle, Callback<Error> errorHandle)
		{
			FB.LogOut();
			_user = null;
			LoginRecordManager.instance.Delete();
			if (successHandle != null)
			{
				successHandle();
			}
		}
		
		public void GetFriendList(Callback<List<Friend>> successHandle, Callback<Error> errorHandle)
		{
			StartCoroutine(RunGetFriendListProcess(successHandle, errorHandle));
		}
		
		private IEnumerator RunLoginProcess(Callback<User> successHandle, Callback cancelHandle, Callback<Error> errorHandle)
		{
			// From here on, every exit path hides this overlay before calling a handler.
			MonoSingleton<LoadingManager>.instance.ShowLoading();
			MonoSingleton<LoadingManager>.instance.message = "Login Facebook";
			
			ChannelAsyncHandle handle = new ChannelAsyncHandle();
			
			// Facebook init
			handle.Reset();
			if (!FB.IsInitialized)
			{
				Debugger.Log("[Message] FB initialize begin.");
				handle.Reset();
				FB.Init(() =>
				{
					handle.finished = true;
				}, (isUnityShown) =>
				{
				});
				// Waits frame by frame until the FB.Init callback marks the handle finished.
				yield return StartCoroutine(handle);
				Debugger.Log("[Message] FB initialize end.");
			}
			
			// Checked again after the init attempt, because the init callback only signals
			// completion. On failure the record and session are dropped and errorHandle receives
			// the init-failed message.
			if (!FB.IsInitialized)
			{
				Debugger.Log("[Error] FB initialize failed.");
				
				RemoveRecord();
				MonoSingleton<LoadingManager>.instance.HideLoading();
				if (errorHandle != null)
				{
					errorHandle(new Error(ERROR_MESSAGE_FACEBOOK_SDK_INIT_FAILED));
				}
				yield break;
			}
			
			// An access token left over without a logged-in session is discarded, so the
			// permission prompt below starts clean.
			if (!FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
			{
				FB.LogOut();
				_user = null;
			}
			
			// Facebook login
			
			handle.Reset();
			
			// If Facebook already reports a logged-in session, the prompt is skipped and the
			// existing AccessToken.CurrentAccessToken is used directly.
			if (!FB.IsLoggedIn)
			{
				handle.Reset();
				Debugger.Log("[Message] FB login begin.");
				FB.LogInWithReadPermissions(new List<string>(){ "public_profile", "email", "user_friends" }, (ILoginResult result) =>
				{
					Error error = null;
					if (result == null)
					{
						// login crash
						Debugger.Log(string.Format("[Error] FB Login: result is null"));
						error = new Error("[Error] FB login result is null");
					}
					else if (!string.IsNullOrEmpty(result.Error))
					{
						// login error
						Debugger.Log(string.Format("[Error] FB Login: Login Error {0}", result.Error));
						error = new Error("[Error] FB login result is null");
					}
					else if (result.Cancelled)
					{
						// login canceled
						Debugger.Log(string.Format("FB Login: Login canceled"));
						// A cancel is signalled through data rather than error, so the waiting
						// code can tell a user cancel apart from a failure.
						handle.data = "cancel";
					}
					else
					{
						// login success
						if (string.IsNullOrEmpty(result.RawResult))
						{
							Debugger.Log(string.Format("FB Login: Login RawResult is null"));
							error = new Error("[Error] FB login raw result is null");
						}
						else
						{
							Debugger.Log(string.Format("FB Login: Raw Token:\n {0}", result.RawResult == null ? "null" : "***"));
							Debugger.Log(string.Format("FB Login: Success"));
							Debugger.Log(string.Format("FB Login: Status IsLogin = {0}, IsInitialized {1}", FB.IsLoggedIn, FB.IsInitialized));
							Debugger.Log(string.Format("FB Login: Token:\n {0}", result.AccessToken == null ? "null" : "***"));
							Debugger.Log(string.Format("FB Login: UserId {0}", AccessToken.CurrentAccessToken.UserId));
						}
					}
					handle.error = error;
					handle.finished = true;
				});
				Debugger.Log("[Message] FB login end.");
				yield return StartCoroutine(handle);
				
				// On cancel, the session and saved record are both cleared, so the next Login goes
				// back to the permission prompt, and only cancelHandle is called.
				if (handle.data != null && handle.data == "cancel")
				{
					_user = null;
					LoginRecordManager.instance.Delete();
					FB.LogOut();
					MonoSingleton<LoadingManager>.instance.HideLoading();
					
					if (cancelHandle != null)
					{
						cancelHandle();
					}
					yield break;
				}

				if (handle.error != null)
				{
					_user = null;
					MonoSingleton<LoadingManager>.instance.HideLoading();
					if (errorHandle != null)
					{
						errorHandle(handle.error);
					}
					yield break;
				}
			}
			
			// internal login
			
			User user = new User();
			user.token = string.Empty;
			user.channel = id;
			// Relies on AccessToken.CurrentAccessToken having been set either by the existing
			// session or by the prompt above.
			user.userid = AccessToken.CurrentAccessToken.UserId;
			user.username = string.Empty;
			user.password = string.Empty;
			
			{
				Debugger.Log("[Message] Internal login begin.");
				
				PlayFab.ClientModels.LoginResult loginResult = null;
				PlayFabError loginError = null;
				// CreateAccount = true lets PlayFab create an account for a Facebook token it has
				// not seen before, instead of failing the sign-in.
				PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest()
				{
					AccessToken = AccessToken.CurrentAccessToken.TokenString,
					CreateAccount = true,
					TitleId = PlayFabSettings.TitleId
				},
				(r) =>
				{
					Debugger.Log(string.Format("<color=green>PlayFab login success.</color>"));
					loginResult = r;
				},
				(e) =>
				{
					Debugger.Log(string.Format("<color=red>PlayFab login failed. {0}</color>", (e.ErrorMessage != null) ? e.ErrorMessage : "null"));
					loginError = e;
				});
				// Polls once per frame until one of the two PlayFab callbacks has assigned its
				// variable.
				while (loginError == null && loginResult == null)
				{
					yield return null;
				}
				
				if (loginError != null)
				{
					Debugger.Log(string.Format("Error: Login Error {0}", loginError.ErrorMessage));
					_user = null;
					MonoSingleton<LoadingManager>.instance.HideLoading();
					if (errorHandle != null)
					{
						errorHandle(new Error(loginError.ErrorMessage));
					}
					yield break;
				}
				
				Debugger.Log("[Message] Internal login end.");
				
				// The PlayFab id becomes internalId, while userid keeps the Facebook user id taken
				// earlier.
				user.internalId = loginResult.PlayFabId;
				_user = user;
				
				Debugger.Log(string.Format("[Message] PlayFab: Login Success, UserId {0}", loginResult.PlayFabId));
			}
			
			// Must run after _user is assigned, because SaveRecord returns early when _user is
			// null.
			SaveRecord();
			
			MonoSingleton<LoadingManager>.instance.HideLoading();
			if (successHandle != null)
			{
				successHandle(user);
			}
		}
		
		/// <summary>
		/// Persists the current login as a record tagged with this channel's id, which is what
		/// Login compares against on its next call. The token and channel data are stored empty,
		/// and username is filled from internalId.
		/// </summary>
		private void SaveRecord()
		{
			if (_user == null)
			{
				return;
			}
			
			string internalId = _user.internalId;
			string channel = _user.channel;
			string userid = _user.userid;
			string username = _user.username;
			string password = _user.password;
			string fbToken = AccessToken.CurrentAccessToken.TokenString;
			
			LoginRecord temp = new LoginRecord();
			temp.channel = id;
			temp.internalId = user.internalId;
			temp.userid = userid;
			temp.username = user.internalId;
			temp.password = password;
			temp.token = string.Empty;
			temp.date = DateTime.Now;
			temp.channeldata = string.Empty;
			LoginRecordManager.instance.Save(temp);
		}
		
		/// <summary>
		/// Used on the init-failure path: it drops the saved record and any Facebook session
		/// without touching _user.
		/// </summary>
		private void RemoveRecord()
		{
			LoginRecordManager.instance.Delete();
			FB.LogOut();
		}
		
		/// <summary>
		/// Asks PlayFab for the signed-in player's friends and waits frame by frame for a callback.
		/// A PlayFab error goes to errorHandle with PlayFab's message. Otherwise successHandle gets
		/// a list that may be empty.
		/// </summary>
		private IEnumerator RunGetFriendListProcess(Callback<List<Friend>> successHandle, Callback<Error> errorHandle)
		{
			Debugger.Log("[Message] Get friend list begin");
			GetFriendsListRequest request = new GetFriendsListRequest();
			GetFriendsListResult result = null;
			PlayFabError error = null;
			PlayFabClientAPI.GetFriendsList(request,
				(GetFriendsListResult r) =>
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
					// Friends without Facebook info are skipped, so, for example, 5 PlayFab
					// friends with 2 linked to Facebook yield a list of 2.
					if (info.FacebookInfo == null)
					{
						continue;
					}
					// Only internalId, name and userid are filled in; duelPoint, icon and the
					// source flags keep their defaults.
					Friend temp = new Friend();
					temp.internalId = info.FriendPlayFabId;
					temp.name = info.FacebookInfo.FullName;
					temp.userid = info.FacebookInfo.FacebookId;
					friends.Add(temp);
				}
			}
			
			if (successHandle != null)
			{
				successHandle(friends);
			}
		}
	}
}
