/*
 * Deletes mail entries by removing their keys from a PlayFab shared group whose id is built from
 * the current user's id. Execute stores the pending AsyncResult in _asyncResult and returns it.
 * One of the two handlers later completes it and clears the field.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class RemoveMailAPIImpl : IRemoveMailAPI
    {
        public RemoveMailAPIImpl () { }
        public NetResultCallback<RemoveMailResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        private AsyncResult<RemoveMailParameter, RemoveMailResult, NetError> _asyncResult;

        public AsyncResult<RemoveMailParameter, RemoveMailResult, NetError> Execute (RemoveMailParameter param)
        {
            _asyncResult = new AsyncResult<RemoveMailParameter, RemoveMailResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            UpdateSharedGroupDataRequest request = new UpdateSharedGroupDataRequest();
            // GameAPIClientImpl.userId must already be set; with userId "abc" the group id is
            // "FriendsConfirm_abc".
            request.SharedGroupId = "FriendsConfirm_" + GameAPIClientImpl.userId;
            request.KeysToRemove = new List<string>();
            // Each mail id is used as a shared-group key. AddRange throws ArgumentNullException if
            // mailIds is null, before any request is sent.
            request.KeysToRemove.AddRange(param.mailIds);

            PlayFabClientAPI.UpdateSharedGroupData(request, OnUpdateSharedGroupDataResult, OnUpdateSharedGroupDataError);

            return _asyncResult;         
        }

        private void OnUpdateSharedGroupDataResult(UpdateSharedGroupDataResult result) {

            RemoveMailResult removeResult = new RemoveMailResult();
            // The callback fires before result and finished are set on the AsyncResult.
            if (onResult != null) {
                onResult(removeResult);
            }

            _asyncResult.result = removeResult;
            _asyncResult.finished = true;

            _asyncResult = null;
        }

        private void OnUpdateSharedGroupDataError(PlayFabError error) {
            NetError netError = ErrorHelper.ConvertError(error);
            _asyncResult.error = netError;

            if (onError != null) {
                onError(netError);
            }

            _asyncResult.finished = true;
            _asyncResult = null;
        }
    }
}
