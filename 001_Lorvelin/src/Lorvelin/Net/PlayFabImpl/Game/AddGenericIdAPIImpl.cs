/*
 * Attaches a generic service id to the PlayFab account. Execute copies param.serviceName and
 * param.genericId into a GenericServiceId, sends AddGenericID, and returns an AsyncResult for the
 * reply handlers to complete. Each handler stores the result, or a NetError from
 * ErrorHelper.ConvertError, and calls the matching optional callback. It then marks the
 * AsyncResult finished and clears the field, so one call per instance is pending at a time.
 */
using PlayFab;
using LitJson;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game {
    public class AddGenericIdAPIImpl : IAddGenericIdAPI {
        private AsyncResult<AddGenericIdParameter, AddGenericIdResult, NetError> _asyncResult;

        public NetResultCallback<AddGenericIdResult> onResult {
            get;
            set;
        }

        public NetworkErrorCallback<NetError> onError {
            get;
            set;
        }

        public AsyncResult<AddGenericIdParameter, AddGenericIdResult, NetError> Execute(AddGenericIdParameter param){
            _asyncResult = new AsyncResult<AddGenericIdParameter, AddGenericIdResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            PlayFab.ClientModels.AddGenericIDRequest req = new PlayFab.ClientModels.AddGenericIDRequest();
            
            req.GenericId = new GenericServiceId();
            req.GenericId.ServiceName = param.serviceName;
            req.GenericId.UserId = param.genericId;
            PlayFabClientAPI.AddGenericID(req,OnAddGenericIdResult,OnAddGenericIdError);
            return _asyncResult;
        }

        private void OnAddGenericIdResult(PlayFab.ClientModels.AddGenericIDResult result){
            // The PlayFab reply is not read, so callers receive an empty AddGenericIdResult.
            // onResult runs before the result is stored and finished is set.
            Lorvelin.Net.AddGenericIdResult addGenericIdres = new Lorvelin.Net.AddGenericIdResult();
            if(onResult != null){
                onResult(addGenericIdres);
            }
            _asyncResult.result = addGenericIdres;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        private void OnAddGenericIdError(PlayFabError error){
            NetError ne = ErrorHelper.ConvertError(error);
            _asyncResult.error = ne;
            
            if(onError != null){
                onError(ne);
            }
            _asyncResult.finished = true;
            _asyncResult = null;
        }
    }
}
