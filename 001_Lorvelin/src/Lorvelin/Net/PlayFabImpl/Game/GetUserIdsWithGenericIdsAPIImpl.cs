/*
 * Resolves user ids from one external service to PlayFab ids with GetPlayFabIDsFromGenericIDs and
 * returns (service user id, PlayFab id) pairs. Every id in the parameter is sent under the same
 * serviceName. Execute returns the shared AsyncResult. A handler later fills it, invokes the
 * optional callback, marks it finished and clears the field.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class GetUserIdsWithGenericIdsAPIImpl : IGetUserIdsWithGenericIdsAPI
	{
		AsyncResult<GetUserIdsWithGenericIdsParameter, GetUserIdsWithGenericIdsResult, NetError> _asyncResult;

		public NetResultCallback<GetUserIdsWithGenericIdsResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<GetUserIdsWithGenericIdsParameter, GetUserIdsWithGenericIdsResult, NetError> Execute(GetUserIdsWithGenericIdsParameter param)
		{
			_asyncResult = new AsyncResult<GetUserIdsWithGenericIdsParameter, GetUserIdsWithGenericIdsResult, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;

			GetPlayFabIDsFromGenericIDsRequest req = new GetPlayFabIDsFromGenericIDsRequest();
			req.GenericIDs = new List<GenericServiceId>();
			// Each entry pairs the single serviceName with one user id, so two ids in genericIds
			// produce two GenericServiceId entries that share the same service name.
			for (int i = 0; i < param.genericIds.Count; i++)
			{
				GenericServiceId genericId = new GenericServiceId();
				genericId.ServiceName = param.serviceName;
				genericId.UserId = param.genericIds[i];
				req.GenericIDs.Add(genericId);
			}

			PlayFabClientAPI.GetPlayFabIDsFromGenericIDs(req, OnGetPlayFabIDsWithGenericIDsResult, OnGetPlayFabIDsWithGenericIDsError);
			return _asyncResult;
		}

		void OnGetPlayFabIDsWithGenericIDsResult(GetPlayFabIDsFromGenericIDsResult result)
		{
			GetUserIdsWithGenericIdsResult ret = new GetUserIdsWithGenericIdsResult();
			ret.ids = new List<KeyValuePair<string, string>>();
			if (result.Data != null && result.Data.Count > 0)
			{
				for (int i = 0; i < result.Data.Count; i++)
				{
					GenericPlayFabIdPair pair = result.Data[i];
					// Skips pairs that have no generic id, an empty user id or an empty PlayFab
					// id. The result then holds only resolved ids and can be shorter than the
					// request.
					if (pair.GenericId == null || string.IsNullOrEmpty(pair.GenericId.UserId) || string.IsNullOrEmpty(pair.PlayFabId))
					{
						continue;
					}
					// The key is the external service's user id and the value is the matching
					// PlayFab id.
					ret.ids.Add(new KeyValuePair<string, string>(pair.GenericId.UserId, pair.PlayFabId));
				}
			}

			if (onResult != null)
			{
				onResult(ret);
			}
			_asyncResult.result = ret;
			_asyncResult.finished = true;
			_asyncResult = null;
		}

		void OnGetPlayFabIDsWithGenericIDsError(PlayFabError error)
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
