/*
 * Starts a PvP match against a bot by running the PlayFab cloud-script function
 * "startChallengeRobot" with no arguments. The reply's "rivalInfo" object is turned into bot data
 * by DataModelHelper.ToBotInfo. Execute returns the pending AsyncResult immediately. OnResult or
 * OnError later completes it, calls the matching delegate and clears the field.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;
    using PlayFab.ClientModels;
    using LitJson;
    using System;

    public class PVPBotMatchAPIImpl : IPVPBotMatchAPI
    {
        /// <summary>
        /// Handle of the request in flight, shared by Execute and both handlers.
        /// </summary>
        private AsyncResult<PVPBotMatchParameter, PVPBotMatchResult, NetError> _result;

        public PVPBotMatchAPIImpl()
        {
        }
        public NetResultCallback<PVPBotMatchResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get;set; }

        public AsyncResult<PVPBotMatchParameter, PVPBotMatchResult, NetError> Execute(PVPBotMatchParameter param)
        {
            this._result = new AsyncResult<PVPBotMatchParameter, PVPBotMatchResult, NetError>();
            this._result.parameter = param;
            this._result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            // No function parameter is set; the parameter object is only kept on the handle.
            request.FunctionName = "startChallengeRobot";

            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);

            return this._result;
        }

        private void OnResult(ExecuteCloudScriptResult result)
        {
            // The try covers both parsing and the callbacks. If anything throws, only the message
            // is logged, and the handle stays unfinished with the field still set.
            try
            {
                NetError netError = null;
                JsonData data = ErrorHelper.ParseCustomResponse(result, out netError);
                // A null payload counts as failure. The netError stored and passed on may then be
                // null.
                if (netError != null || data == null)
                {
                    this._result.error = netError;
                    if (this.onError != null)
                        this.onError(netError);

                    this._result.finished = true;
                    this._result = null;
                    return;
                }

                PVPBotMatchResult ret = this.ParseData(data);
                this._result.result = ret;

                if (this.onResult != null)
                    this.onResult(ret);

                this._result.finished = true;
                this._result = null;
            }
            catch(Exception e)
            {
                Debugger.Log("Exp Parse" + e.Message);
            }
        }

        private void OnError(PlayFabError apiError)
        {
            // Logs the PlayFab error code and message, using an empty string when the message is
            // null.
            Debugger.Log(string.Format("Error: Code: {0}, Message: {1}", apiError.Error.ToString(), apiError.ErrorMessage ?? string.Empty));
            NetError error = ErrorHelper.ConvertError(apiError);
            this._result.error = error;

            if (this.onError != null)
                this.onError(error);

            this._result.finished = true;
            this._result = null;
        }

        private PVPBotMatchResult ParseData(JsonData data)
        {
            PVPBotMatchResult ret = new PVPBotMatchResult();

            // If "rivalInfo" is missing or null, bot stays unset and the call still succeeds.
            if (data.Keys.Contains("rivalInfo"))
            {
                JsonData rivalInfo = data["rivalInfo"];
                if (rivalInfo != null)
                {
                    ret.bot = DataModelHelper.ToBotInfo(null, data["rivalInfo"]);
                }
            }

            return ret;
        }
    }
}
