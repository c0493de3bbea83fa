/*
 * Turns the PlayFab user inventory into the game's GetInventoryResult. Four virtual currency codes
 * become gold, gem, energy and onlineEnergy, and each item instance that DataModelHelper can
 * convert goes into a dictionary keyed by its uid. Execute stores a new AsyncResult and starts the
 * request. The success or error callback then fills that object, notifies the listener and clears
 * the field.
 */
using UnityEngine;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetInventoryAPIImpl : IGetInventoryAPI
    {
        private AsyncResult<GetInventoryParameter, GetInventoryResult, NetError> _asyncResult = null;
        public NetResultCallback<GetInventoryResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public GetInventoryAPIImpl()
        {
            
        }

        public AsyncResult<GetInventoryParameter, GetInventoryResult, NetError> Execute(GetInventoryParameter param)
        {
            _asyncResult = new AsyncResult<GetInventoryParameter, GetInventoryResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            GetUserInventoryRequest request = new GetUserInventoryRequest();
            PlayFabClientAPI.GetUserInventory(request, OnGetUserInventoryResult, OnGetUserInventoryError);

            return _asyncResult;
        }

        void OnGetUserInventoryResult(GetUserInventoryResult result)
        {
            GetInventoryResult getInventoryResult = new GetInventoryResult();

            getInventoryResult.inventoryItems = new Dictionary<string, InventoryItem>();

            Dictionary<string, int> virtualCurrency = result.VirtualCurrency;

            // "SC" maps to gold, "HC" to gem, "AP" to energy and "OE" to onlineEnergy. Any other
            // code is ignored, and a code missing from the reply leaves its field at its default
            // value.
            foreach (KeyValuePair<string, int> pair in virtualCurrency)
            {
                if(pair.Key == "SC")
                {
                    getInventoryResult.gold = pair.Value;
                }
                else if (pair.Key == "HC")
                {
                    getInventoryResult.gem = pair.Value;
                }
                else if(pair.Key == "AP")
                {
                    getInventoryResult.energy = pair.Value;
                }
                else if(pair.Key == "OE")
                {
                    getInventoryResult.onlineEnergy = pair.Value;
                }
            }

            List<ItemInstance> itemInstances = result.Inventory;
            // When Inventory is null, the item dictionary stays empty but non-null.
            if(itemInstances != null)
            {
                for(int i = 0 ; i < itemInstances.Count; i++)
                {
                    ItemInstance item = itemInstances[i];
                    InventoryItem inventoryItem = DataModelHelper.ToInventoryItem(item);
                    // ToInventoryItem can return null, and such items are left out. Two items with
                    // the same uid leave only the later one in the dictionary.
                    if(inventoryItem != null)
                    {
                        getInventoryResult.inventoryItems[inventoryItem.uid] = inventoryItem;
                    }
                }
            }
            
            // The listener runs before the AsyncResult is given the result and marked finished.
            if (onResult != null)
            {
                onResult(getInventoryResult);
            }

            _asyncResult.result = getInventoryResult;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        void OnGetUserInventoryError(PlayFabError error)
        {
            // ConvertError maps the PlayFab error to NetError, which is stored and passed to
            // onError.
            NetError netError = ErrorHelper.ConvertError(error);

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
