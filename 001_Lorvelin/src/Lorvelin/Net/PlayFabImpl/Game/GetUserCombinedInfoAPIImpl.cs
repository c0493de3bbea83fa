/*
 * Requests account info, virtual currencies and user data for a player in one GetUserCombinedInfo
 * call, then extracts the nickname and the gem and gold balances. Execute returns the shared
 * AsyncResult at once. A handler later fills it, runs the optional callback, marks it finished and
 * clears the field.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetUserCombinedInfoAPIImpl : IGetUserCombinedInfoAPI
    {
		AsyncResult<GetUserCombinedInfoParameter, GetUserCombinedInfoResult, NetError> _asyncResult;

		public NetResultCallback<GetUserCombinedInfoResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<GetUserCombinedInfoParameter, GetUserCombinedInfoResult, NetError> Execute(GetUserCombinedInfoParameter param)
		{
			_asyncResult = new AsyncResult<GetUserCombinedInfoParameter, GetUserCombinedInfoResult, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;

			GetUserCombinedInfoRequest request = new GetUserCombinedInfoRequest();
			// A null or empty userId leaves PlayFabId unset, so the request targets the signed-in
			// player.
			if (!string.IsNullOrEmpty(param.userId))
			{
				request.PlayFabId = param.userId;
			}
			// These three flags choose which sections PlayFab includes in the reply.
			request.GetAccountInfo = true;
			request.GetVirtualCurrency = true;
			request.GetUserData = true;

			PlayFabClientAPI.GetUserCombinedInfo(request, OnGetUserCombinedInfoResult, OnGetUserCombinedInfoError);

			return _asyncResult;
		}

		void OnGetUserCombinedInfoResult(PlayFab.ClientModels.GetUserCombinedInfoResult result)
		{
			GetUserCombinedInfoResult ret = new GetUserCombinedInfoResult();
			// Currencies are read only when the user-data section is present. A reply without it
			// leaves nickName, gem and gold at their defaults.
			if (result.Data != null)
			{
				if (result.Data.ContainsKey("NickName"))
				{
					ret.nickName = result.Data["NickName"].Value;
				}

				var virtualCurrenies = result.VirtualCurrency;

				// "HC" fills gem and "SC" fills gold. A missing code leaves that field at its
				// default.
				if (virtualCurrenies.ContainsKey("HC"))
					ret.gem = result.VirtualCurrency["HC"];
				
				if (virtualCurrenies.ContainsKey("SC"))
					ret.gold = result.VirtualCurrency["SC"];
			}

			
			if (onResult != null)
			{
				onResult(ret);
			}
			_asyncResult.result = ret;
			_asyncResult.finished = true;
			_asyncResult = null;
		}

		void OnGetUserCombinedInfoError(PlayFabError error)
		{
			NetError err = ErrorHelper.ConvertError(error);
			_asyncResult.error = err;

			if (onError != null)
			{
				onError(err);
			}
			_asyncResult.finished = true;
			_asyncResult = null;
		}
	}
}
