/*
 * Reads one page of the DailyIntervalChallengePoint leaderboard into UserEventRankInfo rows, with
 * score, id, name and 1-based rank. Execute converts the 1-based startRank into a 0-based position
 * and clamps count to between 0 and 100. The callbacks work on an AsyncResult captured at the
 * start of the callback and clear the field only if no newer Execute has replaced it.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;
    using PlayFab.ClientModels;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class GetDailySoloRanksAPIImpl : IGetDailySoloRanksAPI, INetAPI, INetGameAPI, INetGameAPI<GetDailySoloRanksParameter, GetDailySoloRanksResult, NetError>
    {
        private AsyncResult<GetDailySoloRanksParameter, GetDailySoloRanksResult, NetError> _asyncResult;

        public AsyncResult<GetDailySoloRanksParameter, GetDailySoloRanksResult, NetError> Execute(GetDailySoloRanksParameter param)
        {
            this._asyncResult = new AsyncResult<GetDailySoloRanksParameter, GetDailySoloRanksResult, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;
            GetLeaderboardRequest request = new GetLeaderboardRequest();
            request.StatisticName = "DailyIntervalChallengePoint";
            // For example, startRank 11 asks for position 10, and a startRank of 0 or below starts
            // at position 0. A count of 30 stays 30, while 150 becomes 100.
            request.StartPosition = Math.Max(0, param.startRank - 1);
            request.MaxResultsCount = new int?(Math.Max(0, Math.Min(100, param.count)));
            PlayFabClientAPI.GetLeaderboard(request, new Action<GetLeaderboardResult>(this.OnGetLeaderboardResult), new Action<PlayFabError>(this.OnGetLeaderboardError), null);
            return this._asyncResult;
        }

        private void OnGetLeaderboardError(PlayFabError error)
        {
            NetError error2 = ErrorHelper.ConvertError(error);
            // The capture is taken before onError runs, so an Execute started inside that callback
            // keeps its new AsyncResult instead of having it cleared below.
            var current = this._asyncResult;
            current.error = error2;
            if (this.onError != null)
            {
                this.onError(error2);
            }
            current.finished = true;
            if (this._asyncResult == current) this._asyncResult = null;
        }

        private void OnGetLeaderboardResult(GetLeaderboardResult result)
        {
            global::GetDailySoloRanksResult result2 = new global::GetDailySoloRanksResult();
            result2.infos = new List<UserEventRankInfo>();
            for (int i = 0; i < result.Leaderboard.Count; i++)
            {
                PlayFab.ClientModels.PlayerLeaderboardEntry entry = result.Leaderboard[i];
                // Zero scores are kept because the test is >= 0, so players with no points yet
                // still appear; only negative values are dropped. For example, position 2 becomes
                // rank 3.
                if (entry.StatValue >= 0)
                {
                    UserEventRankInfo item = new UserEventRankInfo();
                    item.score = entry.StatValue;
                    item.userId = entry.PlayFabId;
                    item.nickName = entry.DisplayName;
                    item.rank = entry.Position + 1;
                    result2.infos.Add(item);
                }
            }
            // onResult runs before result and finished are stored on the captured AsyncResult, so
            // polling code inside the callback still sees it unfinished.
            var current = this._asyncResult;
            if (this.onResult != null)
            {
                this.onResult(result2);
            }
            current.result = result2;
            current.finished = true;
            if (this._asyncResult == current) this._asyncResult = null;
        }

        public NetResultCallback<GetDailySoloRanksResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }
    }
}
