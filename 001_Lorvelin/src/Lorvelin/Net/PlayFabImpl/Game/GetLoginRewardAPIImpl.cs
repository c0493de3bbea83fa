/*
 * Runs the cloud script "getLoginReward" without parameters and reads the player id, the next
 * claim timestamp and the reward mail from its reply. Execute stores a new AsyncResult and sends
 * the request. OnResult reports a script error or an empty reply through onError, the same way as
 * a PlayFab failure; otherwise it parses the reply and reports success. Every path finishes the
 * AsyncResult and clears the field.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl.Game
{
	public class GetLoginRewardAPIImpl: IGetLoginRewardAPI
	{
		private AsyncResult<GetLoginRewardParameter,GetLoginRewardResult,NetError> _result;

		public NetResultCallback<GetLoginRewardResult> onResult{ get; set;}
		public NetworkErrorCallback<NetError> onError { get; set;}

        public GetLoginRewardAPIImpl()
		{
		
		}
        public AsyncResult<GetLoginRewardParameter, GetLoginRewardResult, NetError> Execute(GetLoginRewardParameter param)
		{
			_result = new AsyncResult<GetLoginRewardParameter, GetLoginRewardResult, NetError >();
			_result.parameter = param;
			_result.finished = false;

			PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest(){ FunctionName = "getLoginReward" },
				OnResult,OnError);
			return _result;
		}


		void OnResult(ExecuteCloudScriptResult result)
		{
			NetError error = null;
			JsonData data = ErrorHelper.ParseCustomResponse (result, out error);
			// When data is null without an error, onError is called with a null error.
			if (error !=null || data == null) {
				_result.error = error;
				if (onError != null)
				{
					onError(error);
				}
				_result.finished = true;
				_result = null;
				return;
			}

			GetLoginRewardResult loginResult = ParseData (data);			

			// The result is stored before onResult runs, and finished is set only after the
			// listener returns.
			_result.result = loginResult;
			if (onResult != null) {
				onResult (loginResult);
			}

			_result.finished = true;
			_result = null;
		}

		void OnError(PlayFabError error)
		{
			NetError netError = ErrorHelper.ConvertError(error);
			_result.error = netError;
			if(onError != null)
			{
				onError(netError);
			}
			
			_result.finished = true;
			_result = null;
		}

        private GetLoginRewardResult ParseData(JsonData data)
		{
			GetLoginRewardResult result = new GetLoginRewardResult ();
			// mail is always created, so it is non-null even when "mailInfo" is absent. ToMailInfo
			// fills this object in place.
			result.mail = new MailInfo ();
					
			// Keys missing from the reply leave id and nextGetLoginRewardTimestamp at their
			// default values.
			if(data.Keys.Contains("playerId"))
			{
				result.id = (string)data["playerId"];
			}

			if(data.Keys.Contains("nexttime"))
			{
				result.nextGetLoginRewardTimestamp = (long)data["nexttime"];
			}

			if(data.Keys.Contains("mailInfo"))
			{
				DataModelHelper.ToMailInfo (result.mail, data["mailInfo"]);
			}
			return result;
		}
	}
}
