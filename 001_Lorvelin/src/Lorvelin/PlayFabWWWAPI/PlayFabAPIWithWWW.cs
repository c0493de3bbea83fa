/*
 * Each public method starts a coroutine that builds a Hashtable body, JSON-encodes it as UTF-8,
 * posts it to the title's Client endpoint with WWW and waits for the reply. The reply text goes
 * through ParseResponse, which yields either the response's data table or a PlayFabError, and
 * ErrorHelper converts that error to a NetError before it reaches the error callback. The two
 * login calls send no session header and map PlayFabId, SessionTicket and account info into a
 * LoginResult. The account calls pass param.accessToken in X-Authentication and return empty
 * result objects. The class has no fields, so nothing is kept between calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PlayFab; 
using Lorvelin.Net;

namespace Lorvelin.PlayFabWWWAPI
{
	/// <summary>
	/// Sends client calls to the hosted backend as raw JSON POSTs over Unity WWW, each run as a
	/// coroutine on this singleton. Every callback is optional and exactly one of result or error
	/// is invoked per call.
	/// </summary>
	public class PlayFabAPIWithWWW : MonoSingleton<PlayFabAPIWithWWW>
	{
		#region Login Without Token

		/// <summary>
		/// Returns at once, and the login runs over later frames; param supplies customId and
		/// createAccount.
		/// </summary>
		public void LoginWithCustomId(LoginWithCustomIdParameter param, NetResultCallback<LoginResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			StartCoroutine(LoginWithCustomIdInternal(param, resultCallback, errorCallback));
		}

		private IEnumerator LoginWithCustomIdInternal(LoginWithCustomIdParameter param, NetResultCallback<LoginResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			// The host name is built from PlayFabSettings.TitleId, so the title id must be set
			// before any call; the same id is also sent in the body.
			string httpUrl = string.Format("https://{0}.playfabapi.com/Client/LoginWithCustomID", PlayFabSettings.TitleId);
			System.Collections.Generic.Dictionary<string, string> httpHeader = new System.Collections.Generic.Dictionary<string, string>();
			System.Collections.Hashtable httpData = new System.Collections.Hashtable();
			httpData["TitleId"] = PlayFabSettings.TitleId;
			httpData["CustomId"] = param.customId;
			// With createAccount true the backend creates an account for a custom id it does not
			// know. The info request below asks for account info, virtual currency and user data
			// in the same reply.
			httpData["CreateAccount"] = param.createAccount;
			System.Collections.Hashtable infoParameter = new System.Collections.Hashtable();
			infoParameter["GetUserAccountInfo"] = true;
			infoParameter["GetUserVirtualCurrency"] = true;
			infoParameter["GetUserData"] = true;
			httpData["InfoRequestParameters"] = infoParameter;
			
			// JSON.JsonEncode turns the nested Hashtables into one JSON object, with
			// InfoRequestParameters as a nested object.
			string jsondata = JSON.JsonEncode(httpData);
			UTF8Encoding httpEncoding = new UTF8Encoding();
			
			httpHeader.Add("Method", "POST");
			httpHeader.Add("Content-Type", "application/json");
			
			// Yielding the WWW object suspends the coroutine until the response or a transport
			// failure completes.
			WWW www = new WWW(httpUrl, httpEncoding.GetBytes(jsondata), httpHeader);
			yield return www;
			Debugger.Log(string.Format("<color=green>End try login with custom id.</color>"));
			PlayFabError playfabError = null;
			// ParseResponse returns null both on error and on an empty or malformed body, so when
			// data is null with no playfabError set, an error is filled in and reported instead.
			System.Collections.Hashtable data = ParseResponse(www.text, out playfabError);
			if (data == null && playfabError == null) { playfabError = new PlayFabError(); playfabError.ErrorMessage = www.error ?? "Empty or unparsable response."; }
			if (playfabError != null)
			{
				NetError error = Lorvelin.Net.PlayFabImpl.ErrorHelper.ConvertError(playfabError);	
				
				if (errorCallback != null)
				{
					errorCallback.Invoke(error);
				}
				
				yield break;
			} 
			
			LoginResult result = new LoginResult();
			// Hashtable's indexer yields null for a missing key, so an absent PlayFabId or
			// SessionTicket becomes a null string here rather than an exception.
			result.id = (string)data["PlayFabId"]; 
			result.accessToken = (string)data["SessionTicket"];
			// The whole data table is kept, so the other fields of the reply, such as currency or
			// user data, stay reachable through it.
			result.data = data;
			
			// accountInfo stays unset unless the reply carries InfoResultPayload.AccountInfo as a
			// table.
			if (data.ContainsKey("InfoResultPayload"))
			{
				// The as cast turns a value that is not a table into null instead of throwing, and
				// mapping stops at this level.
				System.Collections.Hashtable payload = data ["InfoResultPayload"] as System.Collections.Hashtable;
				if (payload != null && payload.ContainsKey("AccountInfo"))
				{
					System.Collections.Hashtable accountInfo = payload ["AccountInfo"] as System.Collections.Hashtable;
					if (accountInfo != null)
					{
						// The AccountInfo is attached before its fields are filled, so a reply
						// with an empty AccountInfo table still gives a non-null accountInfo whose
						// fields stay unset.
						AccountInfo account = new AccountInfo();
						result.accountInfo = account;
						
						if (accountInfo.ContainsKey("FacebookInfo"))
						{
							System.Collections.Hashtable fi = accountInfo["FacebookInfo"] as System.Collections.Hashtable;
							if (fi.ContainsKey("FacebookId"))
							{ account.facebookId = (string)fi["FacebookId"]; }
							if (fi.ContainsKey("FullName"))
							{ account.facebookName = (string)fi["FullName"]; }
						}
						
						// The custom id from CustomIdInfo lands in the welvinorId field.
						if (accountInfo.ContainsKey("CustomIdInfo"))
						{
							System.Collections.Hashtable ci = accountInfo["CustomIdInfo"] as System.Collections.Hashtable;
							if (ci.ContainsKey("CustomId"))
							{ account.welvinorId = (string)ci ["CustomId"]; }
						}
						
						// Android is checked after iOS, so when both device infos are present the
						// Android id is the one left in deviceId.
						if (accountInfo.ContainsKey("IosDeviceInfo"))
						{
							System.Collections.Hashtable ii = accountInfo["IosDeviceInfo"] as System.Collections.Hashtable;
							if (ii.ContainsKey("IosDeviceId"))
							{ account.deviceId = (string)ii["IosDeviceId"]; }
						}
						
						if (accountInfo.ContainsKey("AndroidDeviceInfo"))
						{
							System.Collections.Hashtable ii = accountInfo["AndroidDeviceInfo"] as System.Collections.Hashtable;
							if (ii.ContainsKey("AndroidDeviceId"))
							{ account.deviceId = (string)ii["AndroidDeviceId"]; }
						}
					}
				}
			}
			
			// Reached only when ParseResponse returned a data table and no error was set.
			if (resultCallback != null)
			{
				resultCallback.Invoke(result); 
			}
		}

		/// <summary>
		/// Same flow and reply mapping as the custom id login, with the Facebook access token sent
		/// in place of the custom id.
		/// </summary>
		public void LoginWithFacebook(LoginWithFacebookParameter param, NetResultCallback<LoginResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			StartCoroutine(LoginWithFacebookInternal(param, resultCallback, errorCallback));
		}

		private IEnumerator LoginWithFacebookInternal(LoginWithFacebookParameter param, NetResultCallback<LoginResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			Debugger.Log(string.Format("<color=green>Begin login with facebook.</color>"));
			string httpUrl = string.Format("https://{0}.playfabapi.com/Client/LoginWithFacebook", PlayFabSettings.TitleId);
			System.Collections.Generic.Dictionary<string, string> httpHeader = new System.Collections.Generic.Dictionary<string, string>();
			System.Collections.Hashtable httpData = new System.Collections.Hashtable();
			httpData["TitleId"] = PlayFabSettings.TitleId;
			// The Facebook access token replaces CustomId in the body, and the remaining fields
			// match the custom id login.
			httpData["AccessToken"] = param.facebookToken;
			httpData["CreateAccount"] = param.createAccount;
			
			System.Collections.Hashtable infoParameter = new System.Collections.Hashtable();
			infoParameter["GetUserAccountInfo"] = true;
			infoParameter["GetUserVirtualCurrency"] = true;
			infoParameter["GetUserData"] = true;
			httpData["InfoRequestParameters"] = infoParameter;
			
			string jsondata = JSON.JsonEncode(httpData);
			UTF8Encoding httpEncoding = new UTF8Encoding();
			
			httpHeader.Add("Method", "POST");
			httpHeader.Add("Content-Type", "application/json");
			
			WWW www = new WWW(httpUrl, httpEncoding.GetBytes(jsondata), httpHeader);
			yield return www;
			Debugger.Log(string.Format("<color=green>End login with facebook.</color>"));
			
			PlayFabError playfabError = null;
			System.Collections.Hashtable data = ParseResponse(www.text, out playfabError);
			if (data == null && playfabError == null) { playfabError = new PlayFabError(); playfabError.ErrorMessage = www.error ?? "Empty or unparsable response."; }
			if (playfabError != null)
			{
				NetError error = Lorvelin.Net.PlayFabImpl.ErrorHelper.ConvertError(playfabError);	
				Debugger.Log(string.Format("<color=green>Login with facebook error {0}.</color>", error.message));
				if (errorCallback != null)
				{
					errorCallback.Invoke(error);
				}
				yield break;
			} 
			
			LoginResult result = new LoginResult();
			result.id = (string)data["PlayFabId"]; 
			result.accessToken = (string)data["SessionTicket"];
			result.data = data;
			
			// The info payload is mapped exactly as in the custom id login, including the rule
			// that Android overrides iOS for deviceId.
			if (data.ContainsKey("InfoResultPayload"))
			{
				System.Collections.Hashtable payload = data ["InfoResultPayload"] as System.Collections.Hashtable;
				if (payload != null && payload.ContainsKey("AccountInfo"))
				{
					System.Collections.Hashtable accountInfo = payload ["AccountInfo"] as System.Collections.Hashtable;
					if (accountInfo != null)
					{
						AccountInfo account = new AccountInfo();
						result.accountInfo = account;
						
						if (accountInfo.ContainsKey("FacebookInfo"))
						{
							System.Collections.Hashtable fi = accountInfo["FacebookInfo"] as System.Collections.Hashtable;
							if (fi.ContainsKey("FacebookId"))
							{ account.facebookId = (string)fi["FacebookId"]; }
							if (fi.ContainsKey("FullName"))
							{ account.facebookName = (string)fi["FullName"]; }
						}
						
						if (accountInfo.ContainsKey("CustomIdInfo"))
						{
							System.Collections.Hashtable ci = accountInfo["CustomIdInfo"] as System.Collections.Hashtable;
							if (ci.ContainsKey("CustomId"))
							{ account.welvinorId = (string)ci ["CustomId"]; }
						}
						
						if (accountInfo.ContainsKey("IosDeviceInfo"))
						{
							System.Collections.Hashtable ii = accountInfo["IosDeviceInfo"] as System.Collections.Hashtable;
							if (ii.ContainsKey("IosDeviceId"))
							{ account.deviceId = (string)ii["IosDeviceId"]; }
						}
						
						if (accountInfo.ContainsKey("AndroidDeviceInfo"))
						{
							System.Collections.Hashtable ii = accountInfo["AndroidDeviceInfo"] as System.Collections.Hashtable;
							if (ii.ContainsKey("AndroidDeviceId"))
							{ account.deviceId = (string)ii["AndroidDeviceId"]; }
						}
					}
				}
			}
			
			if (resultCallback != null)
			{
				resultCallback.Invoke(result); 
			}
		}
		#endregion
		#region Account relative
		public void AddGenericId(AddGenericIdParameter param, NetResultCallback<AddGenericIdResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			StartCoroutine(AddGenericIdInternal(param, resultCallback, errorCallback));
		}
		
		private IEnumerator AddGenericIdInternal(AddGenericIdParameter param, NetResultCallback<AddGenericIdResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			// From here on, calls identify the account through X-Authentication, which carries
			// param.accessToken as the session credential instead of a TitleId in the body.
			string httpUrl = string.Format("https://{0}.playfabapi.com/Client/AddGenericID", PlayFabSettings.TitleId);
			System.Collections.Hashtable httpData = new System.Collections.Hashtable();
			System.Collections.Hashtable idtb = new System.Collections.Hashtable();
			// Every generic id is sent under this fixed service name, paired with param.genericId.
			idtb["ServiceName"] = "zenmerix";
			idtb["UserId"] = param.genericId;
			httpData["GenericId"] = idtb;
			
			string jsondata = JSON.JsonEncode(httpData);
			System.Collections.Generic.Dictionary<string, string> httpHeader = new System.Collections.Generic.Dictionary<string, string>();
			httpHeader.Add("Method", "POST");
			httpHeader.Add("Content-Type", "application/json");
			httpHeader.Add("X-Authentication", param.accessToken);
			UTF8Encoding httpEncoding = new UTF8Encoding();
			WWW www = new WWW(httpUrl, httpEncoding.GetBytes(jsondata), httpHeader);
			yield return www;
			
			PlayFabError playfabError = null;
			// Unlike the login calls, a null table without an error is not turned into a failure
			// here, and the empty result is delivered either way.
			System.Collections.Hashtable data = ParseResponse(www.text, out playfabError);
			if (playfabError != null)
			{
				NetError error = Lorvelin.Net.PlayFabImpl.ErrorHelper.ConvertError(playfabError);	
				
				if (errorCallback != null)
				{
					errorCallback.Invoke(error);
				}
				
				yield break;
			} 
			
			// The result is returned empty; nothing from the reply's data is read.
			AddGenericIdResult result = new AddGenericIdResult();
			if (resultCallback != null)
			{
				resultCallback.Invoke(result);
			}
		}
		
		public void RemoveGenericId(RemoveGenericIdParameter param, NetResultCallback<RemoveGenericIdResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			StartCoroutine(RemoveGenericIdInternal(param, resultCallback, errorCallback));
		}
		
		private IEnumerator RemoveGenericIdInternal(RemoveGenericIdParameter param, NetResultCallback<RemoveGenericIdResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			Debugger.Log(string.Format("<color=green>Begin remove generic id.</color>"));
			// Mirrors AddGenericId, posting the same service name and id pair to RemoveGenericID.
			string httpUrl = string.Format("https://{0}.playfabapi.com/Client/RemoveGenericID", PlayFabSettings.TitleId);
			System.Collections.Hashtable httpData = new System.Collections.Hashtable();
			System.Collections.Hashtable idtb = new System.Collections.Hashtable();
			idtb["ServiceName"] = "zenmerix";
			idtb["UserId"] = param.genericId;
			httpData["GenericId"] = idtb;
			
			string jsondata = JSON.JsonEncode(httpData);
			System.Collections.Generic.Dictionary<string, string> httpHeader = new System.Collections.Generic.Dictionary<string, string>();
			httpHeader.Add("Method", "POST");
			httpHeader.Add("Content-Type", "application/json");
			httpHeader.Add("X-Authentication", param.accessToken);
			UTF8Encoding httpEncoding = new UTF8Encoding();
			WWW www = new WWW(httpUrl, httpEncoding.GetBytes(jsondata), httpHeader);
			yield return www;
			
			PlayFabError playfabError = null;
			System.Collections.Hashtable data = ParseResponse(www.text, out playfabError);
			
			if (playfabError != null)
			{
				NetError error = Lorvelin.Net.PlayFabImpl.ErrorHelper.ConvertError(playfabError);	
				
				if (errorCallback != null)
				{
					errorCallback.Invoke(error);
				}
				
				yield break;
			} 
			
			// The empty result is delivered whether or not the reply carried data.
			RemoveGenericIdResult result = new RemoveGenericIdResult();
			if (resultCallback != null)
			{
				resultCallback.Invoke(result); 
			}
		}
		
		public void UnlinkCustomId(UnlinkCustomIdParameter param, NetResultCallback<UnlinkCustomIdResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			StartCoroutine(UnlinkCustomIdInternal(param, resultCallback, errorCallback));
		}

		private IEnumerator UnlinkCustomIdInternal(UnlinkCustomIdParameter param, NetResultCallback<UnlinkCustomIdResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			string httpUrl = string.Format("https://{0}.playfabapi.com/Client/UnlinkCustomID", PlayFabSettings.TitleId);
			System.Collections.Hashtable httpData = new System.Collections.Hashtable();

			// Only CustomId goes into the body, and the account it is unlinked from is identified
			// by the X-Authentication header.
			httpData["CustomId"] = param.customId;
			
			string jsondata = JSON.JsonEncode(httpData);
			System.Collections.Generic.Dictionary<string, string> httpHeader = new System.Collections.Generic.Dictionary<string, string>();
			httpHeader.Add("Method", "POST");
			httpHeader.Add("Content-Type", "application/json");
			httpHeader.Add("X-Authentication", param.accessToken);
			UTF8Encoding httpEncoding = new UTF8Encoding();
			WWW www = new WWW(httpUrl, httpEncoding.GetBytes(jsondata), httpHeader);
			yield return www;
			
			PlayFabError playfabError = null;
			System.Collections.Hashtable data = ParseResponse(www.text, out playfabError);
			
			if (playfabError != null)
			{
				NetError error = Lorvelin.Net.PlayFabImpl.ErrorHelper.ConvertError(playfabError);	
				
				if (errorCallback != null)
				{
					errorCallback.Invoke(error);
				}
				
				yield break;
			} 
			
			UnlinkCustomIdResult result = new UnlinkCustomIdResult();
			if (resultCallback != null)
			{
				resultCallback.Invoke(result); 
			}
		}

		public void UnlinkFacebookAccount(UnlinkFacebookAccountParameter param, NetResultCallback<UnlinkFacebookAccountResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			StartCoroutine(UnlinkFacebookAccountInternal(param, resultCallback, errorCallback));
		}
		
		private IEnumerator UnlinkFacebookAccountInternal(UnlinkFacebookAccountParameter param, NetResultCallback<UnlinkFacebookAccountResult> resultCallback, NetworkErrorCallback<NetError> errorCallback)
		{
			string httpUrl = string.Format("https://{0}.playfabapi.com/Client/UnlinkFacebookAccount", PlayFabSettings.TitleId);
			System.Collections.Hashtable httpData = new System.Collections.Hashtable();
			// The body is an empty JSON object, so the account to unlink from Facebook comes only
			// from the session in X-Authentication.
			string jsondata = JSON.JsonEncode(httpData);
			System.Collections.Generic.Dictionary<string, string> httpHeader = new System.Collections.Generic.Dictionary<string, string>();
			httpHeader.Add("Method", "POST");
			httpHeader.Add("Content-Type", "application/json");
			httpHeader.Add("X-Authentication", param.accessToken);
			UTF8Encoding httpEncoding = new UTF8Encoding();
			WWW www = new WWW(httpUrl, httpEncoding.GetBytes(jsondata), httpHeader);
			yield return www;
			
			// Logs the raw reply before parsing, error bodies included.
			Debugger.Log(www.text);
			
			PlayFabError playfabError = null;
			System.Collections.Hashtable data = ParseResponse(www.text, out playfabError);
			
			if (playfabError != null)
			{
				NetError error = Lorvelin.Net.PlayFabImpl.ErrorHelper.ConvertError(playfabError);	
				Debugger.Log(string.Format("<color=green>Login with facebook error {0}.</color>", error.message));
				if (errorCallback != null)
				{
					errorCallback.Invoke(error);
				}
				yield break;
			} 
			
			UnlinkFacebookAccountResult result = new UnlinkFacebookAccountResult();
			if (resultCallback != null)
			{
				resultCallback.Invoke(result); 
			}
		}
		#endregion

		#region Response Parsing

		/// <summary>
		/// Returns the data table only when the decoded reply has code 200 and status OK. A reply
		/// with an error key fills error and returns null.
		/// </summary>
		private System.Collections.Hashtable ParseResponse(string response, out PlayFabError error)
		{
			error = null;
			// A null or empty reply, such as a transport failure with no body, returns null with
			// error still null.
			if (string.IsNullOrEmpty(response))
			{
				return null;
			}
			
			System.Collections.Hashtable info = null;
			
			try
			{
				System.Collections.Hashtable query = JSON.JsonDecode(response) as System.Collections.Hashtable;
				// Any exception from decoding or from these casts is caught below and returns
				// null. For example, a top-level value that is not an object makes query null, and
				// this read then throws.
				int code = (int)query["code"];
				if (query.ContainsKey("error"))
				{
					// The error object exists from here on. If a later cast throws, the catch
					// returns null while error stays set, holding only the fields filled so far.
					error = new PlayFab.PlayFabError();
					error.HttpStatus = (string)query["status"];
					error.HttpCode = code;
					// errorCode is cast straight to PlayFabErrorCode, so a code with no named
					// member still passes through as its number.
					error.Error = (PlayFab.PlayFabErrorCode)((int)query["errorCode"]);
					error.ErrorMessage = (string)query["errorMessage"];
					return null;
				}
				
				if (code == 200 && (string)query["status"] == "OK")
				{
					// A successful reply without a data key yields an empty table, while a data
					// value that is not a table yields null with no error.
					info = query.ContainsKey("data") ? query["data"] as System.Collections.Hashtable : new System.Collections.Hashtable();
					return info;
				}
			}
			catch (Exception)
			{
				return null;
			}
			
			// Reached when code is not 200 or status is not OK and no error key is present; info
			// is still null and error is null here.
			return info;
		}
		#endregion
	}
}
