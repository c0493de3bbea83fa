/*
 * Signs in to PlayFab with a custom id, optionally creating the account, and requests account info
 * in the same reply. On success the PlayFab id goes to the static GameAPIClientImpl.userId, and
 * the reply is mapped into the game's LoginResult and AccountInfo. Execute returns the pending
 * AsyncResult at once. One of the two handlers later completes it, fires the matching delegate and
 * clears the field.
 */
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;

    public class LoginWithCustomIdAPIImpl : ILoginWithCustomIdAPI
    {
        /// <summary>
        /// Pending-request handle shared by Execute and the handlers. A later Execute replaces it,
        /// so one instance tracks one request at a time.
        /// </summary>
        private AsyncResult<LoginWithCustomIdParameter, LoginResult, NetError> _asyncResult;

        public LoginWithCustomIdAPIImpl()
        {
        }
        public NetResultCallback<LoginResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<LoginWithCustomIdParameter, LoginResult, NetError> Execute(LoginWithCustomIdParameter param)
        {
            this._asyncResult = new AsyncResult<LoginWithCustomIdParameter, LoginResult, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;

            LoginWithCustomIDRequest request = new LoginWithCustomIDRequest();
            request.CustomId = param.customId;
            // When createAccount is false, an unknown custom id makes the login fail, and the
            // failure arrives through OnLoginWithCustomIdError.
            request.CreateAccount = param.createAccount;

            request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
            // Requests the account-info block mapped in OnLoginWithCustomIdResult.
            request.InfoRequestParameters.GetUserAccountInfo = true;

            PlayFabClientAPI.LoginWithCustomID(request, OnLoginWithCustomIdResult, OnLoginWithCustomIdError);

            return this._asyncResult;
        }

        private void OnLoginWithCustomIdResult(PlayFab.ClientModels.LoginResult result)
        {
            // The shared user id is updated before any callback, so listeners see the new user.
            GameAPIClientImpl.userId = result.PlayFabId;

            // Unlike the password login, username is not preset from the request and stays unset
            // unless the reply carries account info.
            LoginResult ret = new LoginResult();
            ret.id = result.PlayFabId;

            var accountInfo = new AccountInfo();
            ret.accountInfo = accountInfo;
            accountInfo.userId = result.PlayFabId;

            // A reply without InfoResultPayload or AccountInfo yields an AccountInfo holding only
            // userId.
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
                    // The custom id is copied into welvinorId, and welvinorName is always blanked
                    // here.
                    accountInfo.welvinorId = result.InfoResultPayload.AccountInfo.CustomIdInfo.CustomId;
                    accountInfo.welvinorName = string.Empty;
                }

                if (result.InfoResultPayload.AccountInfo.AndroidDeviceInfo != null)
                {
                    accountInfo.deviceId = result.InfoResultPayload.AccountInfo.AndroidDeviceInfo.AndroidDeviceId;
                    accountInfo.deviceName = result.InfoResultPayload.AccountInfo.AndroidDeviceInfo.AndroidDeviceId;
                }

                // This block runs after the Android one, so when both exist the iOS id is the one
                // kept in deviceId and deviceName.
                if (result.InfoResultPayload.AccountInfo.IosDeviceInfo != null)
                {
                    accountInfo.deviceId = result.InfoResultPayload.AccountInfo.IosDeviceInfo.IosDeviceId;
                    accountInfo.deviceName = result.InfoResultPayload.AccountInfo.IosDeviceInfo.IosDeviceId;
                }
            }

            // onResult runs before the handle is filled, so during the callback the handle still
            // has no result and finished is false.
            if (this.onResult != null)
                this.onResult(ret);

            this._asyncResult.result = ret;
            this._asyncResult.finished = true;
            this._asyncResult = null;
        }

        private void OnLoginWithCustomIdError(PlayFabError error)
        {
            // Converts the PlayFab error and stores it on the handle. The handle is then finished
            // without a result.
            NetError netError = ErrorHelper.ConvertError(error);
            this._asyncResult.error = netError;

            if (this.onError != null)
                this.onError(netError);

            this._asyncResult.finished = true;
            this._asyncResult = null;
        }
    }
}
