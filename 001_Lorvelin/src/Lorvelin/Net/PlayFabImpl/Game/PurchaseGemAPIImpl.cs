/*
 * Adds the requested amount to the player's HC virtual currency through PlayFab's
 * AddUserVirtualCurrency call and reports the new balance as gem. Execute keeps the pending
 * AsyncResult in _asyncResult and returns it. The success or error handler completes that object
 * and clears the field.
 */
using Lorvelin.Net;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class PurchaseGemAPIImpl : IPurchaseGemAPI
    {
        #region ~public
        public NetResultCallback<PurchaseGemResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<PurchaseGemParameter, PurchaseGemResult, NetError> Execute(PurchaseGemParameter param)
        {
            this._asyncResult = new AsyncResult<PurchaseGemParameter, PurchaseGemResult, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;

            AddUserVirtualCurrencyRequest request = new AddUserVirtualCurrencyRequest();
            request.VirtualCurrency = "HC";
            request.Amount = param.amount;

            PlayFabClientAPI.AddUserVirtualCurrency(
                request,
                this.OnAddUserVirtualCurrencyResult,
                this.OnAddUserVirtualCurrencyError
            );

            return this._asyncResult;
        }
        #endregion ~public

        #region ~private
        private AsyncResult<PurchaseGemParameter, PurchaseGemResult, NetError> _asyncResult;

        /// <summary>
        /// onResult runs before result and finished are set here. A handler that reads the returned
        /// AsyncResult therefore still sees finished as false and no result.
        /// </summary>
        private void OnAddUserVirtualCurrencyResult(ModifyUserVirtualCurrencyResult result)
        {
            PurchaseGemResult converted = new PurchaseGemResult();
            converted.gem = result.Balance;

            if (this.onResult != null)
            {
                this.onResult(converted);
            }

            this._asyncResult.result = converted;
            this._asyncResult.finished = true;
            this._asyncResult = null;
        }

        /// <summary>
        /// The stored error and the callback both receive the same converted NetError.
        /// </summary>
        private void OnAddUserVirtualCurrencyError(PlayFabError error)
        {
            NetError convertedError = ErrorHelper.ConvertError(error);

            this._asyncResult.error = convertedError;
            if (this.onError != null)
            {
                onError(convertedError);
            }

            this._asyncResult.finished = true;
            this._asyncResult = null;
        }
        #endregion ~private
    }
}
