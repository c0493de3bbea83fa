/*
 * Sends item changes to the "modifyItems" cloud script and turns the reply into two lists: counts
 * of special items and inventory item instances. Execute stores the parameter in a new AsyncResult
 * and returns it unfinished. OnResult or OnError then fills it, fires the matching callback, marks
 * it finished and clears the field.
 */
using System;
using System.Collections.Generic;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class CheatAPIImpl : ICheatAPI
    {
        /// <summary>
        /// Only one request is tracked at a time. Execute sets this field and whichever handler
        /// completes the request sets it back to null.
        /// </summary>
        AsyncResult<CheatParameter, CheatResult, NetError> _result;


        #region ICheatAPI implementation

        public NetResultCallback<CheatResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<CheatParameter, CheatResult, NetError> Execute (CheatParameter param)
        {
            _result = new AsyncResult<CheatParameter, CheatResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            var request = new ExecuteCloudScriptRequest();
            var paramData = ParameterHelper.ToParamData(param);
            request.FunctionName = "modifyItems";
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

            // onError runs before finished is set, so a callback that checks the AsyncResult sees
            // it still unfinished.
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
            // Either an error reported by the helper or a missing payload ends the call on the
            // error path. In the second case the error passed on can itself be null.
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
            
            // ParseData is reached only with a non-null payload and no error.
            var cheatResult = this.ParseData(data);
            
            _result.result = cheatResult;
            
            if (onResult != null) {
                onResult(cheatResult);
            }
            
            _result.finished = true;
            _result = null;
        }
        #endregion

        CheatResult ParseData(JsonData data)
        {
            var result = new CheatResult();

            // Both lists start empty, so a reply missing SpecialItems or Inventory still yields
            // non-null, empty lists.
            result.items = new List<ItemInfo>();
            result.inventoryItems = new List<InventoryItem>();

            var cheatResultJson = data as JsonData;

            // Parsing SpecialItems
            if (cheatResultJson.Keys.Contains("SpecialItems"))
            {
                var specialItemsJson = cheatResultJson["SpecialItems"];
                var dict = specialItemsJson as System.Collections.IDictionary;

                if (dict != null)
                {
                    // SpecialItems is an object keyed by item id with a count as each value. For
                    // example, an entry "a": 3 becomes an ItemInfo with id "a" and count 3, and
                    // its type is looked up from the id.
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
            if (cheatResultJson.Keys.Contains("Inventory"))
            {
                var inventoryJson = cheatResultJson["Inventory"];
                var list = inventoryJson as System.Collections.IList;
                
                if (list != null)
                {
                    // Each Inventory element is read for ItemInstanceId, ItemId and Count without
                    // key checks. Each becomes one InventoryItem whose uid is the instance id, and
                    // array order is kept.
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
