/*
 * Fetches the signed-in player's statistics with an empty GetUserStatistics request and passes
 * PlayFab's statistic collection through unchanged in GetUserStatisticsResults. The parameter is
 * kept on the AsyncResult but adds nothing to the request. The handlers fill the shared handle,
 * run the optional callback, mark it finished and clear the field.
 */
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class GetUserStatisticsAPIImpl : IGetUserStatisticsAPI
	{
		AsyncResult<GetUserStatisticsParameter, GetUserStatisticsResults, NetError> _asyncResult;

		public NetResultCallback<GetUserStatisticsResults> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<GetUserStatisticsParameter, GetUserStatisticsResults, NetError> Execute(GetUserStatisticsParameter param)
		{
			_asyncResult = new AsyncResult<GetUserStatisticsParameter, GetUserStatisticsResults, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;

			GetUserStatisticsRequest req = new GetUserStatisticsRequest();
			PlayFabClientAPI.GetUserStatistics(req, OnGetUserStatisticsResult, OnGetUserStatisticsError);
			return _asyncResult;
		}

		void OnGetUserStatisticsResult(GetUserStatisticsResult result)
		{
			GetUserStatisticsResults ret = new GetUserStatisticsResults();
			// Statistics is assigned only when PlayFab sends a collection; otherwise it keeps the
			// default from GetUserStatisticsResults.
			if (result.UserStatistics != null)
			{
				ret.Statistics = result.UserStatistics;
			}

			if (onResult != null)
			{
				onResult(ret);
			}
			_asyncResult.result = ret;
			_asyncResult.finished = true;
			_asyncResult = null;
		}

		void OnGetUserStatisticsError(PlayFabError error)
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
