/*
 * Calls a cloud script with the parameter converted by ParameterHelper. OnResult first lets
 * ErrorHelper.ParseCustomResponse inspect the script reply; a script-level error or missing data
 * is reported through onError just like a transport failure in OnError. On success, ParseData
 * copies the reply into two string lists. Every path fills the AsyncResult, calls one listener,
 * marks it finished and clears the field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	/// <summary>
	/// Runs the cloud script "getLatestBattleLorvelinInfo" and returns the lorvelin and power ids it
	/// sends back.
	/// </summary>
	public class GetLastBattleLorvelinInfoAPIImpl : IGetLastBattleLorvelinInfo
	{
		private AsyncResult<GetLastBattleLorvelinInfoParameter,GetLastBattleLorvelinInfoResult,NetError> _result;

		public NetResultCallback<GetLastBattleLorvelinInfoResult> onResult{ get; set;}
		public NetworkErrorCallback<NetError> onError { get; set;}			

		public GetLastBattleLorvelinInfoAPIImpl ()
		{
		}

		public AsyncResult<GetLastBattleLorvelinInfoParameter,GetLastBattleLorvelinInfoResult,NetError> Execute(GetLastBattleLorvelinInfoParameter param)
		{
			_result = new AsyncResult<GetLastBattleLorvelinInfoParameter, GetLastBattleLorvelinInfoResult, NetError> ();
			_result.parameter = param;
			_result.finished = false;

			PlayFabClientAPI.ExecuteCloudScript (
				new ExecuteCloudScriptRequest () {
					FunctionName = "getLatestBattleLorvelinInfo",
					FunctionParameter = new { data = ParameterHelper.ToParamData (param) },
				},
				OnResult,
				OnError);
			return _result;
		}

		void OnResult(ExecuteCloudScriptResult result)
		{
			NetError error = null;
			JsonData jsonData = ErrorHelper.ParseCustomResponse (result, out error);
			// A null jsonData without an error still counts as a failure, in which case onError
			// receives a null error.
			if (error != null || jsonData == null) {				
				_result.error = error;
				if (onError != null) {
					onError (error);
				}
				_result.finished = true;
				_result = null;
				return;
			}

			GetLastBattleLorvelinInfoResult getLastBattleLorvelinInfoResult = ParseData (jsonData);

			// The result is stored before the listener runs, so the listener can already read it
			// from the AsyncResult; finished is set only afterwards.
			_result.result = getLastBattleLorvelinInfoResult;

			if (onResult != null) {
				onResult (getLastBattleLorvelinInfoResult);
			}			
			_result.finished = true;
			_result = null;
		}

		void OnError(PlayFabError error)
		{
			NetError netError = ErrorHelper.ConvertError (error);
			_result.error = netError;
			if (onError != null) {
				onError (netError);
			}
			_result.finished = true;
			_result = null;
		}

		GetLastBattleLorvelinInfoResult ParseData(JsonData data)
		{
			GetLastBattleLorvelinInfoResult result = new GetLastBattleLorvelinInfoResult ();
			result.dobbles = new List<string> ();
			result.powers = new List<string> ();

			IList dobbles = null;
			IList powers = null;
			// A missing key, or a value that is not a JSON array, leaves that list empty.
			if (data.Keys.Contains ("dobbles")) {
				dobbles = data ["dobbles"] as IList;
			}
			if (data.Keys.Contains ("powers")) {
				powers = data ["powers"] as IList;
			}			
			if (dobbles != null) {
				string str = string.Empty;				
				// Each element is converted to text with ToString, so a number element such as 12
				// becomes "12".
				foreach (var item in dobbles) {
					str = item.ToString ();
					result.dobbles.Add (str);
				}
			}
			if (powers != null) {
				string str = string.Empty;				
				foreach (var item in powers) {
					str = item.ToString ();
					result.powers.Add(str);
				}
			}		
			return result;
		}
	}
}
