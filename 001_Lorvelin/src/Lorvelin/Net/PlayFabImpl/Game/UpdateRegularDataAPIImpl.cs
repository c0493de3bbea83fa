/*
 * Runs one cloud script call and turns its reply into an UpdateRegularDataResult. The result is
 * reported both through the AsyncResult that Execute returns and through the optional onResult and
 * onError callbacks. Execute creates the pending AsyncResult; the PlayFab callbacks fill it, set
 * finished and drop the reference. A second Execute before the reply arrives replaces the tracked
 * result.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	/// <summary>
	/// Calls the regularDataUpdate cloud function and reads the PVP battle state as initPlayer does.
	/// </summary>
	public class UpdateRegularDataAPIImpl : IUpdateRegularDataAPI
	{
		AsyncResult<UpdateRegularDataParameter, UpdateRegularDataResult, NetError> _result;

		public NetResultCallback<UpdateRegularDataResult> onResult { get; set; }
		public NetworkErrorCallback<NetError> onError { get; set; }

		public AsyncResult<UpdateRegularDataParameter, UpdateRegularDataResult, NetError> Execute(UpdateRegularDataParameter param)
		{
			_result = new AsyncResult<UpdateRegularDataParameter, UpdateRegularDataResult, NetError>();
			_result.parameter = param;
			_result.finished = false;

			ExecuteCloudScriptRequest req = new ExecuteCloudScriptRequest();
			req.FunctionName = ServerActionConfig.UPDATE_REGULAR_DATA;
			PlayFabClientAPI.ExecuteCloudScript(req, OnResult, OnError);
			return _result;
		}

		void OnResult(ExecuteCloudScriptResult result)
		{
			NetError error;
			JsonData data = ErrorHelper.ParseCustomResponse(result, out error);
			// A reply that parses to an error, or to no data at all, fails the call; in the
			// no-data case the error passed on may be null.
			if (error != null || data == null)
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

			UpdateRegularDataResult ret = new UpdateRegularDataResult();
			// If PVPBattleInfo or either of its lists is absent, the matching result field stays
			// unset and the call still succeeds.
			if (data.Keys.Contains("PVPBattleInfo"))
			{
				JsonData battleInfoData = data["PVPBattleInfo"];
				if (battleInfoData.Keys.Contains("currentBattles"))
				{
					ret.battleInfos = DataModelHelper.ToPVPBattleInfoDictionary(null, battleInfoData["currentBattles"]);
				}
				if (battleInfoData.Keys.Contains("battleHistory"))
				{
					ret.battleRecords = DataModelHelper.ToPVPBattleInfoDictionary(null, battleInfoData["battleHistory"]);
				}
			}
			_result.result = ret;
			if (onResult != null)
			{
				onResult(ret);
			}
			_result.finished = true;
			_result = null;
		}

		void OnError(PlayFabError error)
		{
			// A transport-level PlayFab error is converted to a NetError, then handled the same
			// way as a parsed error.
			NetError err = ErrorHelper.ConvertError(error);
			_result.error = err;
			if (onError != null)
			{
				onError(err);
			}
			_result.finished = true;
			_result = null;
		}
	}
}
