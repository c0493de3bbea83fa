/*
 * Runs server calls as Unity coroutines with retry dialogs. SendMessage and SendMessageWithAPI
 * each create an AsyncResult, start an internal coroutine and return that handle at once; the
 * caller yields on it and reads result or error after finished turns true. Each internal coroutine
 * loops: it makes the call and waits for it. On success it runs the result callback and copies the
 * outcome into the handle. On failure it either shows a one-button retry dialog and calls again
 * with the same parameter, or runs the error callback and ends.
 */
using UnityEngine;
using System.Collections;
using System;
using PlayFab;
using Lorvelin.PlayFabWWWAPI;
using Lorvelin.WelviNor;
using PlayFab.SharedModels;
using System.Net.Sockets;

namespace Lorvelin.Net
{
	public class NetworkManager : MonoSingleton<NetworkManager>
	{
		/// <summary>
		/// Returning false from this handler makes the send loop give up and report the error;
		/// returning true lets it fall through to the retry dialog or the plain error report.
		/// </summary>
		public delegate bool CustomErrorHandler(NetError error);
		/// <summary>
		/// Set true by GotoOfflineMode and cleared by OfflineCheck before it returns to the login
		/// scene.
		/// </summary>
		public bool offline = false;
		
		/// <summary>
		/// Resolves the API through NetAPI.GetAPI, so NetAPI.Initialize must have run; nothing is
		/// sent before this returns.
		/// </summary>
		public AsyncResult<ParameterType, ResultType, NetError> SendMessage<ApiType, ParameterType, ResultType>(ParameterType param, NetResultCallback<ResultType> resultCallback = null, NetworkErrorCallback<NetError> errorCallback = null, bool showErrorMessage = true, int reconnectNum = 0, bool checkOffline = false, CustomErrorHandler customHandler = null) where ApiType : INetGameAPI<ParameterType, ResultType, NetError> where ParameterType : NetParameter where ResultType : NetResult
		{
			var result = new AsyncResult<ParameterType, ResultType, NetError>();
			StartCoroutine(SendMessageInternal<ApiType, ParameterType, ResultType>(result, param, resultCallback, errorCallback, showErrorMessage, reconnectNum, checkOffline, customHandler) );
			return result;
		}
		
		/// <summary>
		/// The api delegate must eventually call one of its two callbacks; if it never does, the
		/// handle the coroutine yields on never finishes and the wait never ends.
		/// </summary>
		public AsyncResult<ParameterType, ResultType, ErrorType> SendMessageWithAPI<ParameterType, ResultType, ErrorType>(Action<ParameterType, NetResultCallback<ResultType>, NetworkErrorCallback<ErrorType>> api, ParameterType param, NetResultCallback<ResultType> resultCallback = null, NetworkErrorCallback<ErrorType> errorCallback = null, bool showErrorMessage = true, int reconnectNum = 0, bool checkOffline = false, CustomErrorHandler customHandler = null) where ParameterType : NetParameter where ResultType : NetResult where ErrorType : NetError
		{
			var result = new AsyncResult<ParameterType, ResultType, ErrorType>();
			StartCoroutine(SendMessageWithAPIInternal(result, api, param, resultCallback, errorCallback, showErrorMessage, reconnectNum, checkOffline, customHandler) );
			return result;
		}
		
		/// <summary>
		/// Shows an OK/Cancel prompt and waits for the click; only Option1 clears offline and loads
		/// LoginScene, and any other button leaves things as they are.
		/// </summary>
		public IEnumerator OfflineCheck()
		{
			var dr = new AsyncDialogResult();
			var mb = MessageBox.Show("Title", string.Format("This Feature need you login, Do you want login?"), MBButtonStyle.Ok_Cancel, "OK", "Cancel");
			mb.onResult = delegate ( MessageBox box, MBButton btnId )
			{
				dr.clicked = btnId;
			};
			
			yield return StartCoroutine(dr);
			if (dr.clicked == MBButton.Option1)
			{
				offline = false;
				Application.LoadLevel("LoginScene");
			}
		}
		
