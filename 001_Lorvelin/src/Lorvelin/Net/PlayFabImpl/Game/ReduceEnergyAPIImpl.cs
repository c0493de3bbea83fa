/*
 * Subtracts energy from the player by asking PlayFab to take param.energy units of the "AP"
 * virtual currency, and reports the new balance. Execute creates the AsyncResult it returns, keeps
 * it in _asyncResult and sends the request. Either the success handler or the error handler later
 * completes that same object and then releases the field.
 */
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class ReduceEnergyAPIImpl : IReduceEnergyAPI   
    {
        public ReduceEnergyAPIImpl() { }
        public NetResultCallback<ReduceEnergyResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        /// <summary>
        /// Holds the pending call's result object. Calls must not overlap, because a second Execute
        /// replaces this field before the first reply arrives.
        /// </summary>
        private AsyncResult<ReduceEnergyParameter, ReduceEnergyResult, NetError> _asyncResult;

        public AsyncResult<ReduceEnergyParameter, ReduceEnergyResult, NetError> Execute (ReduceEnergyParameter param)
        {
            _asyncResult = new AsyncResult<ReduceEnergyParameter, ReduceEnergyResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            SubtractUserVirtualCurrencyRequest request = new SubtractUserVirtualCurrencyRequest{
                VirtualCurrency = "AP",
                Amount = param.energy,
            };
            PlayFabClientAPI.SubtractUserVirtualCurrency(request, OnSubtractUserVirtualCurrencyResult, OnSubtractUserVirtualCurrencyError);

            return _asyncResult;         
        }

        private void OnSubtractUserVirtualCurrencyResult(ModifyUserVirtualCurrencyResult result) {
            ReduceEnergyResult reduceEnergyResult = new ReduceEnergyResult();
            // Balance is the currency's balance after the subtraction, so this is the energy left,
            // not the amount removed.
            reduceEnergyResult.energy = result.Balance;

            // The callback runs before result and finished are set, so inside onResult the
            // returned AsyncResult still reads as unfinished.
            if (onResult != null) {
                onResult(reduceEnergyResult);
            }

            _asyncResult.result = reduceEnergyResult;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        private void OnSubtractUserVirtualCurrencyError(PlayFabError error) {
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
