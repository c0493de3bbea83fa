/*
 * Calls the "syncData" cloud script with the parameter's fields and reads the server time from its
 * reply. Execute flattens the parameter, logs a timing event through AnalyticsLogger, starts the
 * call and returns the pending AsyncResult held in _result. OnResult logs the same timing event,
 * treats an error or missing payload as failure, and otherwise stores and reports the parsed
 * result. OnError reports PlayFab-level failures, and each path ends with finished set and _result
 * cleared.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class SyncDataAPIImpl : ISyncDataAPI   
    {
        public SyncDataAPIImpl () { }
        public NetResultCallback<SyncDataResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        private AsyncResult<SyncDataParameter, SyncDataResult, NetError> _result;

        public AsyncResult<SyncDataParameter, SyncDataResult, NetError> Execute (SyncDataParameter param)
        {
            _result = new AsyncResult<SyncDataParameter, SyncDataResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);

            request.FunctionName = "syncData";
            request.FunctionParameter = paramData;
            MonoSingleton<AnalyticsLogger>.instance.LogTimingEventEnd("SyncData", "SyncData", "SyncData");

            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);
            return _result;    
        }

        private void OnResult(ExecuteCloudScriptResult result) 
        {
            MonoSingleton<AnalyticsLogger>.instance.LogTimingEventEnd("SyncData", "SyncData", "SyncData");
            NetError error = null;
            JsonData data = ErrorHelper.ParseCustomResponse(result, out error);
            // A null payload with no parsed error reaches onError as null.
            if (error != null || data == null) {
                _result.error = error;
                if (onError != null) {
                    onError(error);
                }

                _result.finished = true;
                _result = null;
                return;
            }

            SyncDataResult syncResult = ParseData(data);
            _result.result = syncResult;
            if (onResult != null) {
                onResult(syncResult);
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

        private SyncDataResult ParseData(JsonData data)
        {
            SyncDataResult result = new SyncDataResult();

            // ServerTime is optional. When it is absent, serverTime keeps whatever value
            // SyncDataResult starts with, and the result still counts as success.
            if (data.Keys.Contains("ServerTime"))
            {
                // A value that LitJson cannot cast to long throws here, out of OnResult, before
                // any callback runs or the finished flag is set.
                result.serverTime = (long)data["ServerTime"];
            }

            return result;
        }

    }
}
