/*
 * Guest login channel that signs the player in with the device's unique identifier through the
 * network layer, keeps the resulting user in memory and saves a matching login record. Login and
 * GetFriendList each start a coroutine on this singleton, so their handlers fire on later frames
 * and never before the call returns. The in-memory user is the only login state: a successful
 * login sets it, and Logout clears it along with the saved record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine; 
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.Channel.DeviceIdImpl
{
    public class DeviceIdChannelSDK : MonoSingleton<DeviceIdChannelSDK>, IChannelSDK
	{ 
		/// <summary>
		/// Null until a login succeeds; isLogin and user read it directly, and Logout resets it.
		/// </summary>
		private User _user;
		/// <summary>
		/// Channel tag written into each User and LoginRecord, and compared against a saved
		/// record's channel in Login.
		/// </summary>
		private string _id = "deviceid";

		#region IChannelSDK
		
		public string id
		{
			get { return _id; }
		} 
		
		public bool isLogin
		{
			get { return _user != null; }
		}
		
		public User user
		{
			get { return _user; }
		}
		
		public void Login(Callback<User> successHandle, Callback cancelHandle, Callback<Error> errorHandle)
		{
			Debugger.Log("[Message] Login.");

			LoginRecord record = LoginRecordManager.instance.Load();
			// A saved record is deleted before the guest login starts when it is missing, was
			// saved by a different channel, or has no username.
			if (record == null || record.channel != this.id || string.IsNullOrEmpty(record.username))
			{
				LoginRecordManager.instance.Delete();
			}

			StartCoroutine(RunLoginProcess(successHandle, cancelHandle, errorHandle));
		}
		
		public void Logout(Callback successHandle, Callback cancelHandle, Callback<Error> errorHandle)
		{
			Debugger.Log("[Message] Logout.");

			// Logout is purely local: it clears the user and the saved record, then reports
			// success at once, inside this same call.
			_user = null;
			LoginRecordManager.instance.Delete(); 
			
			if (successHandle != null)
			{
				successHandle.Invoke();
			}	
		}
		
		public void GetFriendList(Callback<List<Friend>> successHandle, Callback<Error> errorHandle)
		{
			Debugger.Log("[Message] GetFriendList.");
			StartCoroutine(RunGetFriendListProcess(successHandle, errorHandle));
		}
		
		#endregion
		#region Private
		
		private IEnumerator RunLoginProcess(Callback<User> successHandle, Callback cancelHandle, Callback<Error> errorHandle)
		{
			// The loading overlay shown here is hidden on both the failure path and the success
			// path below, but the timing event started next is ended only on success.
			MonoSingleton<LoadingManager>.instance.ShowLoading();
			MonoSingleton<AnalyticsLogger>.instance.LogTimingEventStart("Account", "Login", "GuestLogin");
			Debugger.Log("[Message] Login with device id begin.");
			ILoginWithDeviceIdAPI loginApi = NetAPI.GetAPI<ILoginWithDeviceIdAPI>();
			LoginWithDeviceIdParameter loginParam = new LoginWithDeviceIdParameter();
			string deviceId = PlayFabSettings.DeviceUniqueIdentifier;
			string deviceModel = UnityEngine.SystemInfo.deviceModel;
			string os = UnityEngine.SystemInfo.operatingSystem;
			loginParam.deviceId = deviceId;
			loginParam.deviceModel = deviceModel;
			loginParam.os = os;
			MonoSingleton<LoadingManager>.instance.message = "Login Guest";
			AsyncResult<LoginWithDeviceIdParameter, LoginResult, NetError> loginResult = MonoSingleton<NetworkManager>.instance.SendMessage<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>(loginParam);
			
			// Waits for the network request to finish before hasError is read.
			yield return StartCoroutine(loginResult);
			if (loginResult.hasError)
			{
				UnityEngine.Debug.Log(string.Format("[Error] Login with device id failed with error {0}", loginResult.error.message));
				// A failed login also removes any saved record, so no earlier guest record
				// outlives the failure.
				LoginRecordManager.instance.Delete();

				if (errorHandle != null)
				{
					errorHandle.Invoke(new Error(loginResult.error.message));
				}
				MonoSingleton<LoadingManager>.instance.HideLoading();
				yield break;
			}
			
			Debugger.Log("[Message] Login with device id end.");
			MonoSingleton<AnalyticsLogger>.instance.LogTimingEventEnd("Account", "Login", "GuestLogin");
			
			User user = new User();
			user.channel = this.id;
			user.internalId = loginResult.result.id;
			// The device identifier serves as both userid and username, while internalId is the id
			// returned by the server.
			user.userid = deviceId;
			user.username = deviceId;
			user.password = string.Empty;
			user.token = string.Empty;
			
			LoginRecord record = new LoginRecord();
			record.channel = user.channel;
			record.internalId = user.internalId;
			record.userid = user.userid;
			record.username = user.username;
			record.password = user.password;
			record.token = user.token;
			// Local time of this successful login.
			record.date = System.DateTime.Now;
			record.channeldata = string.Empty;
			LoginRecordManager.instance.Save(record);

			// Set only after the record is saved, so isLogin turns true just before successHandle
			// runs.
			_user = user;
			
			MonoSingleton<LoadingManager>.instance.HideLoading();
			if (successHandle != null)
			{
				successHandle.Invoke(user);
			}
		}
		
		private IEnumerator RunGetFriendListProcess(Callback<List<Friend>> successHandle, Callback<Error> errorHandle)
		{
			Debugger.Log("[Message] Get friend list begin");
			
			GetFriendsListRequest request = new GetFriendsListRequest();
			GetFriendsListResult result = null;
			PlayFabError error = null;
			
			PlayFabClientAPI.GetFriendsList( request, delegate (GetFriendsListResult r)
            {
				result = r;
				Debugger.Log(string.Format("[Message] GetFriendList result. friend count: {0}", r.Friends == null ? "Null" : r.Friends.Count.ToString()));
			},
			delegate (PlayFabError e)
            {
				error = e;
				Debugger.Log(string.Format("[Error] GetFriendList failed with error {0}", e.ErrorMessage));
			});
			
			// Polls once per frame until one of the two PlayFab callbacks above has stored its
			// outcome.
			while (result == null && error == null)
			{
				yield return null;
			}
			
			if (error != null)
			{
				Debugger.Log(string.Format("[Error] Get friend list failed with error {0}", error.ErrorMessage));
				if (errorHandle != null)
				{
					errorHandle.Invoke(new Error(error.ErrorMessage));
				}
				yield break;
			}
			
			Debugger.Log("[Message] Get friend list end");
			
			List<Friend> friends = new List<Friend>();
			
			// A null or empty friend list still reaches successHandle, as an empty list.
			if (result.Friends != null && result.Friends.Count > 0)
			{
				for (int i = 0; i < result.Friends.Count; i++)
				{
					FriendInfo info = result.Friends[i];
					
					Friend friend = new Friend();
					// The friend's PlayFab id fills both internalId and userid.
					friend.internalId = info.FriendPlayFabId;
					friend.name = info.Username;
					friend.userid = info.FriendPlayFabId;
					
					friends.Add(friend);
				}
			}

			if (successHandle != null)
			{
				successHandle.Invoke(friends);
			}
		}

		#endregion

	}
} 
