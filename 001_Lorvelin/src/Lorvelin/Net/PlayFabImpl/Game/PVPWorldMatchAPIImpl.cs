/*
 * Requests a worldwide PvP opponent by running the PlayFab cloud-script function "matchMaking"
 * with no arguments. The single rival in the reply is copied into a PVPWorldMatchResult. Execute
 * returns the pending AsyncResult at once. OnResult or OnError later completes it, fires the
 * matching delegate and clears the field.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;
    using PlayFab.ClientModels;
    using LitJson;

    public class PVPWorldMatchAPIImpl : IPVPWorldMatchAPI
    {
        /// <summary>
        /// Pending-request handle. Execute overwrites it and the handlers null it when done.
        /// </summary>
        private AsyncResult<PVPWorldMatchParameter, PVPWorldMatchResult, NetError> _result;

        public PVPWorldMatchAPIImpl()
        {
        }
        public NetResultCallback<PVPWorldMatchResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<PVPWorldMatchParameter, PVPWorldMatchResult, NetError> Execute(PVPWorldMatchParameter param)
        {
            this._result = new AsyncResult<PVPWorldMatchParameter, PVPWorldMatchResult, NetError>();
            this._result.parameter = param;
            this._result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            // Only the function name is sent; the parameter is recorded on the handle but not
            // forwarded.
            request.FunctionName = "matchMaking";

            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);

            return this._result;
        }

        private void OnResult(ExecuteCloudScriptResult result)
        {
            NetError netError = null;
            JsonData data = ErrorHelper.ParseCustomResponse(result, out netError);
            // A reported error or a null payload sends the call down the error path. netError may
            // be null when only the payload is missing.
            if (netError != null || data == null)
            {
                this._result.error = netError;
                if (this.onError != null)
                    this.onError(netError);

                this._result.finished = true;
                this._result = null;
                return;
            }

            PVPWorldMatchResult pvpResult = this.ParseData(data);
            this._result.result = pvpResult;

            if (this.onResult != null)
                this.onResult(pvpResult);

            this._result.finished = true;
            this._result = null;
        }

        private void OnError(PlayFabError apiError)
        {
            NetError error = ErrorHelper.ConvertError(apiError);
            this._result.error = error;

            if (this.onError != null)
                this.onError(error);

            this._result.finished = true;
            this._result = null;
        }

        private PVPWorldMatchResult ParseData(JsonData data)
        {
            PVPWorldMatchResult ret = new PVPWorldMatchResult();
            // Without "PlayerLeaderboardEntry", a result with every field left at its default is
            // returned and still reported as success.
            if (data.Keys.Contains("PlayerLeaderboardEntry"))
            {
                string rivalId = (string)data["PlayerLeaderboardEntry"]["PlayFabId"];
                int statValue = (int)data["PlayerLeaderboardEntry"]["StatValue"];
                int position = (int)data["PlayerLeaderboardEntry"]["Position"];
                // Once the leaderboard entry exists, "Level", "rivalDuelPoint" and "NickName" are
                // read without key checks, so the reply must include them.
                int level = (int)data["Level"];
                // A fixed 1000 is added to the server value. For example, a rivalDuelPoint of 250
                // becomes 1250 in the result.
                int duelPoint = (int)data["rivalDuelPoint"] + 1000;
                string name = (string)data["NickName"];
                ret.rivalId = rivalId;
                ret.rivalNickName = name;
                ret.rivalDuelPoint = duelPoint;
                ret.rivalLevel = level;
                // The leaderboard position is stored as rivalRank.
                ret.rivalRank = position;
                ret.statValue = statValue;

            }

            return ret;
        }
    }
}
