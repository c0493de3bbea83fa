/*
 * Asks the "consumeAPTicket" cloud script to consume a ticket and reports the status string it
 * returns. Execute returns an unfinished AsyncResult. OnResult or OnError completes it, calls the
 * matching callback and clears the stored reference.
 */
using System;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    /// <summary>
    /// コントローラAPIに対して、チケットの消費を申請します
    /// </summary>
    public class ConsumeTicketAPIImpl : IConsumeTicketAPI
    {
        AsyncResult<ConsumeTicketParameter, ConsumeTicketResult, NetError> _result;


        #region IConsumeTicketAPI implementation

        public NetResultCallback<ConsumeTicketResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<ConsumeTicketParameter, ConsumeTicketResult, NetError> Execute (ConsumeTicketParameter param)
        {
            _result = new AsyncResult<ConsumeTicketParameter, ConsumeTicketResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            var request = new ExecuteCloudScriptRequest();
            // No FunctionParameter is set, so the request carries no arguments. The
            // ConsumeTicketParameter is only kept on the AsyncResult.
            request.FunctionName = "consumeAPTicket";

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
            // A helper error or a null payload goes to onError, and in the null-payload case the
            // error passed on may be null.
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

            var apTicketResult = this.ParseData(data);

            _result.result = apTicketResult;

            if (onResult != null) {
                onResult(apTicketResult);
            }

            // finished turns true only after onResult returns.
            _result.finished = true;
            _result = null;
        }
        #endregion

        ConsumeTicketResult ParseData(JsonData data)
        {
            ConsumeTicketResult result = new ConsumeTicketResult();

            // status is optional in the reply. When it is absent, the field keeps its default
            // value.
            if (data.Keys.Contains("status")) {
                result.status = (string)data["status"];
            }

            return result;
        }
    }
}
