/*
 * Reads one page of the "PVPRankSilver" leaderboard from PlayFab and turns each entry with a
 * positive score into a UserLadderInfo. Execute converts the caller's one-based start rank and
 * count into a PlayFab request and returns the shared AsyncResult handle. One of the two handlers
 * later fills the handle and fires the matching callback. It clears the field unless a newer call
 * has replaced it.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class GetSilverLadderAPIImpl : IGetSilverLadderAPI
	{
		AsyncResult<GetSilverLadderParameter, GetSilverLadderResult, NetError> _asyncResult;

		public NetResultCallback<GetSilverLadderResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<GetSilverLadderParameter, GetSilverLadderResult, NetError> Execute(GetSilverLadderParameter param)
		{
			_asyncResult = new AsyncResult<GetSilverLadderParameter, GetSilverLadderResult, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;

			GetLeaderboardRequest req = new GetLeaderboardRequest();
			req.StatisticName = "PVPRankSilver";
			// startRank is one-based while PlayFab positions are zero-based. startRank 1 gives
			// position 0, and 0 or a negative value is clamped to 0.
			req.StartPosition = Math.Max(0, param.startRank - 1);
			// Count is clamped to the range 0..100, so 250 becomes 100 and -5 becomes 0.
			int count = Math.Max(0, Math.Min(100, param.count));
			req.MaxResultsCount = count;

			PlayFabClientAPI.GetLeaderboard(req, OnGetLeaderboardResult, OnGetLeaderboardError);
			return _asyncResult;
		}

		void OnGetLeaderboardResult(GetLeaderboardResult result)
		{
			GetSilverLadderResult ret = new GetSilverLadderResult();
			ret.infos = new List<UserLadderInfo>();
			for (int i = 0; i < result.Leaderboard.Count; i++)
			{
				PlayerLeaderboardEntry entry = result.Leaderboard[i];
				// Entries with a score of zero or less are dropped, so the list can be shorter
				// than the requested count.
				if (entry.StatValue <= 0)
				{
					continue;
				}
				UserLadderInfo info = new UserLadderInfo();
				
				info.duelPoint = entry.StatValue;
				info.userId = entry.PlayFabId;
				info.nickName = entry.DisplayName;
				// Converts the zero-based position back to a one-based rank, matching the
				// convention of startRank.
				info.rank = entry.Position + 1;
				
				ret.infos.Add(info);
			}

			AsyncResult<GetSilverLadderParameter, GetSilverLadderResult, NetError> current = _asyncResult;
			if (onResult != null)
			{
				onResult(ret);
			}
			current.result = ret;
			current.finished = true;
			if (_asyncResult == current)
			{
				_asyncResult = null;
			}
		}

		void OnGetLeaderboardError(PlayFabError error)
		{
			NetError err = ErrorHelper.ConvertError(error);
			AsyncResult<GetSilverLadderParameter, GetSilverLadderResult, NetError> current = _asyncResult;
			current.error = err;

			if (onError != null)
			{
				onError(err);
			}
			current.finished = true;
			if (_asyncResult == current)
			{
				_asyncResult = null;
			}
		}
	}
}
