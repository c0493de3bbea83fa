/*
 * Fetches three read-only user data keys from PlayFab: "SendGiftCount", "ReceiveGiftCount" and
 * "SendGiftRecord". Each JSON value becomes, respectively, the send totals, the receive totals or
 * the per-target send history of a single result. Execute stores a new AsyncResult in the shared
 * field and issues the request. The success callback parses the values, calls the listener and
 * completes the object, while the error callback converts the PlayFab error. Either callback
 * clears the field when done.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;


namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetFriendGiftRecordAPIImpl : IGetFriendGiftRecordAPI
    {
        private AsyncResult<GetFriendGiftRecordParameter, GetFriendGiftRecordResult, NetError> _asyncResult = null;
        public NetResultCallback<GetFriendGiftRecordResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public GetFriendGiftRecordAPIImpl()
        {

        }

        public AsyncResult<GetFriendGiftRecordParameter, GetFriendGiftRecordResult, NetError> Execute(GetFriendGiftRecordParameter param)
        {
            _asyncResult = new AsyncResult<GetFriendGiftRecordParameter, GetFriendGiftRecordResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;

            // Only these three keys are requested, so Data in the reply holds at most these
            // entries.
            PlayFabClientAPI.GetUserReadOnlyData(
                new GetUserDataRequest()
                {
                    Keys = new List<string>()
                    {
                        "SendGiftCount",
                        "ReceiveGiftCount",
                        "SendGiftRecord"
                    }
                },
                OnGetUserReadOnlyDataResult,
                OnGetUserReadOnlyDataError);

            return _asyncResult;
        }

        private void OnGetUserReadOnlyDataResult(GetUserDataResult result)
        {
            GetFriendGiftRecordResult getFriendGiftRecordResult = new GetFriendGiftRecordResult();

            // All three parts are created before parsing, so a missing or unparsable key still
            // yields a non-null, freshly constructed part rather than null.
            getFriendGiftRecordResult.sendInfo = new GiftSendInfo();
            getFriendGiftRecordResult.receiveInfo = new GiftReceiveInfo();
            getFriendGiftRecordResult.sendRecords = new Dictionary<string, GiftSendRecordInfo>();

            Dictionary<string, UserDataRecord> data = result.Data;

            // Each key is parsed inside its own try block, so a bad "SendGiftCount" value does not
            // stop the other two keys from loading.
            if (data.ContainsKey("SendGiftCount"))
            {
                try
                {
                    string sendGiftCountString = data["SendGiftCount"].Value;

                    JsonData jd = JsonMapper.ToObject(sendGiftCountString);
                    // ToGiftSendInfo fills the object created above in place instead of returning
                    // a new one.
                    DataModelHelper.ToGiftSendInfo(getFriendGiftRecordResult.sendInfo, jd);
                }
                catch (System.Exception ex)
                {
                }
            }

            // result.Data is the same dictionary as data, so this check matches the one above.
            if (result.Data.ContainsKey("ReceiveGiftCount"))
            {
                try
                {
                    string receiveGiftCountString = data["ReceiveGiftCount"].Value;

                    JsonData jd = JsonMapper.ToObject(receiveGiftCountString);
                    DataModelHelper.ToGiftReceiveInfo(getFriendGiftRecordResult.receiveInfo, jd);
                }
                catch (System.Exception ex)
                {
                }
            }

            if (result.Data.ContainsKey("SendGiftRecord"))
            {
                try
                {
                    string sendGiftRecordString = data["SendGiftRecord"].Value;

                    JsonData jd = JsonMapper.ToObject(sendGiftRecordString);
                    // Records are added into the dictionary created above. If this value fails to
                    // parse, the dictionary stays as the helper left it.
                    DataModelHelper.ToGiftSendRecordInfoDictionary(getFriendGiftRecordResult.sendRecords, jd);
                }
                catch (System.Exception ex)
                {
                }
            }

            // The listener runs before the AsyncResult is given the result and marked finished.
            if (onResult != null)
            {
                onResult(getFriendGiftRecordResult);
            }

            _asyncResult.result = getFriendGiftRecordResult;
            _asyncResult.finished = true;
            _asyncResult = null;
        }

        void OnGetUserReadOnlyDataError(PlayFabError error)
        {
            // The converted error is stored first, so a caller polling the AsyncResult sees it
            // once finished is set.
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
