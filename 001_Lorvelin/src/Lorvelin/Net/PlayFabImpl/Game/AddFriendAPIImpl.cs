/*
 * Sends a PlayFab AddFriend request for param.userId. The outcome is reported through the returned
 * AsyncResult and through the optional onResult and onError callbacks. Execute stores the
 * AsyncResult in a field, and whichever reply handler runs completes it, marks it finished and
 * clears the field. The field therefore tracks one pending call at a time.
 */
using PlayFab;
using LitJson;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game {
    public class AddFriendAPIImpl : IAddFriendAPI {
        private AsyncResult<AddFriendParameter, AddFriendResult, NetError> _asyncResult;

        public NetResultCallback<AddFriendResult> onResult {
            get;
            set;
        }

        public NetworkErrorCallback<NetError> onError {
            get;
            set;
        }

        public AsyncResult<AddFriendParameter, AddFriendResult, NetError> Execute(AddFriendParameter param){
            _asyncResult = new AsyncResult<AddFriendParameter, AddFriendResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            PlayFabClientAPI.AddFriend(new AddFriendRequest{FriendPlayFabId = param.userId},OnAddFriendResult,OnAddFriendError);

            return _asyncResult;
        }

        /// <summary>
        /// The PlayFab reply is not read, so the caller gets an empty AddFriendResult. onResult
        /// runs before result and finished are set, so a listener sees the AsyncResult still
        /// unfinished.
        /// </summary>
        private void OnAddFriendResult(PlayFab.ClientModels.AddFriendResult result){
            Lorvelin.Net.AddFriendResult addFriendRes = new Lorvelin.Net.AddFriendResult();
            if(onResult != null){
                onResult(addFriendRes);
            }
            _asyncResult.result = addFriendRes;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        private void OnAddFriendError(PlayFabError error){
            NetError ne = ErrorHelper.ConvertError(error);
            _asyncResult.error = ne;
            
            if(onError != null){
                onError(ne);
            }
            _asyncResult.finished = true;
            _asyncResult = null;
        }
    }
}
