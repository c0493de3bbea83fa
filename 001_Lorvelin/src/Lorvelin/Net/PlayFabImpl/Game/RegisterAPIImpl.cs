/*
 * Registers a new PlayFab account from the username, password and email in the parameter, for the
 * title configured in PlayFabSettings, and reports the new PlayFab id. Execute keeps the pending
 * AsyncResult in _asyncResult and returns it. One of the two handlers later fills it, raises the
 * callback and clears the fields.
 */
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class RegisterAPIImpl : IRegisterAPI   
    {
        public RegisterAPIImpl () { }
        public NetResultCallback<RegisterResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        private AsyncResult<RegisterParameter, RegisterResult, NetError> _asyncResult;
        /// <summary>
        /// Only set while the success handler runs; both handlers reset it to null.
        /// </summary>
        private RegisterResult _registerResult;


        public AsyncResult<RegisterParameter, RegisterResult, NetError> Execute (RegisterParameter param)
        {
            _asyncResult = new AsyncResult<RegisterParameter, RegisterResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest{
                TitleId = PlayFabSettings.TitleId,                 
                Username = param.username,
                Password = param.password,
                Email = param.email,
            };
            PlayFabClientAPI.RegisterPlayFabUser(request, OnRegisterResult, OnRegisterError);

            return _asyncResult;         
        }
            
        private void OnRegisterResult(RegisterPlayFabUserResult result) {
            _registerResult = new RegisterResult();
            _registerResult.id = result.PlayFabId;

            // The result is stored before onResult runs, so a callback that reads the AsyncResult
            // already sees it, though finished is still false.
            _asyncResult.result = _registerResult;
            if (onResult != null) {
                onResult(_registerResult);
            }
            _asyncResult.finished = true;
            _registerResult = null;
            _asyncResult = null;
        }

        private void OnRegisterError(PlayFabError error) {
            NetError netError = ErrorHelper.ConvertError(error);
            _asyncResult.error = netError;
            if (onError != null) {
                onError(netError);
            }

            _asyncResult.finished = true;
            _registerResult = null;
            _asyncResult = null;
        }
    }
}
