/*
 * Reads a page of the PlayFab "MMR" leaderboard and turns every entry into a UserMMRRankInfo whose
 * stored score is raised by 1000, with a 1-based rank. Execute stores a new AsyncResult and sends
 * the request. Each callback captures that object before the listener runs, completes it, and
 * clears the field only when no newer request has replaced it.
 */
using UnityEngine;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetMMRLadderAPIImpl : IGetMMRLadderAPI
    {
        private AsyncResult<GetMMRLadderParameter, GetMMRLadderResult, NetError> _asyncResult = null;
        public NetResultCallback<GetMMRLadderResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public GetMMRLadderAPIImpl()
        {
            
        }

        public AsyncResult<GetMMRLadderParameter, GetMMRLadderResult, NetError> Execute(GetMMRLadderParameter param)
        {
            _asyncResult = new AsyncResult<GetMMRLadderParameter, GetMMRLadderResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            // The 1-based startRank becomes the 0-based position, so startRank 1 gives 0 and
            // values below 1 are clamped to 0. The count is limited to 0..100, so 150 requests
            // 100.
            PlayFabClientAPI.GetLeaderboard(
                new GetLeaderboardRequest()
                {
                    StatisticName = "MMR",
                    StartPosition = Mathf.Max(0, param.startRank - 1),
                    MaxResultsCount = Mathf.Max(0, Mathf.Min(100, param.count))
                },
                OnGetLeaderboardResult,
                OnGetLeaderboardError);

            return _asyncResult;
        }

        private void OnGetLeaderboardResult(GetLeaderboardResult result)
        {
            GetMMRLadderResult getMMRLadderResult = new GetMMRLadderResult();

            getMMRLadderResult.infos = new List<UserMMRRankInfo>();

            for(int i = 0 ; i < result.Leaderboard.Count; i++)
            {
                PlayerLeaderboardEntry entry = result.Leaderboard[i];

                UserMMRRankInfo mmrLadderInfo = new UserMMRRankInfo();
                // The stat is shifted by 1000, so a stored -200 shows as 800. Unlike the gold
                // ladder, no entries are filtered out here.
                mmrLadderInfo.mmr = entry.StatValue + 1000;
                mmrLadderInfo.userId = entry.PlayFabId;
                mmrLadderInfo.nickName = entry.DisplayName;
                // Position is 0-based, so the first entry gets rank 1.
                mmrLadderInfo.rank = entry.Position + 1;

                getMMRLadderResult.infos.Add(mmrLadderInfo);
            }

            // Captured before the listener because the listener may call Execute and replace
            // _asyncResult; the checks below then leave that newer request untouched.
            var current = _asyncResult;
            if (onResult != null)
            {
                onResult(getMMRLadderResult);
            }

            current.result = getMMRLadderResult;
            current.finished = true;
            if (_asyncResult == current) _asyncResult = null;
        }

        void OnGetLeaderboardError(PlayFabError error)
        {
            NetError netError = ErrorHelper.ConvertError(error);

            // Same capture as on the success path, so a request started from onError survives.
            var current = _asyncResult;
            current.error = netError;

            if (onError != null)
            {
                onError(netError);
            }

            current.finished = true;
            if (_asyncResult == current) _asyncResult = null;
        }
    }
}
