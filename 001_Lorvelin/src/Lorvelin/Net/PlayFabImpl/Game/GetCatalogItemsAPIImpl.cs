/*
 * Fetches the PlayFab catalog and wraps it in GetCatalogItemsResults, passing PlayFab's item list
 * through unchanged without mapping it. The request sets no fields. Both callbacks fill, finish
 * and clear the single shared _asyncResult.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;
    using PlayFab.ClientModels;
    using System;
    using System.Runtime.CompilerServices;

    public class GetCatalogItemsAPIImpl : IGetCatalogItemsAPI, INetAPI, INetGameAPI, INetGameAPI<GetCatalogItemsParameter, GetCatalogItemsResults, NetError>
    {
        private AsyncResult<GetCatalogItemsParameter, GetCatalogItemsResults, NetError> _asyncResult;

        public AsyncResult<GetCatalogItemsParameter, GetCatalogItemsResults, NetError> Execute(GetCatalogItemsParameter param)
        {
            this._asyncResult = new AsyncResult<GetCatalogItemsParameter, GetCatalogItemsResults, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;
            GetCatalogItemsRequest request = new GetCatalogItemsRequest();
            PlayFabClientAPI.GetCatalogItems(request, new Action<GetCatalogItemsResult>(this.OnGetCatalogItemsResult), new Action<PlayFabError>(this.OnGetCatalogItemsError), null);
            return this._asyncResult;
        }

        private void OnGetCatalogItemsError(PlayFabError error)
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

        private void OnGetCatalogItemsResult(GetCatalogItemsResult result)
        {
            global::GetCatalogItemsResults result2 = new global::GetCatalogItemsResults();
            // When Catalog is null, the wrapper's Catalog is left unassigned and the call is still
            // reported as a success.
            if (result.Catalog != null)
            {
                result2.Catalog = result.Catalog;
            }
            // onResult receives the data before result and finished are set on the AsyncResult, so
            // polling code inside the callback still sees it unfinished.
            if (this.onResult != null)
            {
                this.onResult(result2);
            }
            this._asyncResult.result = result2;
            this._asyncResult.finished = true;
            this._asyncResult = null;
        }

        public NetResultCallback<GetCatalogItemsResults> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }
    }
}