		private IEnumerator SendMessageInternal<ApiType, ParameterType, ResultType>(AsyncResult<ParameterType, ResultType, NetError> result, ParameterType param, NetResultCallback<ResultType> resultCallback, NetworkErrorCallback<NetError> errorCallback, bool showErrorMessage, int reconnectNum, bool checkOffline, CustomErrorHandler customHandler) where ApiType : INetGameAPI<ParameterType, ResultType, NetError> where ParameterType : NetParameter where ResultType : NetResult
		{
			// Waits one frame so the first call happens on a later frame, not inside the
			// StartCoroutine call made by SendMessage.
			yield return null;
			
			ApiType api = NetAPI.GetAPI<ApiType>();
			AsyncResult<ParameterType, ResultType, NetError> asyncResult = null;
			// One handle serves every dialog in the loop; Reset clears finished before each reuse,
			// so yielding on it waits for the new click.
			AsyncHandle handle = new AsyncHandle();
			
			
			int num = reconnectNum;
			// The loop ends only by yield break on success or in a give-up branch; every dialog
			// branch sends the same param again.
			while (true)
			{
				// Each attempt calls Execute again and waits on the AsyncResult it returns.
				asyncResult = api.Execute(param);
				
				yield return StartCoroutine(asyncResult);
				
				if (asyncResult.error == null)
				{
					if (resultCallback != null)
						resultCallback(asyncResult.result);
					
					result.result = asyncResult.result;
					result.error = asyncResult.error;
					result.finished = true;
					
					yield break;
				}
				
				// IsEnableToOffline returns true, so this branch hinges on checkOffline and a
				// NetworkError code; whichever button is pressed, the call is repeated after a
				// one-second pause.
				if (checkOffline && asyncResult.error.code == ErrorCode.NetworkError && IsEnableToOffline())
				{
					Debugger.Log(@"time out");
					
					handle.Reset();
					var mb = MessageBox.Show
							 (
						LocalizationManager.Get("LOC_ERRMES_TITLE"),
							LocalizationManager.Get("LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY"),
						MBButtonStyle.OneButton,
						 LocalizationManager.Get("LOC_RETRY")
						 );
					
					mb.onResult = delegate ( MessageBox box, MBButton btnId )
					{
						handle.data = btnId;
						handle.finished = true;
					};
					yield return StartCoroutine(handle);
					
					yield return new WaitForSeconds(1f);
				}
				else if (customHandler != null && !customHandler.Invoke(asyncResult.error))
				{
					if (errorCallback != null)
						errorCallback(asyncResult.error);
					
					result.result = asyncResult.result;
					result.error = asyncResult.error;
					result.finished = true;
					
					yield break;
				}
				else if (showErrorMessage)
				{
					handle.Reset();
					var mb = MessageBox.Show
							 (
						LocalizationManager.Get("LOC_ERRMES_TITLE"),
							LocalizationManager.Get("LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY"),
						MBButtonStyle.OneButton,
						LocalizationManager.Get("LOC_RETRY")
						 );
					
					mb.onResult = delegate ( MessageBox box, MBButton btnId )
					{
						handle.data					= btnId;
						handle.finished				= true;
					};
					yield return StartCoroutine(handle);
					
					yield return new WaitForSeconds(0.5f);
				}
				else
				{
					if (errorCallback != null)
						errorCallback(asyncResult.error);
					
					result.result = asyncResult.result;
					result.error = asyncResult.error;
					result.finished = true;
					
					yield break;
				}
				
			}
		}
		
