/*
 * Sends the display name in one UpdateUserTitleDisplayName request. Execute returns an
 * AsyncResult, which the PlayFab callback completes while also firing the optional onResult or
 * onError. Each callback sets finished and clears the stored reference, so one instance follows
 * one pending request at a time.
 */
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	/// <summary>
	/// Sets the account's title display name, the name the leaderboards show. A taken or rejected
	/// name comes back as an error with the backend's code.
	/// </summary>
	public class UploadTitleDisplayNameImpl : IUploadTitleDisplayName
	{
		private AsyncResult<UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult, NetError> _asyncResult;

		public NetResultCallback<UploadTitleDisplayNameResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult, NetError> Execute(UploadTitleDisplayNameParameter param)
		{
			_asyncResult = new AsyncResult<UploadTitleDisplayNameParameter, UploadTitleDisplayNameResult, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;

			UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest();
			request.DisplayName = param.displayName;
			PlayFabClientAPI.UpdateUserTitleDisplayName(request, OnUpdateResult, OnUpdateError);
			return _asyncResult;
		}

		private void OnUpdateResult(UpdateUserTitleDisplayNameResult result)
		{
			// The PlayFab reply is discarded; success carries no fields.
			UploadTitleDisplayNameResult ret = new UploadTitleDisplayNameResult();
			if (onResult != null)
			{
				onResult(ret);
			}
			_asyncResult.result = ret;
			_asyncResult.finished = true;
			_asyncResult = null;
		}

		private void OnUpdateError(PlayFabError error)
		{
			// Errors pass through ErrorHelper.ConvertError, and the callback and the AsyncResult
			// receive the same NetError.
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
