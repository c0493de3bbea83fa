/*
 * Asks the cloud script function getRandomActivePlayers for other players and converts the
 * RecommendPlayers array in its reply into SimplifiedPlayerInfo entries. Execute sends one request
 * and returns the pending AsyncResult. The callbacks complete whichever request they captured, and
 * they clear the field only if it still points to that request.
 */
using LitJson;
using System;
using System.Collections.Generic;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetRandomActivePlayersAPIImpl : IGetRandomActivePlayersAPI
    {
        private AsyncResult<GetRandomActivePlayersParameter, GetRandomActivePlayersResult, NetError> _result;
        public GetRandomActivePlayersAPIImpl()
        {
        }

        public NetResultCallback<GetRandomActivePlayersResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<GetRandomActivePlayersParameter, GetRandomActivePlayersResult, NetError> Execute(GetRandomActivePlayersParameter param)
        {
            _result = new AsyncResult<GetRandomActivePlayersParameter, GetRandomActivePlayersResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            var prams = ParameterHelper.ToParamData(param);
            PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest();
            request.FunctionName = "getRandomActivePlayers";
            request.FunctionParameter = new CloudScriptParameter<Dictionary<string, string>>(prams);
            PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);
            return _result;
        }

        private void OnResult(PlayFab.ClientModels.ExecuteCloudScriptResult result)
        {
            // Capturing the request lets a callback such as onResult call Execute again. The new
            // request replaces _result, and the identity check afterwards keeps the new request
            // from being cleared.
            var current = _result;
            NetError customError = null;
            JsonData responseStrict = ErrorHelper.ParseCustomResponse(result, out customError);
            // Both a script-level error and an empty body count as failure, so onError can receive
            // null when only the body is missing.
            if (customError != null || responseStrict == null)
            {
                _result.error = customError;
                if (onError != null)
                {
                    onError(customError);
                }
                current.finished = true;
                if (_result == current) _result = null;
                return;
            }

            // Exceptions from ParseData, such as a cast on a value of another JSON type, are not
            // caught here.
            GetRandomActivePlayersResult finalResult = ParseData(responseStrict);
            _result.result = finalResult;

            if (onResult != null)
            {
                onResult(finalResult);
            }

            current.finished = true;
            if (_result == current) _result = null;
        }

        private void OnError(PlayFab.PlayFabError error)
        {
            var netError = ErrorHelper.ConvertError(error);
            // The conversion happens before the callback so that the captured request already
            // carries its error when onError runs.
            var current = _result;
            current.error = netError;

            if (onError != null)
            {
                onError(netError);
            }

            current.finished = true;
            if (_result == current) _result = null;
        }

        private GetRandomActivePlayersResult ParseData(JsonData data)
        {
            GetRandomActivePlayersResult finalResult = new GetRandomActivePlayersResult();
            finalResult.players = new List<SimplifiedPlayerInfo>();
            // A missing or null RecommendPlayers entry yields an empty player list rather than an
            // error.
            if (data != null && data.Keys.Contains("RecommendPlayers"))
            {
                var lstRecommendPlayers = data["RecommendPlayers"];
                if (lstRecommendPlayers != null)
                {
                    for (int i = 0; i < lstRecommendPlayers.Count; ++i)
                    {
                        // Null array elements are skipped.
                        var recommend = lstRecommendPlayers[i] as JsonData;
                        if (recommend != null)
                        {
                            SimplifiedPlayerInfo simplifiedPlayerInfo = new SimplifiedPlayerInfo();
                            // PlayFabId is read without a key check, whereas NickName and
                            // DuelPoint are set only when their keys are present.
                            simplifiedPlayerInfo.id = (string)recommend["PlayFabId"];
                            if (recommend.Keys.Contains("NickName"))
                            {
                                // A NickName that is present but JSON null becomes an empty
                                // string, while an absent one leaves nickName at its default.
                                simplifiedPlayerInfo.nickName = recommend["NickName"] != null ? (string)recommend["NickName"] : string.Empty;
                            }

                            if (recommend.Keys.Contains("DuelPoint"))
                            {
                                simplifiedPlayerInfo.duelPoint = (int)recommend["DuelPoint"];
                            }

                            // IconId and IconUrl are read without a key check, and a JSON null
                            // becomes an empty string.
                            simplifiedPlayerInfo.iconId = recommend["IconId"] == null ? string.Empty : (string)recommend["IconId"];
                            simplifiedPlayerInfo.iconUrl = recommend["IconUrl"] == null ? string.Empty : (string)recommend["IconUrl"];

                            finalResult.players.Add(simplifiedPlayerInfo);
                        }
                    }
                }
            }

            return finalResult;
        }
    }
}
