/*
 * Runs the cloud script function levelUp with the dictionary built by ParameterHelper and turns
 * the reply into a PowerLevelUpResult. Execute creates the AsyncResult, stores it in _result and
 * returns it at once. PlayFab later calls OnResult or OnError, which fills that object, calls the
 * matching callback, marks it finished and clears _result. The pending request lives in one field,
 * so each instance can handle only one call at a time.
 */
using LitJson;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.MultiplayerModels;
using PlayFab.ProfilesModels;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class PowerLevelUpAPIImpl : IPowerLevelUpAPI
    {
        #region ~public
        public NetResultCallback<PowerLevelUpResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        /// <summary>
        /// Returns before the server replies, so the caller either polls finished or waits for
        /// onResult or onError. A second call before the reply replaces _result, and the first
        /// request's callback then fills the newer AsyncResult.
        /// </summary>
        public AsyncResult<PowerLevelUpParameter, PowerLevelUpResult, NetError> Execute(PowerLevelUpParameter param)
        {
            this._result = new AsyncResult<PowerLevelUpParameter, PowerLevelUpResult, NetError>();
            this._result.parameter = param;
            this._result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();

            // ParameterHelper sends the power id under the key lorvelinId.
            Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);

            request.FunctionName = "levelUp";
            request.FunctionParameter = paramData;

            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);

            return this._result;
        }
        #endregion ~public

        #region ~private
        private AsyncResult<PowerLevelUpParameter, PowerLevelUpResult, NetError> _result;

        private void OnResult(ExecuteCloudScriptResult result)
        {
            NetError error = null;
            // ParseCustomResponse splits the script reply into its JSON payload and any error. A
            // reply with no payload and no error still takes the error branch, and onError then
            // receives a null error.
            JsonData customResult = ErrorHelper.ParseCustomResponse(result, out error);

            if (error != null || customResult == null)
            {
                this._result.error = error;
                if (this.onError != null)
                {
                    this.onError(error);
                }

                this._result.finished = true;
                // Cleared once the request is complete; the next Execute sets a fresh object.
                this._result = null;
                return;
            }

            PowerLevelUpResult converted = ParseData(customResult);

            this._result.result = converted;

            if (this.onResult != null)
            {
                this.onResult(converted);
            }

            this._result.finished = true;
            this._result = null;
        }

        private void OnError(PlayFabError error)
        {
            NetError convertedError = ErrorHelper.ConvertError(error);

            this._result.error = convertedError;

            if (this.onError != null)
            {
                this.onError(convertedError);
            }

            this._result.finished = true;
            this._result = null;
        }

        /// <summary>
        /// Both lists are always non-null, and a list stays empty when its key is absent.
        /// SpecialItems is read as an object that maps item id to count: {"g1":5} gives one
        /// ItemInfo with id g1 and count 5, and ItemTypeUtilty derives its type from the id.
        /// Inventory is read as an array of objects, each holding ItemInstanceId, ItemId and Count.
        /// </summary>
        private PowerLevelUpResult ParseData(JsonData data)
        {
            PowerLevelUpResult result = new PowerLevelUpResult();
            result.items = new List<ItemInfo>();
            result.inventoryItems = new List<InventoryItem>();

            // 获得SpecialItems
            if (data.Keys.Contains("SpecialItems"))
            {
                JsonData items = data["SpecialItems"] as JsonData;
                var enumerable = items as System.Collections.IDictionary;
                // A JSON null under the key gives null here, and the section is skipped.
                if (null != enumerable)
                {
                    foreach (System.Collections.DictionaryEntry elem in enumerable)
                    {
                        var id = (string)elem.Key;
                        // The cast throws if the count is not a JSON integer, and the exception
                        // propagates out of OnResult.
                        var count = (int)(elem.Value as JsonData);
                        ItemInfo param = new ItemInfo();
                        param.id = id;
                        param.count = count;
                        param.type = ItemTypeUtilty.GetType(param.id);
                        result.items.Add(param);
                    }
                }
            }

            if (data.Keys.Contains("Inventory"))
            {
                JsonData items = data["Inventory"] as JsonData;
                var enumerable = items as System.Collections.IList;
                if (null != enumerable)
                {
                    for (int i = 0; i < enumerable.Count; i++)
                    {
                        JsonData item = enumerable[i] as JsonData;
                        string uid = (string)item["ItemInstanceId"];
                        string id = (string)item["ItemId"];
                        int count = (int)item["Count"];

                        InventoryItem itemInfo = new InventoryItem();
                        itemInfo.uid = uid;
                        itemInfo.id = id;
                        itemInfo.count = count;
                        result.inventoryItems.Add(itemInfo);
                    }
                }
            }
            return result;
        }
        #endregion ~private
    }
}
