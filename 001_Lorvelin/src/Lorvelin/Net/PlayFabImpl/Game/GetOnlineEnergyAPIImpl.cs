/*
 * Reads the player's online energy (the OE virtual currency) and its recharge countdown from the
 * PlayFab user inventory. Execute sends a single inventory request. The success or error callback
 * then fills the AsyncResult, invokes the matching callback and clears the stored request.
 */
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetOnlineEnergyAPIImpl : INetGameAPI<GetOnlineEnergyParameter, GetOnlineEnergyResult, NetError>, IGetOnlineEnergyAPI
    {
        private AsyncResult<GetOnlineEnergyParameter, GetOnlineEnergyResult, NetError> _asyncResult = null;
        public GetOnlineEnergyAPIImpl()
        {
        }

        public NetResultCallback<GetOnlineEnergyResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<GetOnlineEnergyParameter, GetOnlineEnergyResult, NetError> Execute(GetOnlineEnergyParameter param)
        {
            // While a request is pending, the same AsyncResult is returned and no second inventory
            // call is made.
            if (_asyncResult != null)
            {
                return _asyncResult;
            }

            _asyncResult = new AsyncResult<GetOnlineEnergyParameter, GetOnlineEnergyResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            PlayFab.ClientModels.GetUserInventoryRequest request = new PlayFab.ClientModels.GetUserInventoryRequest();
            PlayFab.PlayFabClientAPI.GetUserInventory(request, OnGetUserInventoryResult, OnGetUserInventoryError);
            return _asyncResult;
        }
        private void OnGetUserInventoryResult(PlayFab.ClientModels.GetUserInventoryResult result)
        {
            GetOnlineEnergyResult finalResult = new GetOnlineEnergyResult();
            // Without an OE entry, the result keeps its default values and is still reported as a
            // success.
            if(result.VirtualCurrency.ContainsKey("OE"))
            {
                finalResult.onlineEnergy = result.VirtualCurrency["OE"];
                if (result.VirtualCurrencyRechargeTimes.ContainsKey("OE"))
                {
                    var recharge = result.VirtualCurrencyRechargeTimes["OE"];
                    // A value of -1 marks no countdown: either the balance equals RechargeMax or
                    // PlayFab reports zero seconds left. For example, balance 5 with RechargeMax 5
                    // gives -1, while balance 3 with RechargeMax 5 and 120 seconds left gives 120.
                    if (recharge.RechargeMax == finalResult.onlineEnergy || recharge.SecondsToRecharge == 0)
                    {
                        finalResult.rechargeLeftTime = -1;
                    }
                    else
                    {
                        finalResult.rechargeLeftTime = recharge.SecondsToRecharge;
                    }
                }
            }

            // onResult runs before the AsyncResult receives its result and finished flag, so code
            // polling that object during the callback still sees it unfinished.
            if (onResult != null)
            {
                onResult(finalResult);
            }

            _asyncResult.result = finalResult;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        private void OnGetUserInventoryError(PlayFab.PlayFabError error)
        {
            var netError = ErrorHelper.ConvertError(error);
            _asyncResult.error = netError;

            if (onError != null)
            {
                onError(netError);
            }

            _asyncResult.finished = true;
            _asyncResult = null;
        }
    }
}
