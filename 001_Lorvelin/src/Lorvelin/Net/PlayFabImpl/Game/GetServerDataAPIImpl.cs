/*
 * Fetches three title-data values from PlayFab (an app URL, an app version and a rate URL) and
 * hands them to the caller as a GetServerDataResult. Execute builds a fresh AsyncResult, stores it
 * in the shared field, asks GetTitleData for the three keys and returns the handle at once.
 * PlayFab later calls one of the two handlers. Each handler fills the handle, runs the optional
 * callback and marks it finished. It clears the field only if no newer Execute has replaced it in
 * the meantime.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;
using UnityEngine;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class GetServerDataAPIImpl : IGetServerDataAPI
	{
		/// <summary>
		/// The request in flight. Each Execute overwrites it, so the handlers capture it into a
		/// local before completing it.
		/// </summary>
		AsyncResult<GetServerDataParameter, GetServerDataResult, NetError> _asyncResult;

		public NetResultCallback<GetServerDataResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<GetServerDataParameter, GetServerDataResult, NetError> Execute(GetServerDataParameter param)
		{
			_asyncResult = new AsyncResult<GetServerDataParameter, GetServerDataResult, NetError>();
			_asyncResult.parameter = param;
			_asyncResult.finished = false;

			string appUrlKey = string.Empty;
			string appVersionKey = string.Empty;
			string appRateKey = string.Empty;

			// These key names must match the ones in OnGetTitleDataResult, since the result
			// handler looks up the same names it asked for.
			appUrlKey = "AndroidAppURL";
			appVersionKey = "AndroidAppVersion";
			appRateKey = "AndroidRateURL";

			List<string> keyList = new List<string>();
			keyList.Add(appUrlKey);
			keyList.Add(appVersionKey);
			keyList.Add(appRateKey);

			PlayFabClientAPI.GetTitleData(new GetTitleDataRequest() { Keys = keyList}, OnGetTitleDataResult, OnGetTitleDataError);
			return _asyncResult;
		}

		void OnGetTitleDataResult(GetTitleDataResult result)
		{
			string appUrlKey = string.Empty;
			string appVersionKey = string.Empty;
			string appRateKey = string.Empty;

			appUrlKey = "AndroidAppURL";
			appVersionKey = "AndroidAppVersion";
			appRateKey = "AndroidRateURL";

			// appUrl and appVersion start as empty strings, so a missing key yields empty rather
			// than null. appRateUrl gets no default and keeps whatever GetServerDataResult gives
			// it.
			GetServerDataResult ret = new GetServerDataResult();
			ret.appUrl = string.Empty;
			ret.appVersion = string.Empty;
			if (result.Data != null)
			{
				if (result.Data.ContainsKey(appVersionKey))
				{
					ret.appVersion = result.Data[appVersionKey];
				}
				if (result.Data.ContainsKey(appUrlKey))
				{
					ret.appUrl = result.Data[appUrlKey];
				}
				if (result.Data.ContainsKey(appRateKey))
					{
						ret.appRateUrl = result.Data[appRateKey];
					}
			}

			// Captured before onResult runs, because the callback may call Execute again and
			// replace _asyncResult. The identity check below then leaves that newer request
			// untouched.
			AsyncResult<GetServerDataParameter, GetServerDataResult, NetError> current = _asyncResult;
			if (onResult != null)
			{
				onResult(ret);
			}
			current.result = ret;
			current.finished = true;
			if (_asyncResult == current)
				_asyncResult = null;
		}

		void OnGetTitleDataError(PlayFabError error)
		{
			NetError err = ErrorHelper.ConvertError(error);
			AsyncResult<GetServerDataParameter, GetServerDataResult, NetError> current = _asyncResult;
			current.error = err;

			if (onError != null)
			{
				onError(err);
			}
			current.finished = true;
			if (_asyncResult == current)
				_asyncResult = null;
		}
	}
}
