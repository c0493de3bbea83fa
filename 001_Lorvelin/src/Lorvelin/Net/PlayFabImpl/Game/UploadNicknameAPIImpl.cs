/*
 * Writes the nickname under UserDataKeys.NICK_NAME with one UpdateUserData request. Completion is
 * reported through the AsyncResult returned by Execute and through the optional callbacks. A
 * successful result carries no data. The callbacks set finished and clear the stored reference, so
 * a second Execute before the reply replaces the tracked result.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	/// <summary>
	/// Stores the nickname in the player's user data, where GetPlayerInfo reads it.
	/// </summary>
	public class UploadNicknameAPIImpl : IUploadNicknameAPI
	{
		private AsyncResult<UploadNicknameParameter, UploadNicknameResult, NetError> _asyncResult;

		public NetResultCallback<UploadNicknameResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<UploadNicknameParameter, UploadNicknameResult, NetError> Execute(UploadNicknameParameter param)
		{
			_asyncResult = new AsyncResult<UploadNicknameParameter, UploadNicknameResult, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;

			UpdateUserDataRequest request = new UpdateUserDataRequest();
			request.Data = new Dictionary<string, string>();
			request.Data[UserDataKeys.NICK_NAME] = param.nickname;
			PlayFabClientAPI.UpdateUserData(request, OnUpdateUserDataResult, OnUpdateUserDataError);
			return _asyncResult;
		}

		private void OnUpdateUserDataResult(UpdateUserDataResult result)
		{
			UploadNicknameResult ret = new UploadNicknameResult();
			// onResult runs before the AsyncResult receives its result and finished flag, so a
			// callback that reads the returned AsyncResult still sees it unfinished.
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
