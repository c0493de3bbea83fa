/*
 * Signs in with a PlayFab username and password and asks for the user's account info in the same
 * reply. It then turns the PlayFab login reply into the game's LoginResult and AccountInfo.
 * Execute builds the request, starts the call and returns the pending AsyncResult, and
 * OnLoginResult or OnLoginError finishes it later. On success the PlayFab id is also written to
 * the static GameAPIClientImpl.userId, which the other login classes in this package set as well.
 */
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;

    public class LoginAPIImpl : ILoginAPI
    {
        /// <summary>
        /// Holds the pending request between Execute and a handler. It is replaced on every Execute
        /// and cleared when the call ends.
        /// </summary>
        private AsyncResult<LoginParameter, LoginResult, NetError> _asyncResult;

        public LoginAPIImpl()
        {
        }
        public NetResultCallback<LoginResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<LoginParameter, LoginResult, NetError> Execute(LoginParameter param)
        {
            this._asyncResult = new AsyncResult<LoginParameter, LoginResult, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;

            LoginWithPlayFabRequest request = new LoginWithPlayFabRequest();
            // The title id comes from the global PlayFab settings, so they must be configured
            // before Execute runs.
            request.TitleId = PlayFabSettings.TitleId;
            request.Username = param.username;
            request.Password = param.password;

            request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
            // Asks for the account-info block that OnLoginResult reads. Without it, only id,
            // username and password would be filled in.
            request.InfoRequestParameters.GetUserAccountInfo = true;

            PlayFabClientAPI.LoginWithPlayFab(request, OnLoginResult, OnLoginError);

            return this._asyncResult;
        }

        private void OnLoginResult(PlayFab.ClientModels.LoginResult result)
        {
            // The shared user id is set before the result is built, so code run from onResult
            // already sees the new user.
            GameAPIClientImpl.userId = result.PlayFabId;

            LoginResult ret = new LoginResult();
            ret.id = result.PlayFabId;
            // Username and password start as the values sent in the request. Username is
            // overwritten below whenever the reply carries account info.
            ret.username = this._asyncResult.parameter.username;
            ret.password = this._asyncResult.parameter.password;

            var accountInfo = new AccountInfo();
            ret.accountInfo = accountInfo;
            accountInfo.userId = result.PlayFabId;

            // Both levels are checked. If either is missing, AccountInfo keeps only userId and the
            // other fields stay unset.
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

                // The Android and iOS blocks write the same two fields, and deviceName is set to
                // the raw device id. If both blocks are present, the iOS values are assigned last
                // and win.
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

            // Here the handle receives its result before onResult runs. A callback therefore sees
            // result set but finished still false.
            this._asyncResult.result = ret;

            if (this.onResult != null)
                this.onResult(ret);

            this._asyncResult.finished = true;
            this._asyncResult = null;
        }

        private void OnLoginError(PlayFabError error)
        {
            NetError netError = ErrorHelper.ConvertError(error);
            // ErrorHelper maps the PlayFab error to the game's NetError. The handle is completed
            // with an error and no result.
            this._asyncResult.error = netError;

            if (this.onError != null)
                this.onError(netError);

            this._asyncResult.finished = true;
            this._asyncResult = null;
        }
    }
}
