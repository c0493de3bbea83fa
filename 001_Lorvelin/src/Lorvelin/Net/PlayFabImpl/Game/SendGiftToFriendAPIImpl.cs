/*
 * Sends a gift to a friend through the "sendGiftToFriend" cloud script and reads back the send
 * counts, the receive counts and the send records. Execute flattens the parameter into string
 * pairs, starts the call and returns the pending AsyncResult in _result. OnResult routes an error
 * or an empty response to onError; otherwise ParseData builds the result, which is stored before
 * onResult runs. OnError handles PlayFab-level failures, and each path marks the call finished and
 * clears _result.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class SendGiftToFriendAPIImpl : ISendGiftToFriendAPI   
    {
        public SendGiftToFriendAPIImpl () { }
        public NetResultCallback<SendGiftToFriendResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        private AsyncResult<SendGiftToFriendParameter, SendGiftToFriendResult, NetError> _result;


        public AsyncResult<SendGiftToFriendParameter, SendGiftToFriendResult, NetError> 
            Execute(SendGiftToFriendParameter param)
        {
            _result = new AsyncResult<SendGiftToFriendParameter, SendGiftToFriendResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);

            request.FunctionName = "sendGiftToFriend";
            request.FunctionParameter = paramData;
            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);
            return _result;    
        }

        private void OnResult(ExecuteCloudScriptResult result) 
        {
            NetError error = null;
            JsonData packageData = ErrorHelper.ParseCustomResponse(result, out error);
            if (error != null || packageData == null)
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

            SendGiftToFriendResult giftResult = ParseData(packageData);
            _result.result = giftResult;
            if (onResult != null) 
            {
                onResult(giftResult);
            }

            _result.finished = true;
            _result = null;
        }

        private void OnError(PlayFabError error) 
        {
            NetError netError = ErrorHelper.ConvertError(error);
            _result.error = netError;
            if (onError != null) {
                onError(netError);
            }

            _result.finished = true;
            _result = null;
        }

        private SendGiftToFriendResult ParseData(JsonData data)
        {
            SendGiftToFriendResult result = new SendGiftToFriendResult();

            // All three parts exist before parsing, so each is non-null in the result even when
            // its key is absent or its JSON fails to parse.
            result.sendInfo = new GiftSendInfo();
            result.receiveInfo = new GiftReceiveInfo();
            result.sendRecords = new Dictionary<string, GiftSendRecordInfo>();
            
            if (data.Keys.Contains("SendGiftCount"))
            {
                // Any exception in this block, from a non-string value, bad JSON or the mapper, is
                // swallowed. sendInfo is left as it was when the throw happened.
                try
                {
                    // The value is itself a JSON document encoded as a string, so it is cast to
                    // string and parsed a second time before mapping.
                    string realSendInfo = (string)data["SendGiftCount"];
                    JsonData dataSendInfo = LitJson.JsonMapper.ToObject(realSendInfo);
                    
                    DataModelHelper.ToGiftSendInfo(result.sendInfo, dataSendInfo);
                }
                catch (System.Exception)
                {
                }
            }

            if (data.Keys.Contains("ReceiveGiftCount"))
            {

                // Uses the same two-step decode as the send counts. On failure receiveInfo stays
                // at its defaults, or filled only as far as the mapper got before the throw.
                try
                {
                    string realReceiveInfo = (string)data["ReceiveGiftCount"];

                    JsonData dataReceiveInfo = LitJson.JsonMapper.ToObject(realReceiveInfo);
                    DataModelHelper.ToGiftReceiveInfo(result.receiveInfo, dataReceiveInfo);
                }
                catch (System.Exception)
                {
                }
            }
           
            if (data.Keys.Contains("SendGiftRecord"))
            {
                try
                {
                    string realNotifyInfo = (string)data["SendGiftRecord"];
                    JsonData dataNotifyInfo = LitJson.JsonMapper.ToObject(realNotifyInfo);
                    // Records are added into the prepared dictionary. If parsing fails the
                    // dictionary stays empty or partly filled, and the result is still reported as
                    // success.
                    DataModelHelper.ToGiftSendRecordInfoDictionary(result.sendRecords, dataNotifyInfo);
                }
                catch (System.Exception)
                {
                }
                
            }

            return result;
        }
    }
}
