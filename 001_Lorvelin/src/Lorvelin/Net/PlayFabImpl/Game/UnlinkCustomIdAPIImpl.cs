/*
 * Unlinks the given custom id from the current PlayFab account. Execute saves the pending
 * AsyncResult in _asyncResult, sends the request with param.customId and returns the AsyncResult.
 * One of the two handlers then completes it and clears the field.
 */
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class UnlinkCustomIdAPIImpl : IUnlinkCustomIdAPI   
    {
        public UnlinkCustomIdAPIImpl () { }
        public NetResultCallback<UnlinkCustomIdResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        /// <summary>
        /// Shared by Execute and both handlers. Only one call should be pending, since each Execute
        /// replaces this field.
        /// </summary>
        private AsyncResult<UnlinkCustomIdParameter, UnlinkCustomIdResult, NetError> _asyncResult;


        public AsyncResult<UnlinkCustomIdParameter, UnlinkCustomIdResult, NetError> Execute (UnlinkCustomIdParameter param)
        {
            _asyncResult = new AsyncResult<UnlinkCustomIdParameter, UnlinkCustomIdResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            UnlinkCustomIDRequest request = new UnlinkCustomIDRequest();
            request.CustomId = param.customId;
            PlayFabClientAPI.UnlinkCustomID(request, OnUnlinkCustomIDResult, OnUnlinkCustomIDError);
            return _asyncResult;  
        }

        private void OnUnlinkCustomIDResult(UnlinkCustomIDResult result) {
            UnlinkCustomIdResult unlinkCustomIdResult = new UnlinkCustomIdResult();
            
            // The reply carries no data, so an empty result is reported; the callback runs before
            // the AsyncResult is marked finished.
            if (onResult != null) {
                onResult(unlinkCustomIdResult);
            }

            _asyncResult.result = unlinkCustomIdResult;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        private void OnUnlinkCustomIDError(PlayFabError error) {
            NetError netError = ErrorHelper.ConvertError(error);
            _asyncResult.error = netError;
            if (onError != null) {
                onError(netError);
            }

            _asyncResult.finished = true;
            _asyncResult = null;
        }
    }
}
