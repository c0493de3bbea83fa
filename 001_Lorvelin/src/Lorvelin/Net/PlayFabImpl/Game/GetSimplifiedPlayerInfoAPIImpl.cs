/*
 * Calls the "queryPlayersInfo" CloudScript function and parses its JSON reply into a list of
 * SimplifiedPlayerInfo records, one per player-id key. Execute flattens the parameter into a
 * string dictionary, sends it and returns the AsyncResult held in _result. OnResult first lets
 * ErrorHelper.ParseCustomResponse separate a script-level error from the payload. Either branch,
 * like OnError, records the outcome, fires the matching callback, marks the handle finished and
 * clears _result.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;
using UnityEngine;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class GetSimplifiedPlayerInfoAPIImpl : IGetSimplifiedPlayerInfo
	{
		AsyncResult<GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult, NetError> _result;

		public NetResultCallback<GetSimplifiedPlayerInfoResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult, NetError> Execute(GetSimplifiedPlayerInfoParameter param)
		{
			_result = new AsyncResult<GetSimplifiedPlayerInfoParameter, GetSimplifiedPlayerInfoResult, NetError>();
			_result.parameter = param;
			_result.finished = false;

			ExecuteCloudScriptRequest req = new ExecuteCloudScriptRequest();
			Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);
			req.FunctionName = "queryPlayersInfo";
			req.FunctionParameter = new CloudScriptData<Dictionary<string, string>>(paramData);

			PlayFabClientAPI.ExecuteCloudScript(req, OnResult, OnError);
			return _result;
		}

		void OnResult(ExecuteCloudScriptResult result)
		{
			NetError error;
			JsonData data = ErrorHelper.ParseCustomResponse(result, out error);
			// A null payload is handled as a failure even when ParseCustomResponse reports no
			// error; in that case error is passed on exactly as it was returned.
			if (error != null || data == null)
			{
				_result.error = error;
				if (onError != null)
				{
					onError(error);
				}
				_result.finished = true;
				_result = null;
				return;
			}

			GetSimplifiedPlayerInfoResult ret = ParseData(data);

			// The result is stored before onResult runs, so the callback can already read it from
			// the handle.
			_result.result = ret;
			if (onResult != null)
			{
				onResult(ret);
			}
			_result.finished = true;
			_result = null;
		}
		
		void OnError(PlayFabError error)
		{
			NetError err = ErrorHelper.ConvertError(error);
			_result.error = err;

			if (onError != null)
			{
				onError(err);
			}
			_result.finished = true;
			_result = null;
		}

		GetSimplifiedPlayerInfoResult ParseData(JsonData data)
		{
			GetSimplifiedPlayerInfoResult result = new GetSimplifiedPlayerInfoResult();
			result.players = new List<SimplifiedPlayerInfo>();

			// The response root is read as a map from player id to that player's record, walked
			// through LitJson's non-generic IDictionary view.
			System.Collections.IDictionary playersData = data;
			if (playersData != null)
			{
				foreach (System.Collections.DictionaryEntry item in playersData)
				{
					// A failed cast or lookup skips only that player, so one malformed record does
					// not drop the others.
					try
					{
						string key = (string)item.Key;
						JsonData val = item.Value as JsonData;
						SimplifiedPlayerInfo player = new SimplifiedPlayerInfo();
						
						player.id = key;
						player.nickName = string.Empty;
						player.iconId = string.Empty;
						player.iconUrl = string.Empty;
						player.duelPoint = -1;
						
						// Profile fields sit under "data" and the score under "statisticsData".
						// Both sections are optional and are checked separately.
						if (val.Keys.Contains("data"))
						{
							JsonData playerData = val["data"];
							if (playerData != null)
							{
								if (playerData.Keys.Contains("NickName"))
								{
									player.nickName = (string)playerData["NickName"];
								}
								
								if (playerData.Keys.Contains("IconId"))
								{
									player.iconId = (string)playerData["IconId"];
								}

								if (playerData.Keys.Contains("IconUrl"))
								{
									player.iconUrl = (string)playerData["IconUrl"];
								}
							}
						}
						
						if (val.Keys.Contains("statisticsData"))
						{
							JsonData statisticsData = val["statisticsData"];
							if (statisticsData != null && statisticsData.Keys.Contains("DuelPoint"))
							{
								// If DuelPoint does not hold an int, this cast throws and the
								// catch below skips the player.
								player.duelPoint = (int)statisticsData["DuelPoint"];
							}
						}
						result.players.Add(player);
					}
					catch
					{
						continue;
					}
				}
			}

			return result;
		}
	
	}
}
