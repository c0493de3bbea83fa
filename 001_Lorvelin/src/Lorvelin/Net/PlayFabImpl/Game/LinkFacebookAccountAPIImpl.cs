/*
 * Links a Facebook access token to the PlayFab account that is signed in, and reports the outcome
 * two ways: through the returned AsyncResult handle and through the optional onResult and onError
 * delegates. Execute fills the handle, starts the PlayFab call and returns at once, before the
 * server has replied. One of the two private handlers later completes the handle, sets finished
 * and clears the field.
 */
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;

    public class LinkFacebookAccountAPIImpl : ILinkFacebookAccountAPI
    {
        /// <summary>
        /// Handle for the request in flight. Execute replaces it on each call and the handlers set
        /// it to null, so an instance tracks one request at a time.
        /// </summary>
        private AsyncResult<LinkFacebookAccountParameter, LinkFacebookAccountResult, NetError> _asyncResult;

        public LinkFacebookAccountAPIImpl()
        {
        }
        public NetResultCallback<LinkFacebookAccountResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<LinkFacebookAccountParameter, LinkFacebookAccountResult, NetError> Execute(LinkFacebookAccountParameter param)
        {
            this._asyncResult = new AsyncResult<LinkFacebookAccountParameter, LinkFacebookAccountResult, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;

            LinkFacebookAccountRequest request = new LinkFacebookAccountRequest();
            request.AccessToken = param.facebookToken;

            PlayFabClientAPI.LinkFacebookAccount(request, OnLinkFacebookAccountResult, OnLinkFacebookAccountError);

            return this._asyncResult;
        }

        private void OnLinkFacebookAccountResult(PlayFab.ClientModels.LinkFacebookAccountResult result)
        {
            // No content of PlayFab's reply is read, so success always produces an empty
            // LinkFacebookAccountResult.
            LinkFacebookAccountResult ret = new LinkFacebookAccountResult();

            if (this.onResult != null)
                this.onResult(ret);

            // The result is stored only after onResult returns, so a callback that inspects the
            // handle still sees result unset and finished false.
            this._asyncResult.result = ret;
            this._asyncResult.finished = true;
            this._asyncResult = null;
        }

        private void OnLinkFacebookAccountError(PlayFabError error)
        {
            NetError netError = ErrorHelper.ConvertError(error);
            this._asyncResult.error = netError;

            if (this.onError != null)
                this.onError(netError);

            this._asyncResult.finished = true;
            this._asyncResult = null;
        }
    }
}
