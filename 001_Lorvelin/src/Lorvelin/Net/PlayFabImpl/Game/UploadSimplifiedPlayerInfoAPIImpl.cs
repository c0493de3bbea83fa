/*
 * Sends nickname, icon id and icon url as three keys of one UpdateUserData request, so all three
 * are written by a single call. Completion is reported through the AsyncResult returned by Execute
 * and through the optional callbacks. The callbacks set finished and clear the stored reference,
 * so only the latest call is tracked.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	/// <summary>
	/// Stores nickname, icon id and icon url in the player's user data, where GetPlayerInfo and
	/// queryPlayersInfo read them.
	/// </summary>
	public class UploadSimplifiedPlayerInfoAPIImpl : IUploadSimplifiedPlayerInfo
	{
		private AsyncResult<UploadSimplifiedPlayerInfoParameter, UploadSimplifiedPlayerInfoResult, NetError> _asyncResult;

		public NetResultCallback<UploadSimplifiedPlayerInfoResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<UploadSimplifiedPlayerInfoParameter, UploadSimplifiedPlayerInfoResult, NetError> Execute(UploadSimplifiedPlayerInfoParameter param)
		{
			_asyncResult = new AsyncResult<UploadSimplifiedPlayerInfoParameter, UploadSimplifiedPlayerInfoResult, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;

			UpdateUserDataRequest request = new UpdateUserDataRequest();
			request.Data = new Dictionary<string, string>();
			request.Data[UserDataKeys.NICK_NAME] = param.nickname;
			request.Data[UserDataKeys.ICON_ID] = param.iconId;
			request.Data[UserDataKeys.ICON_URL] = param.iconUrl;
			// The reply's content is never read; success yields an empty
			// UploadSimplifiedPlayerInfoResult.
			PlayFabClientAPI.UpdateUserData(request, OnUpdateUserDataResult, OnUpdateUserDataError);
			return _asyncResult;
		}

		private void OnUpdateUserDataResult(UpdateUserDataResult result)
		{
			UploadSimplifiedPlayerInfoResult ret = new UploadSimplifiedPlayerInfoResult();
			// As in the nickname upload, the callback fires before the AsyncResult is marked
			// finished.
			if (onResult != null)
			{
				onResult(ret);
			}
			_asyncResult.result = ret;
			_asyncResult.finished = true;
			_asyncResult = null;
		}

		private void OnUpdateUserDataError(PlayFabError error)
		{
			// The same NetError instance goes to onError and into the AsyncResult.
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