		private IEnumerator SendMessageWithAPIInternal<ParameterType, ResultType, ErrorType>(AsyncResult<ParameterType, ResultType, ErrorType> result, Action<ParameterType, NetResultCallback<ResultType>, NetworkErrorCallback<ErrorType>> api, ParameterType param, NetResultCallback<ResultType> resultCallback, NetworkErrorCallback<ErrorType> errorCallback, bool showErrorMessage, int reconnectNum, bool checkOffline, CustomErrorHandler customHandler) where ParameterType : NetParameter where ResultType : NetResult where ErrorType : NetError
		{
			yield return null;
			
			// One AsyncResult is reused across attempts; Reset plus clearing error and result
			// keeps a previous attempt's values from carrying into the next.
			var asyncResult = new AsyncResult<ParameterType, ResultType, ErrorType>();
			AsyncHandle handle = new AsyncHandle();
			
			int num = reconnectNum;
			while (true)
			{
				asyncResult.Reset();
				asyncResult.error = default(ErrorType);
				asyncResult.result = default(ResultType);
				
				// Each callback sets finished, which ends the yield below; the success path also
				// clears error so the check after the wait sees success.
				api(param, delegate ( ResultType r )
				   {
					asyncResult.result = r;
					asyncResult.error = default(ErrorType);
					asyncResult.finished = true;
				}
				   
				, delegate ( ErrorType e )
				{
					asyncResult.error = e;
					asyncResult.finished = true;
				});
				
				yield return StartCoroutine(asyncResult);
				
				if (asyncResult.error == null)
				{
					if (resultCallback != null)
						resultCallback(asyncResult.result);
					
					result.result = asyncResult.result;
					result.error = asyncResult.error;
					result.finished = true;
					
					yield break;
				}
				
				// Unlike SendMessageInternal, this offline branch needs a current UserProfile
				// rather than IsEnableToOffline, and it retries straight after the dialog with no
				// pause and without consulting customHandler.
				if (checkOffline)
				{
					if (asyncResult.error.code == ErrorCode.NetworkError && UserProfile.current != null)
					{
						Debugger.Log(@"time out");
						handle.Reset();
						var mb = MessageBox.Show
								 (
							LocalizationManager.Get("LOC_ERRMES_TITLE"),
								LocalizationManager.Get("LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY"),
							MBButtonStyle.OneButton,
							LocalizationManager.Get("LOC_RETRY")
							 );
						
						mb.onResult = delegate ( MessageBox box, MBButton btnId )
						{
							handle.data = btnId;
							handle.finished = true;
						};
						yield return StartCoroutine(handle);
						continue;
					}
				}
				
				// The cast always holds because ErrorType is constrained to NetError.
				if (customHandler != null && !customHandler((NetError)asyncResult.error))
				{
					if (errorCallback != null)
						errorCallback(asyncResult.error);
					
					result.error = asyncResult.error;
					result.result = asyncResult.result;
					result.finished = true;
					
					yield break;
				}
				
				if (showErrorMessage)
				{
					handle.Reset();
					var mb = MessageBox.Show
							 (
						LocalizationManager.Get("LOC_ERRMES_TITLE"),
							LocalizationManager.Get("LOC_SYSTEM_MSG_NOCONNECTION_RETRYONLY"),
						MBButtonStyle.OneButton,
						LocalizationManager.Get("LOC_RETRY")
						 );
					
					mb.onResult = delegate ( MessageBox box, MBButton btnId )
					{
						handle.data = btnId;
						handle.finished = true;
					};
					yield return StartCoroutine(handle);
					
					yield return new WaitForSeconds(0.5f);
				}
				else
				{
					if (errorCallback != null)
						errorCallback(asyncResult.error);
					
					result.error = asyncResult.error;
					result.result = asyncResult.result;
					result.finished = true;
					
					yield break;
				}
				
			}
		}
		
		private bool IsEnableToOffline()
		{
			return true; 
		}
		
		/// <summary>
		/// Switches to offline play: it sets the flag, makes sure a profile is current, waits out
		/// any level load, starts the energy manager, then moves to MainScenes unless already
		/// there.
		/// </summary>
		private IEnumerator GotoOfflineMode()
		{
			offline = true;
			
			// 오프라인 모드이면서 프로필이 없다면 불러온다.
			if (UserProfile.current == null)
			{
				// Prefers the profile of the last login record; a record whose profile fails to
				// load is deleted, and if no profile came from a record the device profile is
				// used.
				LoginRecord record = LoginRecordManager.instance.Load();
				UserProfile profile = null;
				if (record != null)
				{
					profile = UserProfileManager.instance.Load(record.internalId);
					if (profile == null)
						LoginRecordManager.instance.Delete();
					else
						UserProfile.current = profile;
				}
				if (profile == null)
				{
					UserProfile.current = UserProfileManager.instance.deviceProfile;
				}
			}
			
			yield return null;
			Debug.Log("Enter Offline");
			
			// Waits while a level is loading, so the scene checks below see the scene that
			// finished loading.
			while (Application.isLoadingLevel)
				yield return null;
			
			EnergyManager.instance.StartWork();
			
			// On the login scene the loading bar is pushed to 100 and the coroutine waits until it
			// reports 100 before changing scenes.
			if (Application.loadedLevelName == "LoginScene")
			{
				UIControlLoadingProgress loading = FindObjectOfType<UIControlLoadingProgress>();
				if (loading != null)
				{
					loading.UpdateProgress(100);
					while (loading.progress < 100)
						yield return null;
				}
			}
			
			if (Application.loadedLevelName == "MainScenes")
				yield break;
			Application.LoadLevel("MainScenes");
		}
		
