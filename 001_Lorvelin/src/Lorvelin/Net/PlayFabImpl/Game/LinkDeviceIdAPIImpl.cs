/*
 * Links an Android device id, device model and OS to the signed-in PlayFab account with
 * LinkAndroidDeviceID, and reports success as an empty LinkDeviceIdResult. Execute starts the
 * request and returns the shared AsyncResult. A handler later fills it, runs the optional
 * callback, marks it finished and clears the field.
 */
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class LinkDeviceIdAPIImpl : ILinkDeviceIdAPI
	{
		AsyncResult<LinkDeviceIdParameter, LinkDeviceIdResult, NetError> _asyncResult;

		public NetResultCallback<LinkDeviceIdResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<LinkDeviceIdParameter, LinkDeviceIdResult, NetError> Execute(LinkDeviceIdParameter param)
		{
			_asyncResult = new AsyncResult<LinkDeviceIdParameter, LinkDeviceIdResult, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;
			// The parameter's deviceId, deviceModel and os map onto PlayFab's AndroidDeviceId,
			// AndroidDevice and OS fields.
			LinkAndroidDeviceIDRequest request = new LinkAndroidDeviceIDRequest();
			request.AndroidDeviceId = param.deviceId;
			request.AndroidDevice = param.deviceModel;
			request.OS = param.os;
			PlayFabClientAPI.LinkAndroidDeviceID(request, OnLinkAndroidDeviceResult, OnLinkAndroidDeviceError);
			return _asyncResult;
		}

		void OnLinkAndroidDeviceResult(LinkAndroidDeviceIDResult result)
		{
			LinkDeviceIdResult ret = new LinkDeviceIdResult();

			// The result is stored before onResult runs, so the callback can already read it from
			// the handle.
			_asyncResult.result = ret;
			if (onResult != null)
			{
				onResult(ret);
			}
			_asyncResult.finished = true;
			_asyncResult = null;
		}
		
		void OnLinkAndroidDeviceError(PlayFabError error)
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

		/// <summary>
		/// Completes the handle for an iOS link reply: empty result, callback, finished flag, then
		/// the field is cleared.
		/// </summary>
		void OnLinkIOSDeviceIdResult(LinkIOSDeviceIDResult result)
		{
			LinkDeviceIdResult ret = new LinkDeviceIdResult();

			_asyncResult.result = ret;
			if (onResult != null)
			{
				onResult(ret);
			}
			_asyncResult.finished = true;
			_asyncResult = null;
		}

		void OnLinkIOSDeviceIdError(PlayFabError error)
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
