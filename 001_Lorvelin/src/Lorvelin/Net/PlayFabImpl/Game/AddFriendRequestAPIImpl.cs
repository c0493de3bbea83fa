/*
 * Runs the cloud script function AddFriendRequest with the parameter converted by
 * ParameterHelper.ToParamData and wrapped as { data = ... }. The reply goes through
 * ErrorHelper.ParseCustomResponse, which yields either JSON data or a NetError. The outcome is
 * stored on the AsyncResult created by Execute and the matching callback runs. The field is then
 * marked finished and cleared. A transport failure arrives in OnError instead.
 */
using PlayFab;
using Lorvelin.Net;
using LitJson;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game {
    public class AddFriendRequestAPIImpl : IAddFriendRequestAPI {
        private AsyncResult<AddFriendRequestParameter, AddFriendRequestResult, NetError> _result;

        public NetResultCallback<AddFriendRequestResult> onResult {
            get;
            set;
        }

        public NetworkErrorCallback<NetError> onError {
            get;
            set;
        }

        public AsyncResult<AddFriendRequestParameter, AddFriendRequestResult, NetError> Execute(AddFriendRequestParameter param){
            _result = new AsyncResult<AddFriendRequestParameter, AddFriendRequestResult, NetError>();
            _result.parameter = param;
            _result.finished = false;
            ExecuteCloudScriptRequest pfRequest = new ExecuteCloudScriptRequest();
            Dictionary<string,string> para = ParameterHelper.ToParamData(param);
            pfRequest.FunctionName = "AddFriendRequest";
            pfRequest.FunctionParameter = new { data = para };
            PlayFabClientAPI.ExecuteCloudScript(pfRequest,OnResult,OnError);
            return _result;
        }

        private void OnResult(ExecuteCloudScriptResult result){
            NetError error = null;
            JsonData jsonData = ErrorHelper.ParseCustomResponse(result,out error);

            // A reply with neither data nor an error also takes this path. onError may then
            // receive null, and the AsyncResult ends with a null error and no result.
            if(error != null || jsonData == null){
                _result.error = error;
                if(onError != null){
                    onError(error);
                }
                _result.finished = true;
                _result = null;
                return;
            }

            // ParseData ignores the JSON and returns an empty result. Here the result is stored
            // before onResult runs.
            AddFriendRequestResult res = ParseData(jsonData);
            _result.result = res;
            if(onResult != null){
                onResult(res);
            }
            _result.finished = true;
            _result = null;
        }

        private void OnError(PlayFabError error){
            NetError ne = ErrorHelper.ConvertError(error);
            _result.error = ne;
            if(onError != null){
                onError(ne);
            }
            _result.finished = true;
            _result = null;
        }

        private AddFriendRequestResult ParseData(JsonData data){
            AddFriendRequestResult res = new AddFriendRequestResult();
            return res;
        }
    }
}
