/*
 * Opens a box by running the PlayFab cloud-script function "openBoxReward" with the request fields
 * turned into a string dictionary. The first entry of the object it returns becomes the reward
 * MailInfo. Execute returns the pending AsyncResult immediately. OnResult or OnError later
 * completes it, calls the matching delegate and clears the field. Transport failures and failures
 * reported inside the script reply both reach onError as NetError.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;
    using PlayFab.ClientModels;
    using LitJson;
    using System.Collections;
    using System.Collections.Generic;

    public class OpenBoxAPIImpl : IOpenBoxAPI
    {
        /// <summary>
        /// Pending-request handle shared between Execute and the two handlers.
        /// </summary>
        private AsyncResult<OpenBoxParameter, OpenBoxResult, NetError> _result;

        public OpenBoxAPIImpl()
        {
        }
        public NetResultCallback<OpenBoxResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<OpenBoxParameter, OpenBoxResult, NetError> Execute(OpenBoxParameter param)
        {
            this._result = new AsyncResult<OpenBoxParameter, OpenBoxResult, NetError>();
            this._result.parameter = param;
            this._result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            // ParameterHelper flattens the parameter object into string keys and values. The
            // dictionary is wrapped in CloudScriptParameter before it is sent as
            // FunctionParameter.
            Dictionary<string, string> paramDic = ParameterHelper.ToParamData(param);
            request.FunctionName = "openBoxReward";
            request.FunctionParameter = new CloudScriptParameter<Dictionary<string, string>>(paramDic);

            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);

            return this._result;
        }

        private void OnResult(ExecuteCloudScriptResult result)
        {
            NetError netError = null;
            // ParseCustomResponse returns the script's JSON and reports a script-level error
            // through netError.
            JsonData data = ErrorHelper.ParseCustomResponse(result, out netError);
            // A null payload also counts as failure. In that case the netError passed to onError
            // and stored on the handle may itself be null.
            if (netError != null || data == null)
            {
                this._result.error = netError;
                if (this.onError != null)
                    this.onError(netError);

                this._result.finished = true;
                this._result = null;
                return;
            }

            // The handle gets its result before onResult runs, so a callback sees the result but
            // finished is still false.
            OpenBoxResult apiResult = this.ParseData(data);

            this._result.result = apiResult;

            if (this.onResult != null)
                this.onResult(apiResult);

            this._result.finished = true;
            this._result = null;
        }

        private void OnError(PlayFabError apiError)
        {
            // A transport or PlayFab error never reaches ParseData. It is converted and stored on
            // the handle.
            NetError error = ErrorHelper.ConvertError(apiError);
            this._result.error = error;

            if (this.onError != null)
                this.onError(error);

            this._result.finished = true;
            this._result = null;
        }

        private OpenBoxResult ParseData(JsonData data)
        {
            OpenBoxResult ret = new OpenBoxResult();

            // choose the first reward as the result
            ret.mail = new MailInfo();
            // The payload is cast to IDictionary, so it must be a JSON object. With no entries,
            // mail stays a newly built MailInfo. With several, the break keeps only the first one
            // enumerated and ignores its key.
            foreach (var entry in (IDictionary)data)
            {
                var entryKey = (string)((DictionaryEntry)entry).Key;

                var value = ((DictionaryEntry)entry).Value as JsonData;
                DataModelHelper.ToMailInfo(ret.mail, value);
                break;
            }
            
            return ret;
        }
    }
}
