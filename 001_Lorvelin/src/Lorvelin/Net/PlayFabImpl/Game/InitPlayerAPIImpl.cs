/*
 * Runs the "initPlayer" CloudScript function and reads the server time plus the player's current
 * and past PVP battles from its JSON reply. Execute sends the flattened parameter and returns the
 * AsyncResult held in _result. OnResult uses ErrorHelper.ParseCustomResponse to split script
 * errors from the payload. It then either reports the error or parses the payload with ParseData.
 * Every completion path marks the handle finished and clears _result.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;
using UnityEngine;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class InitPlayerAPIImpl : IInitPlayerAPI
	{
		AsyncResult<InitPlayerParameter, InitPlayerResult, NetError> _result;
		float startTime;

		public NetResultCallback<InitPlayerResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<InitPlayerParameter, InitPlayerResult, NetError> Execute(InitPlayerParameter param)
		{
			_result = new AsyncResult<InitPlayerParameter, InitPlayerResult, NetError>();
			_result.parameter = param;
			_result.finished = false;

			ExecuteCloudScriptRequest req = new ExecuteCloudScriptRequest();
			Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);
			req.FunctionName = "initPlayer";
			req.FunctionParameter = new CloudScriptData<Dictionary<string, string>>(paramData);

			PlayFabClientAPI.ExecuteCloudScript(req, OnResult, OnError);
			return _result;
		}

		void OnResult(ExecuteCloudScriptResult result)
		{
			NetError error;
			JsonData data = ErrorHelper.ParseCustomResponse(result, out error);
			// A missing payload counts as a failure even without an error object, so onError
			// receives whatever ParseCustomResponse set.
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

			InitPlayerResult ret = ParseData(data);
			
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

		/// <summary>
		/// Every section is optional. Absent keys leave serverTime, battleInfos and battleRecords
		/// at their defaults.
		/// </summary>
		InitPlayerResult ParseData(JsonData data)
		{
			InitPlayerResult ret = new InitPlayerResult();
			if (data.Keys.Contains("ServerTime"))
			{
				ret.serverTime = (long)data["ServerTime"];
			}

			if (data.Keys.Contains("PVPBattleInfo"))
			{
				JsonData battleInfoData = data["PVPBattleInfo"];
				// "currentBattles" feeds battleInfos and "battleHistory" feeds battleRecords. Both
				// go through DataModelHelper.ToPVPBattleInfoDictionary with a null first argument.
				if (battleInfoData.Keys.Contains("currentBattles"))
				{
					JsonData currentBattlesData = battleInfoData["currentBattles"];
					Dictionary<string, PVPBattleInfo> currentBattles = DataModelHelper.ToPVPBattleInfoDictionary(null, currentBattlesData);
					ret.battleInfos = currentBattles;
				}
				if (battleInfoData.Keys.Contains("battleHistory"))
				{
					JsonData battleHistoryData = battleInfoData["battleHistory"];
					Dictionary<string, PVPBattleInfo> battleHistory = DataModelHelper.ToPVPBattleInfoDictionary(null, battleHistoryData);
					ret.battleRecords = battleHistory;
				}
			}			

			return ret;
		}
	}
}
