/*
 * Consumes uses of one inventory item through PlayFab's ConsumeItem client call rather than a
 * cloud script, and reports the item's remaining count. Execute sends the instance id and count,
 * then returns an unfinished AsyncResult that one of the two handlers later completes.
 */
using LitJson;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class ConsumeItemAPIImpl : IConsumeItemAPI
    {
        AsyncResult<ConsumeItemParameter, ConsumeItemResult, NetError> _asyncResult = null;


        #region IConsumeItemAPI implementation

        public NetResultCallback<ConsumeItemResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<ConsumeItemParameter, ConsumeItemResult, NetError> Execute (ConsumeItemParameter param)
        {
            _asyncResult = new AsyncResult<ConsumeItemParameter, ConsumeItemResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            var api = new PlayFab.ClientModels.ConsumeItemRequest();
            // uid selects the item instance, and count is how many uses to consume.
            api.ItemInstanceId = param.uid;
            api.ConsumeCount = param.count;

            PlayFabClientAPI.ConsumeItem(api, OnConsumeItemResult, OnConsumeItemError, null);

            return _asyncResult;
        }

        /// <summary>
        /// onResult runs after the AsyncResult is filled, so a callback that checks the returned
        /// AsyncResult sees it finished.
        /// </summary>
        void OnConsumeItemResult (PlayFab.ClientModels.ConsumeItemResult result)
        {
            var consumeResult = new ConsumeItemResult();

            consumeResult.item = new InventoryItem();
            consumeResult.item.uid = result.ItemInstanceId;
            // The response has no item id, so it is taken from the request parameter. The count is
            // the RemainingUses the service returns, so consuming 1 of 3 uses gives 2.
            consumeResult.item.id = _asyncResult.parameter.id;
            consumeResult.item.count = result.RemainingUses;

            var asyncResult = _asyncResult;
            // The field is cleared before the callback, so onResult can call Execute again without
            // this method touching the new request afterwards.
            _asyncResult = null;
            asyncResult.result = consumeResult;
            asyncResult.finished = true;

            if (onResult != null) {
                onResult(consumeResult);
            }
        }

        void OnConsumeItemError (PlayFab.PlayFabError error)
        {
            var netError = ErrorHelper.ConvertError(error);

            _asyncResult.error = netError;
            
            if (onError != null) {
                onError(netError);
            }
            
            // On the error path finished is set only after onError runs, unlike on the success
            // path.
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        #endregion

    }
}
