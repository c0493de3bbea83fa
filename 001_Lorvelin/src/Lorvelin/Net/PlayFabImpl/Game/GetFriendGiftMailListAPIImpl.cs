/*
 * Loads gift mails from the PlayFab shared group named "FriendGift_" plus the current user id,
 * parsing each stored entry as JSON into a MailInfo. Execute saves a new AsyncResult in the shared
 * field and sends the request. The success or error callback then completes that object, calls the
 * listener and clears the field.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetFriendGiftMailListAPIImpl : IGetFriendGiftMailListAPI
    {
        private AsyncResult<GetFriendGiftMailListParameter, GetFriendGiftMailListResult, NetError> _asyncResult = null;
        public NetResultCallback<GetFriendGiftMailListResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public GetFriendGiftMailListAPIImpl()
        {
        }

        public AsyncResult<GetFriendGiftMailListParameter, GetFriendGiftMailListResult, NetError> Execute(GetFriendGiftMailListParameter param)
        {
            _asyncResult = new AsyncResult<GetFriendGiftMailListParameter, GetFriendGiftMailListResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            // The group id is built from GameAPIClientImpl.userId at the moment of the call, so
            // user "abc" reads group "FriendGift_abc".
            PlayFabClientAPI.GetSharedGroupData(
                new GetSharedGroupDataRequest()
                {
                    SharedGroupId = "FriendGift_" + GameAPIClientImpl.userId,
                    GetMembers = true
                },
                OnGetSharedGroupDataResult,
                OnGetSharedGroupDataError);

            return _asyncResult;
        }

        private void OnGetSharedGroupDataResult(GetSharedGroupDataResult result)
        {
            GetFriendGiftMailListResult giftMailListResult = new GetFriendGiftMailListResult();

            giftMailListResult.mails = new Dictionary<string, MailInfo>();

            // Each data value is a JSON string. The result is keyed by the parsed mail's
            // uniqueKey, not by the group entry's key, so two entries with the same uniqueKey
            // leave only the later one.
            foreach (var pair in result.Data)
            {
                // An entry whose JSON parsing or mail conversion throws is skipped while the rest
                // still load, so the dictionary can hold fewer mails than the group has entries.
                try
                {
                    JsonData jd = JsonMapper.ToObject(pair.Value.Value);

                    MailInfo mailInfo = DataModelHelper.ToMailInfo(null, jd);

                    giftMailListResult.mails[mailInfo.uniqueKey] = mailInfo;
                }
                catch (System.Exception ex)
                {
                }
            }

            // The listener receives the dictionary before the AsyncResult gets its result and
            // finished flag.
            if (onResult != null)
            {
                onResult(giftMailListResult);
            }

            _asyncResult.result = giftMailListResult;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        void OnGetSharedGroupDataError(PlayFabError error)
        {
            // The converted NetError is stored and handed to onError, and the request is then
            // marked finished.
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
