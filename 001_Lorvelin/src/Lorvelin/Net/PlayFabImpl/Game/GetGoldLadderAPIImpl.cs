/*
 * Reads a page of the PlayFab "PVPRankGold" leaderboard and turns each entry with a positive score
 * into a UserLadderInfo with a 1-based rank. Execute stores a new AsyncResult and sends the
 * request. Each callback captures that object before the listener runs, completes it, and clears
 * the field only if it still points to the same object.
 */
using UnityEngine;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetGoldLadderAPIImpl : IGetGoldLadderAPI
    {
        private AsyncResult<GetGoldLadderParameter, GetGoldLadderResult, NetError> _asyncResult = null;

        public NetResultCallback<GetGoldLadderResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public GetGoldLadderAPIImpl()
        {
            
        }

        public AsyncResult<GetGoldLadderParameter, GetGoldLadderResult, NetError> Execute(GetGoldLadderParameter param)
        {
            _asyncResult = new AsyncResult<GetGoldLadderParameter, GetGoldLadderResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            // startRank is 1-based while StartPosition is 0-based, so startRank 1 gives position 0
            // and anything below 1 is clamped to 0. The count is clamped to 0..100: 250 requests
            // 100 and -5 requests 0.
            PlayFabClientAPI.GetLeaderboard(
                new GetLeaderboardRequest()
                {
                    StatisticName = "PVPRankGold",
                    StartPosition = UnityEngine.Mathf.Max(0, param.startRank - 1),
                    MaxResultsCount = Mathf.Max(0, Mathf.Min(100, param.count))
                },
                OnGetLeaderboardResult,
                OnGetLeaderboardError);

            return _asyncResult;
        }

        private void OnGetLeaderboardResult(GetLeaderboardResult result)
        {
            GetGoldLadderResult getGoldLadderResult = new GetGoldLadderResult();

            getGoldLadderResult.infos = new List<UserLadderInfo>();

            for(int i = 0 ; i < result.Leaderboard.Count; i++)
            {
                PlayerLeaderboardEntry entry = result.Leaderboard[i];

                // Entries with a score of zero or below are dropped, so the list can be shorter
                // than the requested count. Kept entries still carry their server rank.
                if(entry.StatValue <= 0)
                {
                    continue;
                }

                UserLadderInfo newLadderInfo = new UserLadderInfo();
                newLadderInfo.duelPoint = entry.StatValue;
                newLadderInfo.userId = entry.PlayFabId;
                newLadderInfo.nickName = entry.DisplayName;
                // Position is 0-based, so the top entry becomes rank 1.
                newLadderInfo.rank = entry.Position + 1;

                getGoldLadderResult.infos.Add(newLadderInfo);
            }

            // The object is captured first because the listener may call Execute again, which
            // replaces _asyncResult. The completion and the reset below then act on this request
            // and leave a newly started one in place.
            var current = _asyncResult;
            if (onResult != null)
            {
                onResult(getGoldLadderResult);
            }

            current.result = getGoldLadderResult;
            current.finished = true;
            if (_asyncResult == current) _asyncResult = null;
        }

        void OnGetLeaderboardError(PlayFabError error)
        {
            NetError netError = ErrorHelper.ConvertError(error);

            // The same capture as on the success path, so a retry started from onError is not
            // cleared.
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
