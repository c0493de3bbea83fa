/*
 * Buys energy by running the cloud script function buyAP with no function parameters and reads
 * back the resulting AP ticket count. Execute stores a fresh AsyncResult in _result and returns
 * it. OnResult or OnError later completes that object, calls onResult or onError and clears the
 * field, so each instance can have only one request in flight.
 */
using Lorvelin.Net;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.MultiplayerModels;
using PlayFab.ProfilesModels;
using System;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class PurchaseEnergyAPIImpl : IPurchaseEnergyAPI
    {
        #region ~public
        public NetResultCallback<PurchaseEnergyResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        /// <summary>
        /// The parameter is kept only on the AsyncResult; nothing from it is sent to the server.
        /// </summary>
        public AsyncResult<PurchaseEnergyParameter, PurchaseEnergyResult, NetError> Execute(PurchaseEnergyParameter param)
        {
            _result = new AsyncResult<PurchaseEnergyParameter, PurchaseEnergyResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();

            request.FunctionName = "buyAP";
            
            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);

            return _result;
        }

        #endregion ~public

        #region ~private
        private AsyncResult<PurchaseEnergyParameter, PurchaseEnergyResult, NetError> _result;

        private void OnResult(ExecuteCloudScriptResult result)
        {
            NetError error = null;
            // A reply that carries an error or lacks a payload takes the error path, passing on
            // whatever error was parsed, which may be null.
            JsonData customResult = ErrorHelper.ParseCustomResponse(result, out error);

            if (error != null || customResult == null)
            {
                this._result.error = error;
                if (this.onError != null)
                {
                    this.onError(error);
                }

                this._result.finished = true;
                this._result = null;
                return;
            }

            PurchaseEnergyResult converted = ParseData(customResult);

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

            _result.error = convertedError;

            if (onError != null)
            {
                onError(convertedError);
            }

            _result.finished = true;
            _result = null;
        }

        /// <summary>
        /// APTicketCount keeps its default value when the key is absent. The int cast throws if the
        /// value is not a JSON integer.
        /// </summary>
        private PurchaseEnergyResult ParseData(JsonData data)
        {
            PurchaseEnergyResult result = new PurchaseEnergyResult();

            if (data.Keys.Contains("APTicketCount"))
            {
                result.APTicketCount = (int)data["APTicketCount"];
            }

            return result;
        }
        #endregion ~private
    }
}
