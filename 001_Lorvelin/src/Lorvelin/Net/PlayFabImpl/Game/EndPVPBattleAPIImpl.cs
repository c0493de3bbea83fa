/*
 * Ends a PVP battle by calling the "finishChallenge" cloud script with parameters flattened by
 * ParameterHelper, then turns the reply into an EndPVPBattleResult. Execute creates the
 * AsyncResult that the PlayFab callbacks later fill and mark finished; the callbacks also notify
 * onResult or onError. Because _result is a single field set to null after each reply, Execute
 * must not be called again on the same instance before the previous reply arrives.
 */
using System;
using Lorvelin.Net;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game {
	public class EndPVPBattleAPIImpl : IEndPVPBattleAPI {
		private AsyncResult<EndPVPBattleParameter, EndPVPBattleResult, NetError> _result;
		
		public EndPVPBattleAPIImpl() {
		}
		
		public NetResultCallback<EndPVPBattleResult> onResult {
			get;
			set;
		}
		
		public NetworkErrorCallback<NetError> onError {
			get;
			set;
		}
		
		public AsyncResult<EndPVPBattleParameter, EndPVPBattleResult, NetError> Execute(EndPVPBattleParameter param) {
			_result = new AsyncResult<EndPVPBattleParameter, EndPVPBattleResult, NetError>();
			_result.parameter = param;
			_result.finished = false;
			
			PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
			Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);
			request.FunctionName = "finishChallenge";
			request.FunctionParameter = paramData;
			PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);
			return _result;
		}

		/// <summary>
		/// A cloud-script error and an empty payload both go to onError. The error passed on may be
		/// null when only the payload was missing.
		/// </summary>
		private void OnResult(ExecuteCloudScriptResult result) {
		    NetError cloudError;
			JsonData executeResult = ErrorHelper.ParseCustomResponse(result, out cloudError);
            if (cloudError != null ||executeResult == null)
            {
				_result.error = cloudError;
                if (onError != null) {
                    onError(cloudError);
                }
                _result.finished = true;
                _result = null;
				return;
			}
			EndPVPBattleResult battleResult = ParseData(executeResult);
			// battleId is copied from the request, since ParseData does not read one from the
			// reply.
			battleResult.battleId = _result.parameter.battleId; 

			_result.result = battleResult;

			if (onResult != null) {
				onResult(battleResult);
			}
			
			_result.finished = true;
			_result = null;
			
		}
		
		private void OnError(PlayFabError error) {
			NetError err = ErrorHelper.ConvertError(error);
			_result.error = err;
			if (onError != null) {
				onError(err);
			}
			_result.finished = true;
			_result = null;
		}


		/// <summary>
		/// winLose, statisticsResult and rewards are required. The rewards go through
		/// DataModelHelper.ToMailInfo and so need that method's required mail keys.
		/// </summary>
		private EndPVPBattleResult ParseData(LitJson.JsonData data) {
			EndPVPBattleResult result = new EndPVPBattleResult();
		 
			result.mail = new MailInfo();

			bool b_istie = (bool)data["winLose"]["tie"];
			if( b_istie ) {
				result.winnerId = string.Empty;
			} else {
				string winner = (string)data["winLose"]["winner"];
				string loser = (string)data["winLose"]["loser"];
				result.winnerId = winner;
			}

			if( data["statisticsResult"].Keys.Contains("duelPoint")) {
				result.playerDuelPoint = (int?) data["statisticsResult"]["duelPoint"];
			}
		   
            if( data["statisticsResult"].Keys.Contains("rivalDuelPoint")) {
                result.rivalDuelPoint = (int?)data["statisticsResult"]["rivalDuelPoint"];
            }

			DataModelHelper.ToMailInfo (result.mail, data ["rewards"]);

			if (data.Keys.Contains("rivalPsnId")) {
			    result.rivalNotificationId = (string)data["rivalPsnId"];
			}

            return result;
		}
		
	}
}
