/*
 * Starts matchmaking for PvP by running the PlayFab cloud-script function "activeMatchMaking" with
 * no arguments. The returned "MatchMakingResult" array becomes a list of PVPRivalInfo. Execute
 * returns the pending AsyncResult right away. OnResult or OnError later fills it, sets finished,
 * calls the matching delegate and clears the field.
 */
namespace Lorvelin.Net.PlayFabImpl.Game
{
    using PlayFab;
    using PlayFab.ClientModels;
    using LitJson;
    using System.Collections;
    using System.Collections.Generic;

    public class PVPActiveMatchAPIImpl : IPVPActiveMatchAPI
    {
        /// <summary>
        /// The handle for the call in progress. It is replaced by Execute and nulled when a handler
        /// finishes.
        /// </summary>
        private AsyncResult<PVPActiveMatchParameter, PVPActiveMatchResult, NetError> _result;

        public PVPActiveMatchAPIImpl()
        {
        }
        public NetResultCallback<PVPActiveMatchResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get;set; }

        public AsyncResult<PVPActiveMatchParameter, PVPActiveMatchResult, NetError> Execute(PVPActiveMatchParameter param)
        {
            this._result = new AsyncResult<PVPActiveMatchParameter, PVPActiveMatchResult, NetError>();
            this._result.parameter = param;
            this._result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            // Only the function name is sent; the parameter is kept on the handle but not
            // forwarded.
            request.FunctionName = "activeMatchMaking";

            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);

            return this._result;
        }

        private void OnResult(ExecuteCloudScriptResult result)
        {
            NetError netError = null;
            JsonData data = ErrorHelper.ParseCustomResponse(result, out netError);
            // Only a reported error is treated as failure here. A null payload still goes to
            // ParseData, which returns an empty rival list.
            if (netError != null)
            {
                this._result.error = netError;
                if (this.onError != null)
                    this.onError(netError);

                this._result.finished = true;
                this._result = null;
                return;
            }

            PVPActiveMatchResult ret = this.ParseData(data);
            this._result.result = ret;

            if (this.onResult != null)
                this.onResult(ret);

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

        private PVPActiveMatchResult ParseData(JsonData data)
        {
            PVPActiveMatchResult ret = new PVPActiveMatchResult();

            ret.rivalInfos = new List<PVPRivalInfo>();

            // A missing payload or list key gives an empty rival list rather than an error.
            if (data == null || !data.Keys.Contains("MatchMakingResult"))
                return ret;

            // Each element of the array must be a JSON object, since its keys are read directly
            // below.
            IList rivalInfoArray = (IList)data["MatchMakingResult"];

            foreach (var info in rivalInfoArray)
            {
                JsonData data_info = info as JsonData;
                PVPRivalInfo rivalInfo = new PVPRivalInfo();

                // When "PlayerLeaderboardEntry" exists, its "PlayFabId", "StatValue" and
                // "Position" must all be present. Each other field is read only if its key exists,
                // and otherwise keeps the PVPRivalInfo default.
                if (data_info.Keys.Contains("PlayerLeaderboardEntry"))
                {
                    rivalInfo.rivalId = (string)data_info["PlayerLeaderboardEntry"]["PlayFabId"];
                    rivalInfo.statValue = (int)data_info["PlayerLeaderboardEntry"]["StatValue"];
                    rivalInfo.position = (int)data_info["PlayerLeaderboardEntry"]["Position"];
                }

                if (data_info.Keys.Contains("Level"))
                    rivalInfo.rivalLevel = (int)data_info["Level"];

                if (data_info.Keys.Contains("rivalDuelPoint"))
                    rivalInfo.rivalDuelPoint = (int)data_info["rivalDuelPoint"];

                if (data_info.Keys.Contains("NickName"))
                    rivalInfo.rivalName = (string)data_info["NickName"];

                // Every element is added even if none of its keys matched, so the list length
                // always equals the array length. For example, three entries give three rivals.
                ret.rivalInfos.Add(rivalInfo);
            }

            return ret;
        }
    }
}
