/*
 * Fetches a player's mail list by reading two PlayFab shared groups at once: one named emails_
 * plus the user id, and one named FriendsConfirm_ plus the user id. Both groups' JSON entries are
 * merged into one dictionary of MailInfo. Execute starts both requests and returns the pending
 * AsyncResult. Each of the four callbacks records its outcome, sets its own completion flag and
 * calls CheckResult. CheckResult reports to onResult or onError only after both flags are set.
 */
using LitJson;
using System;
using System.Collections.Generic;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetMailListAPIImpl : INetGameAPI<GetMailListParameter, GetMailListResult, NetError>, IGetMailListAPI
    {
        private AsyncResult<GetMailListParameter, GetMailListResult, NetError> _asyncResult = null;
        /// <summary>
        /// There is one completion flag per shared-group request. Execute resets both, and the
        /// matching success or error callback sets its flag.
        /// </summary>
        private bool _getMailsFinished = false;
        private bool _getFriendMailsFinished = false;

        public GetMailListAPIImpl()
        {
        }

        public NetResultCallback<GetMailListResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<GetMailListParameter, GetMailListResult, NetError> Execute(GetMailListParameter param)
        {
            _asyncResult = new AsyncResult<GetMailListParameter, GetMailListResult, NetError>();
            _asyncResult.parameter = param;
            _asyncResult.finished = false;
            // The result and its dictionary are created up front because both success callbacks
            // write into the same dictionary as their responses arrive.
            _asyncResult.result = new GetMailListResult();
            _asyncResult.result.mails = new Dictionary<string, MailInfo>();
            _getFriendMailsFinished = false;
            _getMailsFinished = false;

            PlayFab.ClientModels.GetSharedGroupDataRequest req = new PlayFab.ClientModels.GetSharedGroupDataRequest();
            req.SharedGroupId = string.Format("emails_{0}", GameAPIClientImpl.userId);
            req.GetMembers = true;
            // The two requests are not chained, so their callbacks can run in either order; the
            // flags decide when the result is ready, not the order.
            PlayFab.PlayFabClientAPI.GetSharedGroupData(req, OnGetSharedGroupDataMailListResult, OnGetSharedGroupDataMailListError);

            PlayFab.ClientModels.GetSharedGroupDataRequest req2 = new PlayFab.ClientModels.GetSharedGroupDataRequest();
            req2.SharedGroupId = string.Format("FriendsConfirm_{0}", GameAPIClientImpl.userId);
            req2.GetMembers = true;
            PlayFab.PlayFabClientAPI.GetSharedGroupData(req2, OnGetSharedGroupDataFriendRequestResult, OnGetSharedGroupDataFriendRequestError);

            return _asyncResult;
        }

        private void OnGetSharedGroupDataMailListResult(PlayFab.ClientModels.GetSharedGroupDataResult result)
        {
            foreach (var kvp in result.Data)
            {
                try
                {
                    // Each shared-group value is a JSON string. An entry that fails to parse or
                    // convert is dropped silently, and the remaining entries still load.
                    var data = LitJson.JsonMapper.ToObject(kvp.Value.Value);
                    var mailInfo = DataModelHelper.ToMailInfo(null, data);
                    // Entries are keyed by uniqueKey, so an entry from either group with the same
                    // key replaces an earlier one, and the later response wins.
                    _asyncResult.result.mails[mailInfo.uniqueKey] = mailInfo;
                }
                catch (Exception)
                { 
                }
            }

            _getMailsFinished = true;
            CheckResult();
        }

        private void OnGetSharedGroupDataMailListError(PlayFab.PlayFabError error)
        {
            var netError = ErrorHelper.ConvertError(error);
            // The error is recorded while the other request still runs to completion. If both
            // requests fail, the second error to arrive overwrites the first.
            _asyncResult.error = netError;

            _getMailsFinished = true;
            CheckResult();
        }

        private void OnGetSharedGroupDataFriendRequestResult(PlayFab.ClientModels.GetSharedGroupDataResult result)
        {
            foreach (var kvp in result.Data)
            {
                try
                {
                    var data = LitJson.JsonMapper.ToObject(kvp.Value.Value);
                    var mailInfo = DataModelHelper.ToMailInfo(null, data);
                    _asyncResult.result.mails[mailInfo.uniqueKey] = mailInfo;
                }
                catch (Exception)
                {
                }
            }

            _getFriendMailsFinished = true;
            CheckResult();
        }

        private void OnGetSharedGroupDataFriendRequestError(PlayFab.PlayFabError error)
        {
            var netError = ErrorHelper.ConvertError(error);
            _asyncResult.error = netError;

            _getFriendMailsFinished = true;
            CheckResult();
        }

        private void CheckResult()
        {
            // This returns early until both requests have reported, so nothing is reported after a
            // single response.
            if (_getMailsFinished == false || _getFriendMailsFinished == false)
            {
                return;
            }

            // One error fails the whole call, and any mails already merged from the other group
            // are discarded by nulling the result.
            if (_asyncResult.error != null)
            {
                _asyncResult.result = null;
                if (null != onError)
                {
                    onError(_asyncResult.error);
                }
            }
            else
            {
                if (null != onResult)
                {
                    onResult(_asyncResult.result);
                }
            }

            // finished is set only after the callback returns.
            _asyncResult.finished = true;
            _asyncResult = null;
        }
    }
}
