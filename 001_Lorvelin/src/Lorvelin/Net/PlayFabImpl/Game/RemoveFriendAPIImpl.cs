/*
 * Removes a friend by calling the "RemoveFriend" cloud script with the parameter flattened into
 * string pairs. Execute stores the pending AsyncResult in _result and returns it. OnResult counts
 * an error in the custom response, or a missing response, as failure; otherwise it stores a
 * RemoveFriendResult and raises onResult. OnError handles failures reported by PlayFab itself.
 * Every handler path marks the call finished and clears _result.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class RemoveFriendAPIImpl : IRemoveFriendAPI
    {
        public RemoveFriendAPIImpl () { }
        public NetResultCallback<RemoveFriendResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        /// <summary>
        /// Refers to the one call in flight. Execute overwrites it, so calls must not overlap.
        /// </summary>
        private AsyncResult<RemoveFriendParameter, RemoveFriendResult, NetError> _result;

        public AsyncResult<RemoveFriendParameter, RemoveFriendResult, NetError> Execute (RemoveFriendParameter param)
        {
            _result = new AsyncResult<RemoveFriendParameter, RemoveFriendResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);
            request.FunctionName = "RemoveFriend";
            request.FunctionParameter = paramData;

            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);
            return _result;
        }

        private void OnResult(ExecuteCloudScriptResult result) 
        {

            NetError error = null;
            JsonData data = ErrorHelper.ParseCustomResponse(result, out error);
            // When data is null and no error was parsed, null is sent to onError and result is
            // left unset.
            if (error != null || data == null) 
            {
                _result.error = error;
                if (onError != null) 
                {
                    onError(error);
                }
                _result.finished = true;
                _result = null;
                return;
            }

            RemoveFriendResult friendResult = ParseData(data);
            _result.result = friendResult;

            if (onResult != null) 
            {
                onResult(friendResult);
            }
            _result.finished = true;
            _result = null;

        }

        private void OnError(PlayFabError error) 
        {
            NetError netError = ErrorHelper.ConvertError(error);
            _result.error = netError;
            if (onError != null) 
            {
                onError(netError);
            } 
            _result.finished = true;
            _result = null;
        }

        /// <summary>
        /// Reads nothing from data, so success carries no payload beyond the callback and the
        /// finished flag.
        /// </summary>
        private RemoveFriendResult ParseData(JsonData data)
        {
            RemoveFriendResult result = new RemoveFriendResult();

            return result;
        }

           
    }
}
