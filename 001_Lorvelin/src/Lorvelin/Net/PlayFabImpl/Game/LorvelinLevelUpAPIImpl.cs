/*
 * Levels up a lorvelin through the "levelUp" cloud script and parses the reply into granted
 * special items and inventory entries. It follows the pattern of EndPVPBattleAPIImpl: Execute
 * stores a fresh AsyncResult and starts the request, then OnResult or OnError fills it, calls the
 * matching callback and drops the reference. Only one call per instance may be in flight.
 */
using System;
using Lorvelin.Net;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game {
	public class LorvelinLevelUpAPIImpl : ILorvelinLevelUpAPI {
		private AsyncResult<LorvelinLevelUpParameter, LorvelinLevelUpResult, NetError> _result;
		
		public  LorvelinLevelUpAPIImpl() {
		}

		public NetResultCallback<LorvelinLevelUpResult> onResult {
			get;
			set;
		}
		
		public NetworkErrorCallback<NetError> onError {
			get;
			set;
		}
		
		public AsyncResult<LorvelinLevelUpParameter, LorvelinLevelUpResult, NetError> Execute(LorvelinLevelUpParameter param) {
			_result = new AsyncResult<LorvelinLevelUpParameter, LorvelinLevelUpResult, NetError>();
			_result.parameter = param;
			_result.finished = false;
            
			PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
			Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);
			request.FunctionName = "levelUp";
			request.FunctionParameter = paramData;
			PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);

			return _result;
		}
		
		/// <summary>
		/// Only a reply with no cloud error and a non-null payload reaches ParseData and onResult.
		/// </summary>
		private void OnResult(ExecuteCloudScriptResult result) {
		    NetError cloudErr;
		    JsonData executeResult = ErrorHelper.ParseCustomResponse(result, out cloudErr);
            if (cloudErr != null || executeResult == null)
            {
				_result.error = cloudErr;
                if (onError != null) {
                    onError(cloudErr);
                }
                _result.finished = true;
                _result = null;
				return;
			}
			LorvelinLevelUpResult deleteResult = ParseData(executeResult);			
			
			
			_result.result = deleteResult;

			if (onResult != null)
            {
				onResult(deleteResult);
			}
			
			_result.finished = true;
			_result = null;
			
		}
		
		/// <summary>
		/// PlayFab request failures are converted by ErrorHelper and still mark the handle
		/// finished, so a caller polling finished sees the call end.
		/// </summary>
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
		/// Both sections are optional, and a reply without them yields empty, non-null lists.
		/// SpecialItems maps item id to an int count; for example, {"gem":5} gives one ItemInfo
		/// with id gem, count 5 and a type looked up from the id.
		/// </summary>
		private LorvelinLevelUpResult ParseData(LitJson.JsonData data) {
			LorvelinLevelUpResult result = new LorvelinLevelUpResult();

			result.items = new List<ItemInfo>();
			result.inventoryItems = new List<InventoryItem>();
			if (data.Keys.Contains("SpecialItems"))
			{
				JsonData itemsJsonData = data["SpecialItems"];
				
				IDictionary dict = itemsJsonData as IDictionary;
				if (dict != null) {
					foreach (DictionaryEntry entry in dict) {
						string key = (string)entry.Key;
						int count = (int)(entry.Value as JsonData);
						ItemInfo ii = new ItemInfo ();
						ii.id = key;
						ii.count = count;
						ii.type = ItemTypeUtilty.GetType (ii.id);
						result.items.Add (ii);
					}
				}
			}

			// Each Inventory element needs ItemInstanceId, ItemId and an int Count; unlike
			// ToInventoryItem, count never falls back to -1.
			if (data.Keys.Contains("Inventory")) {
				JsonData inventoryJsonData = data ["Inventory"];
				IList inventory = inventoryJsonData as IList;
				if (inventory != null) {
					for (int index = 0; index < inventory.Count; index++) {
						JsonData entryValue = inventory [index] as JsonData;
						string uid = (string)entryValue ["ItemInstanceId"];
						string id = (string)entryValue ["ItemId"];
						int count = (int)entryValue ["Count"];

						InventoryItem item = new InventoryItem ();
						item.uid = uid;
						item.id = id;
						item.count = count;
						result.inventoryItems.Add (item);
					}
				}
				
			}

            return result;
		}
		
	}
}
