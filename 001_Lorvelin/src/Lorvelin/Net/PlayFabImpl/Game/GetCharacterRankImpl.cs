/*
 * Looks up one entry on the PVPRankGold leaderboard centred on the current player and returns it
 * as a single UserLadderInfo. Execute requests one row. The callbacks fill the shared _result,
 * fire onResult or onError, and then clear _result.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;
    using PlayFab.ClientModels;
    using System;
    using System.Runtime.CompilerServices;

    public class GetCharacterRankImpl : IGetCharacterRankAPI, INetGameAPI<GetCharacterRankParameter, GetCharacterRankResult, NetError>, INetAPI, INetGameAPI
    {
        private AsyncResult<GetCharacterRankParameter, GetCharacterRankResult, NetError> _result;

        public NetResultCallback<GetCharacterRankResult> onResult { get; set; }

        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<GetCharacterRankParameter, GetCharacterRankResult, NetError> Execute(GetCharacterRankParameter param)
        {
            this._result = new AsyncResult<GetCharacterRankParameter, GetCharacterRankResult, NetError>();
            this._result.parameter = param;
            this._result.finished = false;
            GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest();
            request.StatisticName = "PVPRankGold";
            // With one row requested the loop normally runs once. If more rows arrive, only the
            // last one is kept, because each pass overwrites info.
            request.MaxResultsCount = 1;
            PlayFabClientAPI.GetLeaderboardAroundPlayer(request, new Action<GetLeaderboardAroundPlayerResult>(this.OnGetLeaderboardResult), new Action<PlayFabError>(this.OnGetLeaderboardError), null);
            return this._result;
        }

        private void OnGetLeaderboardError(PlayFabError error)
        {
            NetError error2 = ErrorHelper.ConvertError(error);
            this._result.error = error2;
            if (this.onError != null)
            {
                this.onError(error2);
            }
            this._result.finished = true;
            this._result = null;
        }

        private void OnGetLeaderboardResult(GetLeaderboardAroundPlayerResult result)
        {
            global::GetCharacterRankResult result2 = new global::GetCharacterRankResult();
            // info starts as an empty UserLadderInfo, so callers still get a non-null object when
            // the leaderboard returns no rows.
            result2.info = new UserLadderInfo();
            for (int i = 0; i < result.Leaderboard.Count; i++)
            {
                PlayFab.ClientModels.PlayerLeaderboardEntry entry = result.Leaderboard[i];
                UserLadderInfo info = new UserLadderInfo();
                // Unlike the ladder pages, no row is skipped for a zero or negative stat. Position
                // is 0-based, so position 4 is reported as rank 5.
                info.duelPoint = entry.StatValue;
                info.userId = entry.PlayFabId;
                info.nickName = entry.DisplayName;
                info.rank = entry.Position + 1;
                result2.info = info;
            }
            if (this.onResult != null)
            {
                this.onResult(result2);
            }
            this._result.result = result2;
            this._result.finished = true;
            this._result = null;
        }
    }
}
