/*
 * Takes param.amount units of the "OE" virtual currency from the player through PlayFab and
 * reports the remaining balance as onlineEnergy. Execute saves the pending AsyncResult in
 * _asyncResult and returns it. The success or error handler then completes it, raises the matching
 * callback and drops the field.
 */
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class SubstractOnlineEnergyAPIImpl : ISubstractOnlineEnergyAPI   
    {
        public SubstractOnlineEnergyAPIImpl() { }
        public NetResultCallback<SubstractOnlineEnergyResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        /// <summary>
        /// Points at the call in flight; a second Execute before a reply would replace it.
        /// </summary>
        private AsyncResult<SubstractOnlineEnergyParameter, SubstractOnlineEnergyResult, NetError> _asyncResult;

        public AsyncResult<SubstractOnlineEnergyParameter, SubstractOnlineEnergyResult, NetError> Execute (SubstractOnlineEnergyParameter param)
        {
            _asyncResult = new AsyncResult<SubstractOnlineEnergyParameter, SubstractOnlineEnergyResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            SubtractUserVirtualCurrencyRequest request = new SubtractUserVirtualCurrencyRequest{
                VirtualCurrency = "OE",
                Amount = param.amount,
            };
            PlayFabClientAPI.SubtractUserVirtualCurrency(request, OnSubtractUserVirtualCurrencyResult, OnSubtractUserVirtualCurrencyError);

            return _asyncResult;         
        }

        private void OnSubtractUserVirtualCurrencyResult(ModifyUserVirtualCurrencyResult result) {
            SubstractOnlineEnergyResult onlineResult = new SubstractOnlineEnergyResult();
            // Balance is the value after the subtraction; for example, 10 held with amount 3 gives
            // onlineEnergy 7.
            onlineResult.onlineEnergy = result.Balance;

            // onResult runs before result and finished are set on the AsyncResult.
            if (onResult != null) {
                onResult(onlineResult);
            }

            _asyncResult.result = onlineResult;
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
