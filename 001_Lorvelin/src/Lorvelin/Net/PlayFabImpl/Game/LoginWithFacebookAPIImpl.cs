/*
 * Signs in to PlayFab with a Facebook access token, optionally creating the account, and requests
 * account info in the same reply. The PlayFab id is saved to the static GameAPIClientImpl.userId,
 * and the reply is mapped into the game's LoginResult and AccountInfo. Execute returns the pending
 * AsyncResult right away. OnLoginWithFacebookResult or OnLoginWithFacebookError later completes
 * it, calls the matching delegate and clears the field.
 */
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;

    public class LoginWithFacebookAPIImpl : ILoginWithFacebookAPI
    {
        /// <summary>
        /// The single in-flight handle. Execute replaces it on each call, so overlapping calls on
        /// one instance share this field.
        /// </summary>
        private AsyncResult<LoginWithFacebookParameter, LoginResult, NetError> _asyncResult;

        public LoginWithFacebookAPIImpl()
        {
        }
        public NetResultCallback<LoginResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<LoginWithFacebookParameter, LoginResult, NetError> Execute(LoginWithFacebookParameter param)
        {
            this._asyncResult = new AsyncResult<LoginWithFacebookParameter, LoginResult, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;

            LoginWithFacebookRequest request = new LoginWithFacebookRequest();
            request.AccessToken = param.facebookToken;
            // Without createAccount, a token with no linked PlayFab account ends in
            // OnLoginWithFacebookError.
            request.CreateAccount = param.createAccount;

            request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
            // Requests the account-info block that the success handler copies into AccountInfo.
            request.InfoRequestParameters.GetUserAccountInfo = true;

            PlayFabClientAPI.LoginWithFacebook(request, OnLoginWithFacebookResult, OnLoginWithFacebookError);

            return this._asyncResult;
        }

        private void OnLoginWithFacebookResult(PlayFab.ClientModels.LoginResult result)
        {
            // The shared user id is updated before the result is built and delivered.
            GameAPIClientImpl.userId = result.PlayFabId;

            LoginResult ret = new LoginResult();
            ret.id = result.PlayFabId;

            var accountInfo = new AccountInfo();
            ret.accountInfo = accountInfo;
            accountInfo.userId = result.PlayFabId;

            // If the payload or AccountInfo is missing, username stays unset and AccountInfo holds
            // only userId.
            if (result.InfoResultPayload != null && result.InfoResultPayload.AccountInfo != null)
            {
                ret.username = result.InfoResultPayload.AccountInfo.Username;
                accountInfo.userName = result.InfoResultPayload.AccountInfo.Username;

                if(result.InfoResultPayload.AccountInfo.TitleInfo != null)
                    accountInfo.nickName = result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName;

                // facebookId and facebookName are taken from the reply, not from the token that
                // was sent.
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

                if (result.InfoResultPayload.AccountInfo.AndroidDeviceInfo != null)
                {
                    accountInfo.deviceId = result.InfoResultPayload.AccountInfo.AndroidDeviceInfo.AndroidDeviceId;
                    accountInfo.deviceName = result.InfoResultPayload.AccountInfo.AndroidDeviceInfo.AndroidDeviceId;
                }

                // This iOS block runs after the Android one, so when both are present its id ends
                // up in deviceId and deviceName.
                if (result.InfoResultPayload.AccountInfo.IosDeviceInfo != null)
                {
                    accountInfo.deviceId = result.InfoResultPayload.AccountInfo.IosDeviceInfo.IosDeviceId;
                    accountInfo.deviceName = result.InfoResultPayload.AccountInfo.IosDeviceInfo.IosDeviceId;
                }
            }

            // onResult is called before the handle is filled, so the handle shows no result and
            // finished false during the callback.
            if (this.onResult != null)
                this.onResult(ret);

            this._asyncResult.result = ret;
            this._asyncResult.finished = true;
            this._asyncResult = null;
        }

        private void OnLoginWithFacebookError(PlayFabError error)
        {
            // The converted error is stored on the handle, which is then finished without a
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
