/*
 * Reads the player's "AP" virtual currency balance and its recharge countdown from the PlayFab
 * inventory call. Execute stores a fresh AsyncResult in the single shared field and starts the
 * request. Later, one of the two callbacks fills that same object, invokes the matching listener,
 * marks it finished and clears the field.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetEnergyAPIImpl : IGetEnergyAPI
    {
        /// <summary>
        /// Set by Execute and reset to null by whichever callback completes the request.
        /// </summary>
        private AsyncResult<GetEnergyParameter, GetEnergyResult, NetError> _asyncResult = null;
        public NetResultCallback<GetEnergyResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public GetEnergyAPIImpl()
        {

        }

        public AsyncResult<GetEnergyParameter, GetEnergyResult, NetError> Execute(GetEnergyParameter param)
        {
            _asyncResult = new AsyncResult<GetEnergyParameter, GetEnergyResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            GetUserInventoryRequest request = new GetUserInventoryRequest();
            PlayFabClientAPI.GetUserInventory(request, OnGetUserInventoryResult, OnGetUserInventoryError);

            return _asyncResult;
        }

        void OnGetUserInventoryResult(GetUserInventoryResult result)
        {
            GetEnergyResult getEnergyResult = new GetEnergyResult();

            Dictionary<string, int> virtualCurrency = result.VirtualCurrency;

            // When "AP" is absent, energy and rechargeLeftTime keep their default values. The
            // recharge time is read only when a balance exists.
            if (virtualCurrency.ContainsKey("AP"))
            {
                getEnergyResult.energy = virtualCurrency["AP"];

                if (result.VirtualCurrencyRechargeTimes.ContainsKey("AP"))
                {
                    getEnergyResult.rechargeLeftTime = result.VirtualCurrencyRechargeTimes["AP"].SecondsToRecharge;
                }
            }

            // The listener runs before result and finished are set, so while it runs the
            // AsyncResult still looks unfinished.
            if(onResult != null)
            {
                onResult(getEnergyResult);
            }

            _asyncResult.result = getEnergyResult;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        void OnGetUserInventoryError(PlayFabError error)
        {
            // ConvertError maps the PlayFab error to the game's NetError, which is both stored on
            // the AsyncResult and passed to the listener.
            NetError netError = ErrorHelper.ConvertError(error);

            _asyncResult.error = netError;

            if(onError != null)
            {
                onError(netError);
            }

            _asyncResult.finished = true;
            _asyncResult = null;
        }
    }
}
