/*
 * Reads one page of the PVPRankBronze leaderboard and turns its rows into UserLadderInfo entries.
 * Execute converts the game's 1-based startRank into PlayFab's 0-based StartPosition and clamps
 * the page size. The callbacks then fill the AsyncResult captured at the start of the callback and
 * fire onResult or onError.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;
    using PlayFab.ClientModels;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public class GetBronzeLadderAPIImpl : IGetBronzeLadderAPI, INetAPI, INetGameAPI, INetGameAPI<GetBronzeLadderParameter, GetBronzeLadderResult, NetError>
    {
        private AsyncResult<GetBronzeLadderParameter, GetBronzeLadderResult, NetError> _asyncResult;

        public AsyncResult<GetBronzeLadderParameter, GetBronzeLadderResult, NetError> Execute(GetBronzeLadderParameter param)
        {
            this._asyncResult = new AsyncResult<GetBronzeLadderParameter, GetBronzeLadderResult, NetError>();
            this._asyncResult.parameter = param;
            this._asyncResult.finished = false;
            GetLeaderboardRequest request = new GetLeaderboardRequest();
            request.StatisticName = "PVPRankBronze";
            // startRank 1 maps to position 0, and values of 0 or below also clamp to 0. count is
            // held between 0 and 100; for example, 250 becomes 100 and -5 becomes 0.
            request.StartPosition = Math.Max(0, param.startRank - 1);
            request.MaxResultsCount = new int?(Math.Max(0, Math.Min(100, param.count)));
            PlayFabClientAPI.GetLeaderboard(request, new Action<GetLeaderboardResult>(this.OnGetLeaderboardResult), new Action<PlayFabError>(this.OnGetLeaderboardError), null);
            return this._asyncResult;
        }

        private void OnGetLeaderboardError(PlayFabError error)
        {
            NetError error2 = ErrorHelper.ConvertError(error);
            // The AsyncResult is captured before the callback fires. The field is cleared only if
            // no newer Execute has replaced it, so a request started from inside onError keeps its
            // own AsyncResult.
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
            global::GetBronzeLadderResult result2 = new global::GetBronzeLadderResult();
            result2.infos = new List<UserLadderInfo>();
            for (int i = 0; i < result.Leaderboard.Count; i++)
            {
                PlayFab.ClientModels.PlayerLeaderboardEntry entry = result.Leaderboard[i];
                // Rows with a stat of zero or less are dropped, so the list can be shorter than
                // the page size. rank turns the 0-based position back into a 1-based rank; for
                // example, position 0 becomes rank 1.
                if (entry.StatValue > 0)
                {
                    UserLadderInfo item = new UserLadderInfo();
                    item.duelPoint = entry.StatValue;
                    item.userId = entry.PlayFabId;
                    item.nickName = entry.DisplayName;
                    item.rank = entry.Position + 1;
                    result2.infos.Add(item);
                }
            }
            // As on the error path, the capture lets onResult start a new request without that
            // request's AsyncResult being finished or cleared here. onResult runs before result
            // and finished are stored.
            var current = this._asyncResult;
            if (this.onResult != null)
            {
                this.onResult(result2);
            }
            current.result = result2;
            current.finished = true;
            if (this._asyncResult == current) this._asyncResult = null;
        }

        public NetResultCallback<GetBronzeLadderResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }
    }
}
