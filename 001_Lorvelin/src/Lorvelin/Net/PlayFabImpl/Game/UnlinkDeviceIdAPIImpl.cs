/*
 * Unlinks an Android device id, taken from param.deviceId, from the current PlayFab account.
 * Execute keeps the pending AsyncResult in _asyncResult, sends the Android unlink request and
 * returns the AsyncResult. The Android success or error handler then completes it, raises the
 * matching callback and clears the field.
 */
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class UnlinkDeviceIdAPIImpl : IUnlinkDeviceIdAPI   
    {
        public UnlinkDeviceIdAPIImpl () { }
        public NetResultCallback<UnlinkDeviceIdResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        /// <summary>
        /// Holds the call in flight; a new Execute replaces it, so calls must not overlap.
        /// </summary>
        private AsyncResult<UnlinkDeviceIdParameter, UnlinkDeviceIdResult, NetError> _asyncResult;


        public AsyncResult<UnlinkDeviceIdParameter, UnlinkDeviceIdResult, NetError> Execute (UnlinkDeviceIdParameter param)
        {
            _asyncResult = new AsyncResult<UnlinkDeviceIdParameter, UnlinkDeviceIdResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            UnlinkAndroidDeviceIDRequest request = new UnlinkAndroidDeviceIDRequest();
            request.AndroidDeviceId = param.deviceId;
            PlayFabClientAPI.UnlinkAndroidDeviceID(request, OnUnlinkAndroidDeviceResult, OnUnlinkAndroidDeviceError);
            
            return _asyncResult;  
        }


        private void OnUnlinkAndroidDeviceResult(UnlinkAndroidDeviceIDResult result) {
            UnlinkDeviceIdResult unlinkDeviceIdResult = new UnlinkDeviceIdResult();
            // The result is stored before onResult runs, so the callback can read it from the
            // AsyncResult while finished is still false.
            _asyncResult.result = unlinkDeviceIdResult;


            if (onResult != null) {
                onResult(unlinkDeviceIdResult);
            }

            _asyncResult.finished = true;
            _asyncResult = null;
        }

        private void OnUnlinkAndroidDeviceError(PlayFabError error) {
            NetError netError = ErrorHelper.ConvertError(error);
            // The converted error is stored first, then passed to onError; only after that is the
            // call marked finished and released.
            _asyncResult.error = netError;
            if (onError != null) {
                onError(netError);
            }

            _asyncResult.finished = true;
            _asyncResult = null;
        }

        private void OnUnlinkIOSDeviceIdResult(UnlinkIOSDeviceIDResult result) {
            UnlinkDeviceIdResult unlinkDeviceIdResult = new UnlinkDeviceIdResult();
            _asyncResult.result = unlinkDeviceIdResult;

            if (onResult != null) {
                onResult(unlinkDeviceIdResult);
            }

            _asyncResult.finished = true;
            _asyncResult = null;
        }

        private void OnUnlinkIOSDeviceIdError(PlayFabError error) {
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
