/*
 * Claims a normal PVE mission reward through the cloud script function pveNormalServerReward and
 * maps the reply to a GetPVEMissionRewardsResult holding one MailInfo. Execute converts the
 * parameter, sends the request and returns the pending AsyncResult. OnResult or OnError completes
 * that result, invokes one callback and clears the field.
 */
using LitJson;
using System.Collections.Generic;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetPVEMissionRewardsAPIImpl : IGetPVEMissionRewardsAPI
    {
        private AsyncResult<GetPVEMissionRewardsParameter, GetPVEMissionRewardsResult, NetError> _result;
        public GetPVEMissionRewardsAPIImpl()
        {
        }

        public NetResultCallback<GetPVEMissionRewardsResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<GetPVEMissionRewardsParameter, GetPVEMissionRewardsResult, NetError> Execute(GetPVEMissionRewardsParameter param)
        {
            _result = new AsyncResult<GetPVEMissionRewardsParameter, GetPVEMissionRewardsResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            var prams = ParameterHelper.ToParamData(param);
            PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
            request.FunctionName = "pveNormalServerReward";
            request.FunctionParameter = new CloudScriptParameter<Dictionary<string, string>>(prams);
            PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);
            return _result;
        }

        private void OnResult(PlayFab.ClientModels.ExecuteCloudScriptResult result)
        {
            NetError customError = null;
            JsonData responseStrict = ErrorHelper.ParseCustomResponse(result, out customError);
            // Both a script-reported error and an empty body end the call as a failure, and
            // onError may receive null when only the body is missing.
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

            GetPVEMissionRewardsResult finalResult = ParseData(responseStrict);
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
            // The PlayFab error is not converted here, so every transport failure is reported as
            // the same NetError with ErrorCode.Unknown.
            NetError netError = new NetError("Unknown", "Error", "Error", 200, ErrorCode.Unknown); ;
            _result.error = netError;

            if (onError != null)
            {
                onError(netError);
            }

            _result.finished = true;
            _result = null;
        }

        private GetPVEMissionRewardsResult ParseData(JsonData data)
        {
            GetPVEMissionRewardsResult finalResult = new GetPVEMissionRewardsResult();
            finalResult.mail = new MailInfo();

            // Here the whole reply is treated as the mail map, not a mails field inside it. Each
            // entry is passed in turn to ToMailInfo with the same MailInfo as the target.
            foreach (System.Collections.DictionaryEntry mailKVP in data as System.Collections.IDictionary)
            {
                string kStr = (string)mailKVP.Key;
                string k = kStr;
                JsonData vJson = mailKVP.Value as JsonData;

                DataModelHelper.ToMailInfo(finalResult.mail, vJson);
            }

            return finalResult;
        }
    }
}
