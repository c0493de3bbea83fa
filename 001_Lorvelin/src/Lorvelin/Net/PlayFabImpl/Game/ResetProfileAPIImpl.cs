/*
 * Runs the "deletePlayers" cloud script for the current title, passing the parameter's fields plus
 * the title id. Execute returns the pending AsyncResult held in _result. OnResult turns an error
 * or empty custom response into a failure and otherwise raises onResult with an empty
 * ResetProfileResult. OnError reports failures from PlayFab itself, and all paths set finished and
 * clear _result.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class ResetProfileAPIImpl : IResetProfileAPI   
    {
        public ResetProfileAPIImpl () { }
        public NetResultCallback<ResetProfileResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        private AsyncResult<ResetProfileParameter, ResetProfileResult, NetError> _result;


        public AsyncResult<ResetProfileParameter, ResetProfileResult, NetError> Execute (ResetProfileParameter param)
        {
            _result = new AsyncResult<ResetProfileParameter, ResetProfileResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);
            // This key is added after the conversion, so PlayFabSettings.TitleId replaces any
            // titleId key that ToParamData may have produced.
            paramData["titleId"] = PlayFabSettings.TitleId;

            request.FunctionName = "deletePlayers";
            request.FunctionParameter = paramData;
            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);
            return _result;    
        }

        private void OnResult(ExecuteCloudScriptResult result) 
        {
            NetError error = null;
            JsonData data = ErrorHelper.ParseCustomResponse(result, out error);
            // Both a reported error and a null payload take this branch; a null payload with no
            // error passes null to onError.
            if (error != null || data == null) {
                _result.error = error;
                if (onError != null) {
                    onError(error);
                }

                _result.finished = true;
                _result = null;
                return;
            }

            ResetProfileResult profileResult = ParseData(data);
            _result.result = profileResult;
            if (onResult != null) {
                onResult(profileResult);
            }

            _result.finished = true;
            _result = null;
        }

        private void OnError(PlayFabError error) 
        {
            NetError netError = ErrorHelper.ConvertError(error);
            _result.error = netError;
            if (onError != null) {
                onError(netError);
            }

            _result.finished = true;
            _result = null;
        }

        /// <summary>
        /// Ignores data, so callers learn only that the call succeeded.
        /// </summary>
        private ResetProfileResult ParseData(JsonData data)
        {
           ResetProfileResult result = new ResetProfileResult();
           return result;
        }

    }
}
