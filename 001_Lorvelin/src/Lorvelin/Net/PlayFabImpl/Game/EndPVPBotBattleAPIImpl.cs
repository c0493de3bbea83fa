/*
 * Reports the end of a battle against a bot by calling the cloud-script function
 * finishChallengeRobot and converting its reply. Execute builds the request from the parameter,
 * starts the call and returns an AsyncResult that the PlayFab callbacks fill in later. OnResult or
 * OnError then stores the result or the error, fires the matching callback, marks the AsyncResult
 * finished and drops the reference. Since _result is a single field that each Execute replaces,
 * one instance tracks only its latest call.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using LitJson;
    using PlayFab;
    using PlayFab.ClientModels;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class EndPVPBotBattleAPIImpl : IEndPVPBotBattleAPI, INetAPI, INetGameAPI, INetGameAPI<EndPVPBotBattleParameter, EndPVPBotBattleResult, NetError>
    {
        private AsyncResult<EndPVPBotBattleParameter, EndPVPBotBattleResult, NetError> _result;

        public NetResultCallback<EndPVPBotBattleResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<EndPVPBotBattleParameter, EndPVPBotBattleResult, NetError> Execute(EndPVPBotBattleParameter param)
        {
            this._result = new AsyncResult<EndPVPBotBattleParameter, EndPVPBotBattleResult, NetError>();
            this._result.parameter = param;
            this._result.finished = false;
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            Dictionary<string, string> dictionary = ParameterHelper.ToParamData(param);
            request.FunctionName = "finishChallengeRobot";
            request.FunctionParameter = dictionary;
            PlayFabClientAPI.ExecuteCloudScript(request, new Action<ExecuteCloudScriptResult>(this.OnResult), new Action<PlayFabError>(this.OnError), null);
            return this._result;
        }

        private void OnError(PlayFabError error)
        {
            NetError error2 = ErrorHelper.ConvertError(error);
            this._result.error = error2;
            if (this.onError != null)
            {
                this.onError(error2);
            }
            this._result.finished = true;
            this._result = null;
        }

        private void OnResult(ExecuteCloudScriptResult result)
        {
            NetError error;
            EndPVPBotBattleResult result2;
            JsonData data = ErrorHelper.ParseCustomResponse(result, out error);
            // A null payload is treated as a failure even when error is null, and in that case
            // onError receives null.
            if ((error != null) || (data == null))
            {
                this._result.error = error;
                if (this.onError != null)
                {
                    this.onError(error);
                }
            }
            else
            {
                result2 = this.ParseData(data);
                this._result.result = result2;
                if (this.onResult != null)
                {
                    this.onResult(result2);
                }
            }
            // finished is set only after the callbacks have run, so a callback that polls the
            // AsyncResult still sees it as unfinished.
            this._result.finished = true;
            this._result = null;
        }

        private EndPVPBotBattleResult ParseData(JsonData data)
        {
            EndPVPBotBattleResult result = new EndPVPBotBattleResult();
            string str = (string) data["winLose"]["winner"];
            string str2 = (string) data["winLose"]["loser"];
            bool flag = (bool) data["winLose"]["tie"];
            // On a tie, winnerId is left empty, so callers can detect a tie by testing for an
            // empty id.
            if (flag)
            {
                result.winnerId = string.Empty;
            }
            else
            {
                result.winnerId = str;
            }
            // The server's duelPoint is raised by 1000; for example, 250 from the server is stored
            // as 1250.
            result.playerDuelPoint = (int?) (int) data["statisticsResult"]["duelPoint"];
            int? playerDuelPoint = result.playerDuelPoint;
            if (playerDuelPoint.HasValue)
            {
                result.playerDuelPoint = new int?(playerDuelPoint.GetValueOrDefault() + 1000);
            }
            // The rewards node is converted into mail data, with null passed as the first
            // argument.
            result.mail = DataModelHelper.ToMailInfo(null, data["rewards"]);
            return result;
        }
    }
}
