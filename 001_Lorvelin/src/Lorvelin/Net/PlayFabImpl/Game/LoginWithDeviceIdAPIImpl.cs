/*
 * Signs in with a device id through PlayFab's Android device-id login, optionally creating the
 * account, and requests account info in the same reply. The reply is mapped into the game's
 * LoginResult and AccountInfo. The PlayFab id is also written to the static
 * GameAPIClientImpl.userId. Execute returns the pending AsyncResult immediately, and OnLoginResult
 * or OnLoginError completes and clears it.
 */
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;

    public class LoginWithDeviceIdAPIImpl : ILoginWithDeviceIdAPI
    {
        /// <summary>
        /// Handle of the request in flight. Execute overwrites it and the handlers null it once
        /// they finish.
        /// </summary>
        private AsyncResult<LoginWithDeviceIdParameter, LoginResult, NetError> _asyncResult;
        private LoginResult _loginResult;

        public LoginWithDeviceIdAPIImpl()
        {
        }
        public NetResultCallback<LoginResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<LoginWithDeviceIdParameter, LoginResult, NetError> Execute(LoginWithDeviceIdParameter param)
        {
            this._asyncResult = new AsyncResult<LoginWithDeviceIdParameter, LoginResult, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;

            // The Android device-id login is used whatever the parameter says. param.os is only
            // forwarded as the request's OS field.
            LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest();
            request.TitleId = PlayFabSettings.TitleId;
            // If createAccount is false and the device id is unknown, PlayFab reports an error and
            // OnLoginError handles it.
            request.CreateAccount = param.createAccount;
            request.AndroidDeviceId = param.deviceId;
            request.AndroidDevice = param.deviceModel;
            request.OS = param.os;

            request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
            // Account info is requested so the handler can fill usernames, linked ids and device
            // ids.
            request.InfoRequestParameters.GetUserAccountInfo = true;

            PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoginResult, OnLoginError);

            return this._asyncResult;
        }

        private void OnLoginResult(PlayFab.ClientModels.LoginResult result)
        {
            // The shared user id is set first, so anything triggered by onResult sees the
            // signed-in user.
            GameAPIClientImpl.userId = result.PlayFabId;

            LoginResult ret = new LoginResult();
            ret.id = result.PlayFabId;

            var accountInfo = new AccountInfo();
            ret.accountInfo = accountInfo;
            accountInfo.userId = result.PlayFabId;

            // When the payload or its AccountInfo is absent, only id and userId are set.
            if (result.InfoResultPayload != null && result.InfoResultPayload.AccountInfo != null)
            {
                ret.username = result.InfoResultPayload.AccountInfo.Username;
                accountInfo.userName = result.InfoResultPayload.AccountInfo.Username;

                if(result.InfoResultPayload.AccountInfo.TitleInfo != null)
                    accountInfo.nickName = result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName;

                if (result.InfoResultPayload.AccountInfo.FacebookInfo != null)
                {
                    accountInfo.facebookId = result.InfoResultPayload.AccountInfo.FacebookInfo.FacebookId;
                    accountInfo.facebookName = result.InfoResultPayload.AccountInfo.FacebookInfo.FullName;
                }

                if (result.InfoResultPayload.AccountInfo.CustomIdInfo != null)
                {
                    accountInfo.welvinorId = result.InfoResultPayload.AccountInfo.CustomIdInfo.CustomId;
                    accountInfo.welvinorName = string.Empty;
                }

                // Android and iOS both write deviceId and deviceName, using the raw id for both.
                // With both present, the iOS block runs second and its id is kept.
                if (result.InfoResultPayload.AccountInfo.AndroidDeviceInfo != null)
                {
                    accountInfo.deviceId = result.InfoResultPayload.AccountInfo.AndroidDeviceInfo.AndroidDeviceId;
                    accountInfo.deviceName = result.InfoResultPayload.AccountInfo.AndroidDeviceInfo.AndroidDeviceId;
                }

                if (result.InfoResultPayload.AccountInfo.IosDeviceInfo != null)
                {
                    accountInfo.deviceId = result.InfoResultPayload.AccountInfo.IosDeviceInfo.IosDeviceId;
                    accountInfo.deviceName = result.InfoResultPayload.AccountInfo.IosDeviceInfo.IosDeviceId;
                }
            }

            // The result is stored before onResult runs, so a callback reading the handle finds
            // the result present but finished still false.
            this._asyncResult.result = ret;

            if (this.onResult != null)
                this.onResult(ret);

            this._asyncResult.finished = true;
            this._asyncResult = null;
        }

        private void OnLoginError(PlayFabError error)
        {
            // Maps the PlayFab error to NetError. The handle then ends with an error and no
            // result.
            NetError netError = ErrorHelper.ConvertError(error);
            this._asyncResult.error = netError;

            if (this.onError != null)
                this.onError(netError);

            this._asyncResult.finished = true;
            this._asyncResult = null;
        }
    }
}
