/*
 * Claims a PVE chapter reward through the cloud script function pveAllStarReward and turns its
 * JSON reply into a GetPVEChapterRewardsResult. Execute converts the parameter into a string
 * dictionary, sends the call and returns the pending AsyncResult. OnResult or OnError then fills
 * that result, invokes the matching callback, marks it finished and clears the field.
 */
using LitJson;
using System.Collections.Generic;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetPVEChapterRewardsAPIImpl : INetGameAPI<GetPVEChapterRewardsParameter, GetPVEChapterRewardsResult, NetError>, IGetPVEChapterRewardsAPI
    {
        private AsyncResult<GetPVEChapterRewardsParameter, GetPVEChapterRewardsResult, NetError> _result;
        public GetPVEChapterRewardsAPIImpl()
        {
        }

        public NetResultCallback<GetPVEChapterRewardsResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<GetPVEChapterRewardsParameter, GetPVEChapterRewardsResult, NetError> Execute(GetPVEChapterRewardsParameter param)
        {
            _result = new AsyncResult<GetPVEChapterRewardsParameter, GetPVEChapterRewardsResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            var prams = ParameterHelper.ToParamData(param);
            PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
            request.FunctionName = "pveAllStarReward";
            request.FunctionParameter = new CloudScriptParameter<Dictionary<string, string>>(prams);
            PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);
            return _result;
        }

        private void OnResult(PlayFab.ClientModels.ExecuteCloudScriptResult result)
        {
            NetError customError = null;
            // A call that succeeds at the transport level can still carry a script-level error,
            // which ParseCustomResponse reports through customError. A null response body also
            // counts as failure; in that case customError can be null, and onError then receives
            // null.
            JsonData responseStrict = ErrorHelper.ParseCustomResponse(result, out customError);
            if (customError != null || responseStrict == null)
            {
                _result.error = customError;
                if (onError != null)
                {
                    onError(customError);
                }
                _result.finished = true;
                _result = null;
                return;
            }

            // Exceptions thrown by ParseData are not caught here.
            GetPVEChapterRewardsResult finalResult = ParseData(responseStrict);
            _result.result = finalResult;

            if (onResult != null)
            {
                onResult(finalResult);
            }

            _result.finished = true;
            _result = null;
        }

        private void OnError(PlayFab.PlayFabError error)
        {
            var netError = ErrorHelper.ConvertError(error);
            _result.error = netError;

            if (onError != null)
            {
                onError(netError);
            }

            _result.finished = true;
            _result = null;
        }

        private GetPVEChapterRewardsResult ParseData(JsonData data)
        {
            GetPVEChapterRewardsResult finalResult = new GetPVEChapterRewardsResult();
            finalResult.mail = new MailInfo();
            JsonData mailsJson = data["mails"];
            // Only the first entry of the mails object is read into the single MailInfo, because
            // the break drops any further entries. An empty mails object leaves the MailInfo at
            // its defaults.
            foreach (System.Collections.DictionaryEntry mailKVP in mailsJson as System.Collections.IDictionary)
            {
                string kStr = (string)mailKVP.Key;
                string k = kStr;
                JsonData vJson = mailKVP.Value as JsonData;

                DataModelHelper.ToMailInfo(finalResult.mail, vJson);
                break;
            }

            // The reply's lastPickTime is stored as serverTime. nextRefreshTime and
            // coolDownTrigger are copied across unchanged.
            long lastPickTime = (long)data["lastPickTime"];
            finalResult.serverTime = lastPickTime;

            long nextRefreshTime = (long)data["nextRefreshTime"];
            finalResult.nextRefreshTime = nextRefreshTime;

            bool coolDownTrigger = (bool)data["coolDownTrigger"];
            finalResult.isCoolDownTrigger = coolDownTrigger;

            return finalResult;
        }
    }
}
