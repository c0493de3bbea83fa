/*
 * Asks the "ConfirmMakeFriends" cloud script to confirm a friend request and reports only whether
 * the call succeeded. Execute returns an unfinished AsyncResult. OnResult or OnError later
 * completes it, invokes the matching callback and clears the stored reference, so each instance
 * tracks one request at a time.
 */
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class ConfirmMakeFriendAPIImpl : IConfirmMakeFriendAPI
    {
        AsyncResult<ConfirmMakeFriendParameter, ConfirmMakeFriendResult, NetError> _result;


        #region IConfirmMakeFriendAPI implementation

        public NetResultCallback<ConfirmMakeFriendResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<ConfirmMakeFriendParameter, ConfirmMakeFriendResult, NetError> Execute (ConfirmMakeFriendParameter param)
        {
            _result = new AsyncResult<ConfirmMakeFriendParameter, ConfirmMakeFriendResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            var request = new ExecuteCloudScriptRequest();
            var paramData = ParameterHelper.ToParamData(param);
            request.FunctionName = "ConfirmMakeFriends";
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
            // An error from the helper and a null payload both go to onError. In the null-payload
            // case the error passed on can itself be null.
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
            
            var matchResult = this.ParseData(data);
            
            _result.result = matchResult;
            
            if (onResult != null) {
                onResult(matchResult);
            }
            
            // The result is stored before onResult runs, but finished turns true only afterwards.
            _result.finished = true;
            _result = null;
        }
        #endregion

        /// <summary>
        /// The reply payload is ignored. A successful call always yields an empty
        /// ConfirmMakeFriendResult, so success is the only information returned.
        /// </summary>
        ConfirmMakeFriendResult ParseData(JsonData data)
        {
            var result = new ConfirmMakeFriendResult();
            return result;
        }

    }
}
