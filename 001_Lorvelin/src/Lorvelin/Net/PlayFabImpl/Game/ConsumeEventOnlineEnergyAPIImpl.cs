/*
 * Calls the "eventConsume" cloud script to spend event online energy, then converts the reply into
 * special-item counts and inventory item instances. Execute records the parameter in a new
 * AsyncResult, sends the request and returns immediately. OnResult or OnError later fills that
 * object, calls the matching callback, sets finished and clears the field. The reply is read in
 * the same shape as the modifyItems call: a SpecialItems object and an Inventory array, both
 * optional.
 */
using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class ConsumeEventOnlineEnergyAPIImpl : IConsumeEventOnlineEnergyAPI
    {
        /// <summary>
        /// Execute sets this field and the handler clears it. A second Execute before the first
        /// reply replaces it.
        /// </summary>
        AsyncResult<ConsumeEventOnlineEnergyParameter, ConsumeEventOnlineEnergyResult, NetError> _result;


        #region IConsumeEventOnlineEnergyAPI implementation

        public NetResultCallback<ConsumeEventOnlineEnergyResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<ConsumeEventOnlineEnergyParameter, ConsumeEventOnlineEnergyResult, NetError> Execute (ConsumeEventOnlineEnergyParameter param)
        {
            _result = new AsyncResult<ConsumeEventOnlineEnergyParameter, ConsumeEventOnlineEnergyResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            var request = new ExecuteCloudScriptRequest();
            // The request carries an empty parameter dictionary. The
            // ConsumeEventOnlineEnergyParameter is kept on the AsyncResult, but none of its values
            // are sent.
            var paramData = new Dictionary<string, string>();
            request.FunctionName = "eventConsume";
            request.FunctionParameter = paramData;

            PlayFabClientAPI.ExecuteCloudScript(
                request,
                OnResult,
                OnError,
                null
            );

            return _result;
        }

        /// <summary>
        /// エラー発生時に呼ばれます
        /// </summary>
        /// <param name="error">Error.</param>
        void OnError (PlayFabError error)
        {
            var netError = ErrorHelper.ConvertError(error);

            _result.error = netError;

            if (onError != null) {
                onError(netError);
            }

            _result.finished = true;
            _result = null;
        }

        /// <summary>
        /// APIリクエストの結果に呼ばれます.
        /// </summary>
        /// <param name="result">Result.</param>
        void OnResult (ExecuteCloudScriptResult result)
        {
            NetError error = null;
            var data = ErrorHelper.ParseCustomResponse(result, out error);
            // A helper error or a null payload ends on the error path, where the error handed to
            // onError may be null.
            if ((error != null) || (data == null)) {
                // エラーレスポンス
                _result.error = error;
                if (onError != null) {
                    onError(error);
                }
                _result.finished = true;
                _result = null;
                return;
            }
            
            var eventGasRemainingMatchResult = this.ParseData(data);
            
            _result.result = eventGasRemainingMatchResult;
            
            if (onResult != null) {
                onResult(eventGasRemainingMatchResult);
            }
            
            // finished is set only after onResult has run.
            _result.finished = true;
            _result = null;
        }
        #endregion

        ConsumeEventOnlineEnergyResult ParseData(JsonData data)
        {
            var result = new ConsumeEventOnlineEnergyResult();

            // Starting with empty lists means a reply lacking either key still gives callers
            // non-null lists.
            result.items = new List<ItemInfo>();
            result.inventoryItems = new List<InventoryItem>();

            // Parsing SpecialItems
            if (data.Keys.Contains("SpecialItems"))
            {
                var specialItemsJson = data["SpecialItems"];
                var dict = specialItemsJson as System.Collections.IDictionary;

                if (dict != null)
                {
                    // Each property of SpecialItems maps an item id to a count. An entry "x": 2
                    // gives an ItemInfo with id "x" and count 2, and a type from
                    // ItemTypeUtilty.GetType.
                    foreach(System.Collections.DictionaryEntry entry in dict) {
                        string itemId = (string)entry.Key;
                        int itemCount = (int)(entry.Value as JsonData);

                        var item = new ItemInfo();

                        item.id = itemId;
                        item.count = itemCount;
                        item.type = ItemTypeUtilty.GetType(item.id);

                        result.items.Add(item);
                    }
                }
            }

            // Parsing Inventory
            if (data.Keys.Contains("Inventory"))
            {
                var inventoryJson = data["Inventory"];
                var list = inventoryJson as System.Collections.IList;
                
                if (list != null)
                {
                    // Every Inventory element needs ItemInstanceId, ItemId and Count, since they
                    // are read without key checks. Each element becomes an InventoryItem in array
                    // order.
                    for (int i = 0; i < list.Count; i++)
                    {
                        var itemJson = list[i] as JsonData;
                        var itemUid = (string)itemJson["ItemInstanceId"];
                        var itemId = (string)itemJson["ItemId"];
                        var itemCount = (int)itemJson["Count"];

                        var inventoryItem = new InventoryItem();
                        inventoryItem.uid = itemUid;
                        inventoryItem.id = itemId;
                        inventoryItem.count = itemCount;

                        result.inventoryItems.Add(inventoryItem);
                    }
                }
            }
            return result;
        }
    }
}
