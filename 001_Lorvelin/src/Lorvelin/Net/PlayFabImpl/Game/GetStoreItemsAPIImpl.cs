/*
 * Wraps PlayFab's GetStoreItems for one store id and returns the store's items through the shared
 * AsyncResult handle and the optional callbacks. Execute starts the request. The success handler
 * copies the store list into GetStoreItemsResults, and the error handler converts the
 * PlayFabError. Both handlers then mark the handle finished and clear the field.
 */
using PlayFab;
using PlayFab.ClientModels;
using LitJson;
using UnityEngine;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class GetStoreItemsAPIImpl : IGetStoreItemsAPI
	{
		AsyncResult<GetStoreItemsParameter, GetStoreItemsResults, NetError> _asyncResult;

		public NetResultCallback<GetStoreItemsResults> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<GetStoreItemsParameter, GetStoreItemsResults, NetError> Execute(GetStoreItemsParameter param)
		{
			_asyncResult = new AsyncResult<GetStoreItemsParameter, GetStoreItemsResults, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;

			PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest() { StoreId = param.StoreId }, OnGetStoreItemsResult, OnGetStoreItemsError);
			return _asyncResult;
		}

		void OnGetStoreItemsResult(GetStoreItemsResult result)
		{
			GetStoreItemsResults ret = new GetStoreItemsResults();
			// When PlayFab sends no store, ret.Store keeps the default value from
			// GetStoreItemsResults.
			if (result.Store != null)
			{
				ret.Store = result.Store;
			}

			if (onResult != null)
			{
				onResult(ret);
			}
			// Set after onResult has run, so during the callback the handle still has no result
			// and is not finished.
			_asyncResult.result = ret;
			_asyncResult.finished = true;
			_asyncResult = null;
		}

		void OnGetStoreItemsError(PlayFabError error)
		{
			NetError err = ErrorHelper.ConvertError(error);
			_asyncResult.error = err;

			if (onError != null)
			{
				onError(err);
			}
			_asyncResult.finished = true;
			_asyncResult = null;
		}
	}
}
