/*
 * Starts a PVP battle through the "startChallenge" cloud script. The outcome is reported both
 * through the returned AsyncResult and through the onResult/onError callbacks. Execute fills a
 * fresh AsyncResult, sends the request and returns at once. PlayFab later calls OnResult or
 * OnError, which completes that object, invokes the matching callback and drops the stored
 * reference.
 */
using System;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class BeginPVPBattleAPIImpl : IBeginPVPBattleAPI
    {
        /// <summary>
        /// Holds the request in flight, one per instance. A second Execute before the reply
        /// replaces it, so the callback then completes only the newer one.
        /// </summary>
        AsyncResult<BeginPVPBattleParameter, BeginPVPBattleResult, NetError> _result;


        #region IBeginPVPBattleAPI implementation

        public NetResultCallback<BeginPVPBattleResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<BeginPVPBattleParameter, BeginPVPBattleResult, NetError> Execute (BeginPVPBattleParameter param)
        {
            _result = new AsyncResult<BeginPVPBattleParameter, BeginPVPBattleResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            var request = new ExecuteCloudScriptRequest();
            var paramData = ParameterHelper.ToParamData(param);
            request.FunctionName = "startChallenge";
            request.FunctionParameter = paramData;

            PlayFabClientAPI.ExecuteCloudScript(
                request,
                OnResult,
                OnError,
                null
            );

            return _result;
        }

        /// <summary>
        /// エラー発生時に呼ばれます
        /// </summary>
        /// <param name="error">Error.</param>
        void OnError (PlayFabError error)
        {
            var netError = ErrorHelper.ConvertError(error);

            _result.error = netError;

            if (onError != null) {
                onError(netError);
            }

            _result.finished = true;
            _result = null;
        }

        /// <summary>
        /// APIリクエストの結果に呼ばれます.
        /// </summary>
        /// <param name="result">Result.</param>
        void OnResult (ExecuteCloudScriptResult result)
        {
            NetError error = null;
            var data = ErrorHelper.ParseCustomResponse(result, out error);
            // Both a server-side error and an empty payload take the error path. When there is no
            // error but data is null, null is what gets stored and passed to onError.
            if ((error != null) || (data == null)) {
                // エラーレスポンス
                _result.error = error;
                if (onError != null) {
                    onError(error);
                }
                _result.finished = true;
                _result = null;
                return;
            }

            var battleResult = this.ParseData(data);
            // rivalId is copied from the request parameter rather than read from the response, so
            // the rival the caller chose is always on the result.
            battleResult.battle.rivalId = _result.parameter.rivalId;

            _result.result = battleResult;

            if (onResult != null) {
                onResult(battleResult);
            }

            // finished becomes true only after onResult returns, so code inside onResult that
            // inspects the AsyncResult still sees it unfinished.
            _result.finished = true;
            _result = null;
        }

        #endregion

        BeginPVPBattleResult ParseData(JsonData data)
        {
            var result = new BeginPVPBattleResult();
            result.battle = new PVPBattleInfo();
            result.mail = new MailInfo();

            // pvpStartBattle is read without a key check, unlike rivalPsnId below, so the response
            // must contain it.
            DataModelHelper.ToPVPBattleInfo(result.battle, data["pvpStartBattle"]);

            // When rivalPsnId is absent, rivalNotificationId keeps its default value.
            if (data.Keys.Contains("rivalPsnId"))
            {
                result.rivalNotificationId = (string)data["rivalPsnId"];
            }

            return result;
        }

    }
}
