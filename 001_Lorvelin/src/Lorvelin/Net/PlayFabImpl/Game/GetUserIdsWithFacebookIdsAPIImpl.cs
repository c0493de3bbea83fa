/*
 * Maps a list of Facebook ids to PlayFab ids with one GetPlayFabIDsFromFacebookIDs call and
 * returns the matches as (FacebookId, PlayFabId) pairs. Execute copies the ids into the request
 * and hands back the shared AsyncResult handle. The handlers fill the handle, run the optional
 * callback, mark it finished and clear the field.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class GetUserIdsWithFacebookIdsAPIImpl : IGetUserIdsWithFacebookIdsAPI
	{
		AsyncResult<GetUserIdsWithFacebookIdsParameter, GetUserIdsWithFacebookIdsResult, NetError> _asyncResult;

		public NetResultCallback<GetUserIdsWithFacebookIdsResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<GetUserIdsWithFacebookIdsParameter, GetUserIdsWithFacebookIdsResult, NetError> Execute(GetUserIdsWithFacebookIdsParameter param)
		{
			_asyncResult = new AsyncResult<GetUserIdsWithFacebookIdsParameter, GetUserIdsWithFacebookIdsResult, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;

			GetPlayFabIDsFromFacebookIDsRequest req = new GetPlayFabIDsFromFacebookIDsRequest();
			req.FacebookIDs = new List<string>();
			// Copied into a new list, so the request does not hold the caller's collection. A null
			// facebookIds makes AddRange throw before any request is sent.
			req.FacebookIDs.AddRange(param.facebookIds);

			PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(req, OnGetPlayFabIDsFromFacebookIDsResult, OnGetPlayFabIDsFromFacebookIDsError);
			return _asyncResult;
		}

		void OnGetPlayFabIDsFromFacebookIDsResult(GetPlayFabIDsFromFacebookIDsResult result)
		{
			GetUserIdsWithFacebookIdsResult ret = new GetUserIdsWithFacebookIdsResult();
			ret.ids = new List<KeyValuePair<string, string>>();
			if (result.Data != null)
			{
				for (int i = 0; i < result.Data.Count; i++)
				{
					// The key is the Facebook id and the value the PlayFab id. Entries are added
					// in reply order with no filtering.
					ret.ids.Add(new KeyValuePair<string, string>(result.Data[i].FacebookId, result.Data[i].PlayFabId));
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

		void OnGetPlayFabIDsFromFacebookIDsError(PlayFabError error)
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
