/*
 * Buys a catalog item with PlayFab's PurchaseItem call, paying in SC for gold or HC for gems, and
 * converts the item instances granted by the purchase into InventoryItem entries. Execute keeps
 * the pending AsyncResult in _asyncResult and returns it. The success or error handler fills that
 * object, calls the callback and clears the field.
 */
using Lorvelin.Net;
using LitJson;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.MultiplayerModels;
using PlayFab.ProfilesModels;
using System.Collections.Generic;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    /// <summary>
    /// アイテム購入
    /// </summary>
    public class PurchaseItemAPIImpl : IPurchaseItemAPI
    {
        #region ~public
        public NetResultCallback<PurchaseItemResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<PurchaseItemParameter, PurchaseItemResult, NetError> Execute(PurchaseItemParameter param)
        {
            this._asyncResult = new AsyncResult<PurchaseItemParameter, PurchaseItemResult, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;

            PurchaseItemRequest request = new PurchaseItemRequest();

            request.ItemId = param.itemId;
            // Only Gold and Gem map to a currency code. Any other ItemType leaves VirtualCurrency
            // unset.
            if (param.currency == ItemType.Gold)
            {
                request.VirtualCurrency = "SC";
            }
            else if (param.currency == ItemType.Gem)
            {
                request.VirtualCurrency = "HC";
            }
            request.Price = param.price;

            PlayFabClientAPI.PurchaseItem(request, OnPurchaseItemResult, OnPurchaseItemError);

            return this._asyncResult;
        }
        #endregion ~public

        #region ~private
        private AsyncResult<PurchaseItemParameter, PurchaseItemResult, NetError> _asyncResult;

        /// <summary>
        /// The parameter type is fully qualified because this namespace has its own
        /// PurchaseItemResult, which is the type built below. A null Items list yields an empty
        /// items list. onResult runs before the AsyncResult is marked finished.
        /// </summary>
        private void OnPurchaseItemResult(global::PlayFab.ClientModels.PurchaseItemResult result)
        {
            PurchaseItemResult converted = new PurchaseItemResult();

            converted.items = new List<InventoryItem>();

            var list = result.Items;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    ItemInstance item = list[i];
                    // Each granted instance is converted by DataModelHelper and added in the order
                    // the server returned it.
                    InventoryItem inventoryItem = DataModelHelper.ToInventoryItem(item);
                    converted.items.Add(inventoryItem);
                }
            }

            if (this.onResult != null)
            {
                this.onResult(converted);
            }

            this._asyncResult.result = converted;
            this._asyncResult.finished = true;
            this._asyncResult = null;
        }

        private void OnPurchaseItemError(PlayFabError error)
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
