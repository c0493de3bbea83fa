/*
 * Runs the cloud script "getReward" with the converted parameter and flattens its reply into
 * granted items and inventory instances. The reply is read as an object whose members are objects.
 * From every member, "SpecialItems" is taken as id-to-count pairs and "Inventory" as a list of
 * item instances. Script errors, an empty reply and PlayFab failures all reach onError, and every
 * path finishes the AsyncResult and clears the field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class GetMailAttachmentsAPIImpl : IGetMailAttachmentsAPI
	{
		private AsyncResult<GetMailAttachmentsParameter,GetMailAttachmentsResult,NetError> _result;

		public NetResultCallback<GetMailAttachmentsResult> onResult{ get; set;}
		public NetworkErrorCallback<NetError> onError { get; set;}

		public GetMailAttachmentsAPIImpl ()
		{
		}

		public AsyncResult<GetMailAttachmentsParameter,GetMailAttachmentsResult,NetError> Execute(GetMailAttachmentsParameter param)
		{
			_result = new AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> ();
			_result.parameter = param;
			_result.finished = false;

			PlayFabClientAPI.ExecuteCloudScript(
				new ExecuteCloudScriptRequest(){ 
					FunctionName = "getReward", 
					FunctionParameter = new { data = ParameterHelper.ToParamData(param) } 
				},
				OnResult, 
				OnError
			);
			return _result;
		}

		void OnResult(ExecuteCloudScriptResult result)
		{
			NetError error = null;
			JsonData jsonData = ErrorHelper.ParseCustomResponse (result, out error);
			// A null jsonData without an error is still treated as failure, in which case onError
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

			GetMailAttachmentsResult getGiftAttachmentResult = ParseData (jsonData);
			
			// The result is stored before the listener runs, and finished is set after it returns.
			_result.result = getGiftAttachmentResult;
			
			if (onResult != null) {
				onResult (getGiftAttachmentResult);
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

		GetMailAttachmentsResult ParseData(JsonData data)
		{
			GetMailAttachmentsResult result = new GetMailAttachmentsResult ();
			result.items = new List<ItemInfo> ();
			result.inventoryItems = new List<InventoryItem> ();
			
			// Keys of the outer object are not used, and both lists collect entries from all
			// members in enumeration order. If the same id appears under two members, it is added
			// twice.
			IDictionary dict = data;
			foreach(DictionaryEntry pair in dict)
			{
				JsonData jd = pair.Value as JsonData;
				if(jd.Keys.Contains("SpecialItems"))
				{
					JsonData jdSpecialItems = jd["SpecialItems"];
					IDictionary specialItems = jdSpecialItems as IDictionary;
					if(specialItems != null)
					{
						foreach(DictionaryEntry itemPair in specialItems)
						{
							string id = (string)itemPair.Key;
							// The count is cast from JsonData to int, and the item type comes from
							// ItemTypeUtilty by id. For example, {"SpecialItems":{"X":3}} adds id
							// X with count 3.
							int count = (int)(itemPair.Value as JsonData);
							
							ItemInfo itemInfo = new ItemInfo();
							itemInfo.id = id;
							itemInfo.count = count;
							itemInfo.type = ItemTypeUtilty.GetType(itemInfo.id);

							result.items.Add(itemInfo);
						}
					}
				}
				if(jd.Keys.Contains("Inventory"))
				{
					JsonData jdInventory = jd["Inventory"];
					// A value that is not a JSON array leaves this member's inventory contribution
					// empty.
					IList inventory = jdInventory as IList;
					if(inventory != null)
					{
						for(int i = 0 ; i < inventory.Count; i++)
						{
							JsonData item = inventory[i] as JsonData;

							// Each entry is expected to carry "ItemInstanceId" and "ItemId" as
							// strings and "Count" as an int. Nothing inside ParseData catches a
							// failed read here.
							string uid = (string)item["ItemInstanceId"];
							string itemId = (string)item["ItemId"];
							int count = (int)item["Count"];

							InventoryItem inventoryItem = new InventoryItem();
							inventoryItem.uid = uid;
							inventoryItem.id = itemId;
							inventoryItem.count = count;

							result.inventoryItems.Add(inventoryItem);
						}
					}
				}
			}
			return result;
		}
	}
}
