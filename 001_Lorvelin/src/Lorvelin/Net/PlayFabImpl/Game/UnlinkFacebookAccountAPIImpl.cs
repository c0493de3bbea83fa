/*
 * Unlinks Facebook from the current PlayFab account. Execute sends a request with no fields and
 * stores the parameter only on the AsyncResult. It keeps the pending AsyncResult in _asyncResult
 * and returns it, and one of the two handlers later completes it and clears the field.
 */
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class UnlinkFacebookAccountAPIImpl : IUnlinkFacebookAccountAPI   
    {
        public UnlinkFacebookAccountAPIImpl () { }
        public NetResultCallback<UnlinkFacebookAccountResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        private AsyncResult<UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult, NetError> _asyncResult;

        public AsyncResult<UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult, NetError> Execute (UnlinkFacebookAccountParameter param)
        {
            _asyncResult = new AsyncResult<UnlinkFacebookAccountParameter, UnlinkFacebookAccountResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            UnlinkFacebookAccountRequest request = new UnlinkFacebookAccountRequest();
            PlayFabClientAPI.UnlinkFacebookAccount(request, OnUnlinkFacebookAccountResult, OnUnlinkFacebookAccountError);

            return _asyncResult;         
        }

        /// <summary>
        /// PlayFab's type is named in full because an enclosing namespace has its own
        /// UnlinkFacebookAccountResult, which is the type this handler builds and reports.
        /// </summary>
        private void OnUnlinkFacebookAccountResult(PlayFab.ClientModels.UnlinkFacebookAccountResult result) {
            UnlinkFacebookAccountResult unlinkResult = new UnlinkFacebookAccountResult();
            
            // onResult runs before result and finished are set, so the AsyncResult reads as
            // pending inside the callback.
            if (onResult != null) {
                onResult(unlinkResult);
            }

            _asyncResult.result = unlinkResult;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        private void OnUnlinkFacebookAccountError(PlayFabError error) {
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
