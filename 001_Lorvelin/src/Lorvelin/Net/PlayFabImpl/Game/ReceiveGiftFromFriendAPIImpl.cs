/*
 * Claims gifts from friends by running the cloud script function receiveGiftFromFriend and turns
 * the reply into send counts, receive counts and per-friend send records. Execute stores the
 * pending AsyncResult in _result and returns it. OnResult or OnError later fills that object,
 * calls onResult or onError, marks it finished and clears the field. Only one call per instance
 * may be outstanding, because a second Execute overwrites _result.
 */
using LitJson;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    /// <summary>
    /// 取得好友赠送的邮件
    /// </summary>
    public class ReceiveGiftFromFriendAPIImpl : IReceiveGiftFromFriendAPI
    {
        #region ~public
        public NetResultCallback<ReceiveGiftFromFriendResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<ReceiveGiftFromFriendParameter, ReceiveGiftFromFriendResult, NetError> Execute(ReceiveGiftFromFriendParameter param)
        {
            _result = new AsyncResult<ReceiveGiftFromFriendParameter, ReceiveGiftFromFriendResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();

            // ParameterHelper writes the parameter's userId under the key email_tokens.
            Dictionary<string, string> paramData = ParameterHelper.ToParamData(param);

            request.FunctionName = "receiveGiftFromFriend";
            request.FunctionParameter = paramData;

            PlayFabClientAPI.ExecuteCloudScript(request, OnResult, OnError);

            return _result;
        }
        #endregion ~public

        #region ~private
        private AsyncResult<ReceiveGiftFromFriendParameter, ReceiveGiftFromFriendResult, NetError> _result;

        private void OnResult(ExecuteCloudScriptResult result)
        {
            NetError error = null;
            // A reply with an error or without a payload is reported through onError. The error
            // passed may be null when only the payload is missing.
            JsonData customResult = ErrorHelper.ParseCustomResponse(result, out error);

            if (error != null || customResult == null)
            {
                this._result.error = error;
                if (this.onError != null)
                {
                    this.onError(error);
                }

                this._result.finished = true;
                this._result = null;
                return;
            }

            ReceiveGiftFromFriendResult converted = ParseData(customResult);

            this._result.result = converted;

            if (this.onResult != null)
            {
                this.onResult(converted);
            }

            this._result.finished = true;
            this._result = null;
        }

        private void OnError(PlayFabError error)
        {
            NetError convertedError = ErrorHelper.ConvertError(error);

            this._result.error = convertedError;

            if (this.onError != null)
            {
                this.onError(convertedError);
            }

            this._result.finished = true;
            this._result = null;
        }

        /// <summary>
        /// The three sub-objects are created up front, so callers always get non-null sendInfo,
        /// receiveInfo and sendRecords, even when keys are missing or fail to parse.
        /// </summary>
        private ReceiveGiftFromFriendResult ParseData(JsonData data)
        {
            ReceiveGiftFromFriendResult result = new ReceiveGiftFromFriendResult();
            result.sendInfo = new GiftSendInfo();
            result.receiveInfo = new GiftReceiveInfo();
            result.sendRecords = new Dictionary<string, GiftSendRecordInfo>();

            // 已经赠送数量
            if (data.Keys.Contains("SendGiftCount"))
            {
                // Any failure here, such as a non-string value or malformed JSON, is swallowed.
                // sendInfo is left as it was, possibly partly filled, and the remaining sections
                // are still read.
                try
                {
                    // The value is a string that holds JSON, so it is parsed a second time before
                    // DataModelHelper fills sendInfo.
                    string jsonStr = (string)data["SendGiftCount"];
                    JsonData jsonData = JsonMapper.ToObject(jsonStr);
                    DataModelHelper.ToGiftSendInfo(result.sendInfo, jsonData);
                }
                catch (Exception)
                {
                }
            }
            // 已经领取数量
            if (data.Keys.Contains("ReceiveGiftCount"))
            {
                // Failures here are swallowed in the same way and leave receiveInfo at whatever
                // state it reached.
                try
                {
                    string jsonStr = (string)data["ReceiveGiftCount"];
                    JsonData jsonData = JsonMapper.ToObject(jsonStr);
                    DataModelHelper.ToGiftReceiveInfo(result.receiveInfo, jsonData);
                }
                catch (Exception)
                {
                }
            }
            // 赠送记录
            if (data.Keys.Contains("SendGiftRecord"))
            {
                try
                {
                    string jsonStr = (string)data["SendGiftRecord"];
                    JsonData jsonData = JsonMapper.ToObject(jsonStr);
                    // On a parse failure the dictionary keeps whatever entries were added before
                    // the error.
                    DataModelHelper.ToGiftSendRecordInfoDictionary(result.sendRecords, jsonData);
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
        #endregion ~private
    }
}
