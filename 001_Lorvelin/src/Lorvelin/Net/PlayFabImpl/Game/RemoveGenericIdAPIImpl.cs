/*
 * Unlinks a generic service id from the current PlayFab account, identifying it by the service
 * name and user id taken from the parameter. Execute keeps the pending AsyncResult in _asyncResult
 * and returns it. The success or error handler then completes it, raises the matching callback and
 * clears the field.
 */
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class RemoveGenericIdAPIImpl : IRemoveGenericIdAPI   
    {
        public RemoveGenericIdAPIImpl () { }
        public NetResultCallback<RemoveGenericIdResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        private AsyncResult<RemoveGenericIdParameter, RemoveGenericIdResult, NetError> _asyncResult;


        public AsyncResult<RemoveGenericIdParameter, RemoveGenericIdResult, NetError> Execute (RemoveGenericIdParameter param)
        {
            _asyncResult = new AsyncResult<RemoveGenericIdParameter, RemoveGenericIdResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            RemoveGenericIDRequest request = new RemoveGenericIDRequest();
            // The GenericId object must be created before its two fields are set, or the
            // assignments below would hit a null reference.
            request.GenericId = new GenericServiceId();
            request.GenericId.ServiceName = param.serviceName;
            request.GenericId.UserId = param.genericId;
            PlayFabClientAPI.RemoveGenericID(request, OnRemoveGenericIdResult, OnRemoveGenericIdError);
            return _asyncResult;  
        }

        private void OnRemoveGenericIdResult(RemoveGenericIDResult result) {
            RemoveGenericIdResult removeGenericIdResult = new RemoveGenericIdResult();
            
            // onResult runs before the AsyncResult gets its result or is marked finished, so code
            // polling it from inside the callback sees it as pending.
            if (onResult != null) {
                onResult(removeGenericIdResult);
            }

            _asyncResult.result = removeGenericIdResult;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        private void OnRemoveGenericIdError(PlayFabError error) {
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
