/*
 * Fetches a PlayFab account record and flattens it into the game's AccountInfo. Execute adds a
 * user id or a display name to the request only when that value is non-empty.
 * OnGetAccountInfoResult copies the linked identities into the result, and OnGetAccountInfoError
 * converts the failure through ErrorHelper. Both callbacks mark the shared _asyncResult finished
 * and then clear it, so one instance tracks only its latest call.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;
    using PlayFab.ClientModels;
    using System;
    using System.Runtime.CompilerServices;

    public class GetAccountInfoAPIImpl : IGetAccountInfoAPI, INetAPI, INetGameAPI, INetGameAPI<GetAccountInfoParameter, global::GetAccountInfoResult, NetError>
    {
        private AsyncResult<GetAccountInfoParameter, global::GetAccountInfoResult, NetError> _asyncResult;

        public AsyncResult<GetAccountInfoParameter, global::GetAccountInfoResult, NetError> Execute(GetAccountInfoParameter param)
        {
            this._asyncResult = new AsyncResult<GetAccountInfoParameter, global::GetAccountInfoResult, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;
            GetAccountInfoRequest request = new GetAccountInfoRequest();
            // Empty strings are treated the same as null, so the request field stays unset instead
            // of carrying an empty value. With neither value set, the request carries no
            // identifier at all.
            if (!string.IsNullOrEmpty(param.userId))
            {
                request.PlayFabId = param.userId;
            }
            if (!string.IsNullOrEmpty(param.nickName))
            {
                request.TitleDisplayName = param.nickName;
            }
            PlayFabClientAPI.GetAccountInfo(request, new Action<GetAccountInfoResult>(this.OnGetAccountInfoResult), new Action<PlayFabError>(this.OnGetAccountInfoError), null);
            return this._asyncResult;
        }

        private void OnGetAccountInfoError(PlayFabError error)
        {
            NetError error2 = ErrorHelper.ConvertError(error);
            this._asyncResult.error = error2;
            if (this.onError != null)
            {
                this.onError(error2);
            }
            this._asyncResult.finished = true;
            this._asyncResult = null;
        }

        /// <summary>
        /// onResult runs before result and finished are stored on the AsyncResult, so a callback
        /// that reads the AsyncResult sees result still unset. The error path works the other way
        /// round and stores the error before firing onError.
        /// </summary>
        private void OnGetAccountInfoResult(GetAccountInfoResult result)
        {
            global::GetAccountInfoResult result2 = new global::GetAccountInfoResult();
            AccountInfo info = new AccountInfo();
            result2.accountInfo = info;
            info.userId = result.AccountInfo.PlayFabId;
            info.userName = result.AccountInfo.Username;
            if (result.AccountInfo != null)
            {
                if (result.AccountInfo.TitleInfo != null)
                {
                    info.nickName = result.AccountInfo.TitleInfo.DisplayName;
                }
                // A linked social-login record supplies both an id and a full name.
                if (result.AccountInfo.FacebookInfo != null)
                {
                    info.facebookId = result.AccountInfo.FacebookInfo.FacebookId;
                    info.facebookName = result.AccountInfo.FacebookInfo.FullName;
                }
                if (result.AccountInfo.CustomIdInfo != null)
                {
                    // The custom id is stored as welvinorId. welvinorName is always empty because
                    // the backend gives no name for it.
                    info.welvinorId = result.AccountInfo.CustomIdInfo.CustomId;
                    info.welvinorName = string.Empty;
                }
                // Device fields take the Android id first and then the iOS id, so when both are
                // linked the iOS id wins. In both cases deviceName simply repeats the id.
                if (result.AccountInfo.AndroidDeviceInfo != null)
                {
                    info.deviceId = result.AccountInfo.AndroidDeviceInfo.AndroidDeviceId;
                    info.deviceName = result.AccountInfo.AndroidDeviceInfo.AndroidDeviceId;
                }
                if (result.AccountInfo.IosDeviceInfo != null)
                {
                    info.deviceId = result.AccountInfo.IosDeviceInfo.IosDeviceId;
                    info.deviceName = result.AccountInfo.IosDeviceInfo.IosDeviceId;
                }
            }
            if (this.onResult != null)
            {
                this.onResult(result2);
            }
            this._asyncResult.result = result2;
            this._asyncResult.finished = true;
            this._asyncResult = null;
        }

        public NetResultCallback<global::GetAccountInfoResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }
    }
}