		/// <summary>
		/// Sends a device-id login with an empty deviceId through SendMessage and logs which way it
		/// went.
		/// </summary>
		private IEnumerator TestMessage()
		{
			LoginWithDeviceIdParameter param = new LoginWithDeviceIdParameter();
			param.deviceId = String.Empty;
			param.deviceModel = SystemInfo.deviceModel;
			param.os = SystemInfo.operatingSystem;
			
			var sync = NetworkManager.instance.SendMessage<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>(param);
			yield return StartCoroutine(sync);
			
			if (sync.error != null)
			{
				Debug.Log("LoginError");
				yield break;
			}
			
			Debug.Log("LoginSuccess");
			
			yield return null;
		}
		
		/// <summary>
		/// Calls WelviNorAPI.ConnectN through SendMessageWithAPI and logs the returned token and
		/// expiry.
		/// </summary>
		private IEnumerator TestMessage2()
		{
			ConnectParameter param = new ConnectParameter();
			
			var sync = NetworkManager.instance.SendMessageWithAPI<ConnectParameter, ConnectResult, NetError>(WelviNorAPI.ConnectN, param);
			yield return StartCoroutine(sync);
			
			if (sync.error != null)
			{
				Debug.Log("Connection Error");
				yield break;
			}
			
			Debug.Log("Connection Result");
			Debug.Log(sync.result.accessToken);
			Debug.Log(sync.result.expiresIn);
			
			yield return null;
		}
		
		/// <summary>
		/// Runs before the first scene loads; reading instance there makes the singleton's getter
		/// run before any scene code asks for it.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void OnLoad()
		{
			NetworkManager manager = instance;
		}
		
		/// <summary>
		/// playfabToken is written by a successful LoginWithFacebook and read by UnlinkFacebook, so
		/// unlinking needs a login first on this manager.
		/// </summary>
		private string facebookToken = string.Empty;
		private string playfabToken = string.Empty;
		private string titleId = string.Empty;
		void OnGUI()
		{
		}
		
		private IEnumerator LoginWithFacebook()
		{
			PlayFabSettings.TitleId = titleId;
			LoginWithFacebookParameter param = new LoginWithFacebookParameter();
			param.facebookToken = facebookToken;
			param.createAccount = false;
			// The handler returns false, so any error ends the call and is logged instead of
			// raising a retry dialog.
			var async = instance.SendMessageWithAPI<LoginWithFacebookParameter, LoginResult, NetError>(PlayFabAPIWithWWW.instance.LoginWithFacebook, param, null, null, true, 0, false,
																									   delegate ( NetError e )
			{
				return false;
			}
																									   
																									   
																									  );
			yield return StartCoroutine(async);
			
			if (async.hasError)
			{
				Debug.Log(async.error.code);
				Debug.Log(async.error.message);
				yield break;
			}
			else
			{
				Debug.Log(async.result.id);
				playfabToken = async.result.accessToken;
				Debug.Log("Success");
			}
			
		}
		
		private IEnumerator UnlinkFacebook()
		{
			UnlinkFacebookAccountParameter param = new UnlinkFacebookAccountParameter();
			param.accessToken = playfabToken;
			
			// Same give-up handler as the login: an error ends the call and is logged rather than
			// retried.
			var async = instance.SendMessageWithAPI<UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult, NetError>(PlayFabAPIWithWWW.instance.UnlinkFacebookAccount, param, null, null, true, 0, false,
																															delegate ( NetError e )
			{
				return false;
			}
																															
																															
																														   );
			yield return StartCoroutine(async);
			
			if (async.hasError)
			{
				Debug.Log(async.error.code);
				Debug.Log(async.error.message);
				yield break;
			}
			else
			{
				Debug.Log("Success");
			}
			
		}
	}
}
