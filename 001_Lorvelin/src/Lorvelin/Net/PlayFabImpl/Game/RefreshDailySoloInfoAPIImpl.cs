/*
 * Asks the "updateDailySolo" cloud script for the current daily solo ranking and turns its JSON
 * into a RefreshDailySoloInfoResult. Execute converts the parameter to string pairs, starts the
 * call and returns the pending AsyncResult kept in _result. OnResult treats the call as failed
 * when the custom response holds an error or no data, even though the transport succeeded;
 * otherwise ParseData builds the result. Both handlers store the outcome, raise the matching
 * callback, mark the call finished and clear _result.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class RefreshDailySoloInfoAPIImpl : IRefreshDailySoloInfoAPI   
    {
        public RefreshDailySoloInfoAPIImpl () { }
        public NetResultCallback<RefreshDailySoloInfoResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        private AsyncResult<RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult, NetError> _result;

        public AsyncResult<RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult, NetError> Execute (RefreshDailySoloInfoParameter param)
        {
            _result = new AsyncResult<RefreshDailySoloInfoParameter, RefreshDailySoloInfoResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);
                    
            request.FunctionName = "updateDailySolo";
            request.FunctionParameter = paramData;
            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);
            return _result;  
        }

        private void OnResult(ExecuteCloudScriptResult result) 
        {
            NetError error = null;
            JsonData data = ErrorHelper.ParseCustomResponse(result, out error);
            // If data is null but no error was parsed, null is stored as the error and passed to
            // onError.
            if (error != null || data == null) {
                _result.error = error;
                if (onError != null) {
                    onError(error);
                }

                _result.finished = true;
                _result = null;
                return;
            }

            RefreshDailySoloInfoResult refreshResult = ParseData(data);
            _result.result = refreshResult;
            if (onResult != null) {
                onResult(refreshResult);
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

        private RefreshDailySoloInfoResult ParseData(JsonData data)
        {
            RefreshDailySoloInfoResult result = new RefreshDailySoloInfoResult();
            result.nextTime = (long)data["endTime"];
            // soloGroupId arrives as a string and must parse as an int; for example "3" gives day
            // 3. Any other text makes int.Parse throw out of the handler before finished is set.
            result.day = int.Parse((string)data["soloGroupId"]);

            JsonData userRankData = data["userRank"];
            result.userRankInfo = DataModelHelper.ToUserEventRankInfo(null, userRankData);

            IDictionary ranksData = data["ranks"];
            result.ranks = new Dictionary<int, UserEventRankInfo>();
            
            // Entries are keyed by the rank inside each value, not by the JSON key. Entries that
            // fail to convert or have a negative score are dropped, and when two entries share a
            // rank only the one enumerated later is kept.
            foreach( DictionaryEntry item in ranksData ) {
                string key = (string)item.Key;
                JsonData value = item.Value as JsonData;
                UserEventRankInfo info = DataModelHelper.ToUserEventRankInfo(null, value);
                if (info == null || info.score < 0) {
                    continue;
                }
                result.ranks[info.rank] =info;
            }
            
            return result;
        }

    }
}
