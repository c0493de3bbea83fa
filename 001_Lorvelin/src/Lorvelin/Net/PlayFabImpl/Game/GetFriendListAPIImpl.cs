/*
 * Builds the current user's friend list from the keys of the PlayFab shared group "FriendList_"
 * plus the user id; the stored values are not read. Execute records a fresh AsyncResult in the
 * shared field and starts the request. The success or error callback then fills that object, calls
 * the listener, marks it finished and clears the field.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetFriendListAPIImpl : IGetFriendListAPI
    {
        private AsyncResult<GetFriendListParameter, GetFriendListResult, NetError> _asyncResult = null;
        public NetResultCallback<GetFriendListResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public GetFriendListAPIImpl()
        {

        }

        public AsyncResult<GetFriendListParameter, GetFriendListResult, NetError> Execute(GetFriendListParameter param)
        {
            _asyncResult = new AsyncResult<GetFriendListParameter, GetFriendListResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            PlayFabClientAPI.GetSharedGroupData(
                new GetSharedGroupDataRequest()
                {
                    SharedGroupId = "FriendList_" + GameAPIClientImpl.userId,
                },
                OnGetSharedGroupDataResult,
                OnGetSharedGroupDataError);

            return _asyncResult;
        }

        private void OnGetSharedGroupDataResult(GetSharedGroupDataResult result)
        {
            GetFriendListResult getFriendRelationResult = new GetFriendListResult();

            getFriendRelationResult.friends = new List<string>();

            // Each data key is taken as one friend id, in the order the response dictionary
            // enumerates them. An empty group gives an empty list, not null.
            foreach (var pair in result.Data)
            {
                try
                {
                    getFriendRelationResult.friends.Add(pair.Key);
                }
                catch (System.Exception ex)
                {
                }
            }

            // The listener receives the list before the AsyncResult gets its result and finished
            // flag.
            if (onResult != null)
            {
                onResult(getFriendRelationResult);
            }

            _asyncResult.result = getFriendRelationResult;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        void OnGetSharedGroupDataError(PlayFabError error)
        {
            // The converted error is stored on the AsyncResult and passed to onError before
            // finished is set.
            NetError netError = ErrorHelper.ConvertError(error);

            _asyncResult.error = netError;

            if (onError != null)
            {
                onError(netError);
            }

            _asyncResult.finished = true;
            _asyncResult = null;
        }
    }
}
