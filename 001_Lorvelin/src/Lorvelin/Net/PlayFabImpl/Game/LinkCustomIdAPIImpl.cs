/*
 * Links a custom id to the signed-in PlayFab account through LinkCustomID. Success carries no
 * data, so an empty LinkCustomIdResult is returned. The handlers fill the shared AsyncResult, run
 * the optional callback, mark it finished and clear the field.
 */
using PlayFab;
using PlayFab.ClientModels;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class LinkCustomIdAPIImpl : ILinkCustomIdAPI
	{
		AsyncResult<LinkCustomIdParameter, LinkCustomIdResult, NetError> _asyncResult;

		public NetResultCallback<LinkCustomIdResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<LinkCustomIdParameter, LinkCustomIdResult, NetError> Execute(LinkCustomIdParameter param)
		{
			_asyncResult = new AsyncResult<LinkCustomIdParameter, LinkCustomIdResult, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;
			LinkCustomIDRequest request = new LinkCustomIDRequest();
			request.CustomId = param.customId;
			PlayFabClientAPI.LinkCustomID(request, OnLinkCustomIDResult, OnLinkCustomIDError);
			return _asyncResult;
		}

		void OnLinkCustomIDResult(LinkCustomIDResult result)
		{
			// PlayFab's reply object is not read; only the fact of success is reported.
			LinkCustomIdResult ret = new LinkCustomIdResult();
			
			if (onResult != null)
			{
				onResult(ret);
			}
			// Stored after onResult runs, so during the callback the handle still has no result
			// and is not finished.
			_asyncResult.result = ret;
			_asyncResult.finished = true;
			_asyncResult = null;
		}
		
		void OnLinkCustomIDError(PlayFabError error)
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
