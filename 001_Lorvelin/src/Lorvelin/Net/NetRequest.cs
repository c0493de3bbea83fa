/*
 * Wraps a PlayFab client call so a coroutine can wait on it. Send builds a fresh NetResponse with
 * waiting set, asks the subclass for the API delegate, lets it fill the request, then invokes the
 * delegate with two callbacks. The success or error callback stores its value, raises the matching
 * event and only then clears waiting, which makes MoveNext return false and resumes the waiting
 * coroutine. NetScriptRequest binds this to PlayFabClientAPI.RunCloudScript.
 */
using System;
using System.Collections;
using PlayFab.SharedModels;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;
namespace Lorvelin.Net
{
	public class NetResponse<ResultType> : IEnumerator
		where ResultType : PlayFabResultCommon
	{
		public NetResponse() {}
		public LorvelinNetError	lorvelinError {get; internal set;}
		public PlayFabError		error		{get; internal set;}
		public ResultType		result		{get; internal set;}
		
		public bool				waiting		{get; internal set;}
		
		public object Current
		{
			get
			{
				return null;
			}
		}
		
		public bool MoveNext()
		{
			return waiting;
		}
		
		public void Reset()
		{
			
		}
		
	}
	
	public class NetRequest<Request, Response, Error> 
		where Request : new()
		where Response : PlayFabResultCommon
		where Error : PlayFabError
	{
		public delegate void API(Request request, Action<Response> resultCall, Action<PlayFabError> errorCall, object customdata); 
		
		public Request request;
		public event Action<object>		onResult;
		public event ErrorCallback		onError;
		
		protected NetResponse<Response> _response;
		public NetRequest()
		{
			// default(Request) is null for any reference type, which then gets new Request(); a
			// value type keeps its default, which equals new Request() for a struct anyway.
			request = (default(Request) == null)? new Request() : default(Request);
		}
		
		protected virtual NetRequest<Request, Response, Error>.API GetAPI()
		{
			// The base returns null, so Send on a request that does not override GetAPI fails at
			// api.Invoke.
			return null;
		}
		
		protected virtual void SetParams(){}
		
		public NetResponse<Response> Send()
		{
			// Each Send replaces _response, and the callbacks write to whichever response the
			// field holds when they run, so one instance should have one call in flight.
			_response = new NetResponse<Response>();
			_response.waiting = true;
			var api = GetAPI();
			SetParams();
			api.Invoke(request, OnProcessResult, OnProcessError, null);
			return _response;
		}
		
		protected virtual void OnProcessResult(Response result)
		{
			_response.result = result;
			if (onResult != null) onResult(result);
			
			_response.waiting = false;
		}
		
		protected virtual void OnProcessError(PlayFabError error)
		{
			_response.error = error;
			if (onError != null) onError(error);
			
			_response.waiting = false;
		}
	}
	
	public class NetScriptRequest : NetRequest<RunCloudScriptRequest, RunCloudScriptResult, PlayFabError >
	{
		public NetScriptRequest() : base()
		{
		}
		
		protected override NetRequest<RunCloudScriptRequest, RunCloudScriptResult, PlayFabError>.API  GetAPI()
		{
			return PlayFabClientAPI.RunCloudScript;
			
		}
		
		protected override void OnProcessResult(RunCloudScriptResult result)
		{
			base.OnProcessResult(result);
		}
		
		protected override void OnProcessError (PlayFabError error)
		{
			base.OnProcessError (error);
		}
		
		private void ProcessResponseFromCloud(RunCloudScriptResult result)
		{
			var jsonResult = JsonMapper.ToObject(result.Results.ToString());
			if (JsonDataContainsKey(jsonResult,"Error"))
			{
			}
			else if (JsonDataContainsKey(jsonResult,"Result"))
			{
				
			}
		}
		
		/// <summary>
		/// Returns true only when data is a non-null JSON object that exposes IDictionary and
		/// contains key; every other case gives false.
		/// </summary>
		private bool JsonDataContainsKey(JsonData data, string key)
		{
			var result = false;
			if (data == null)
				return result;
			
			if (!data.IsObject)
				return result;
			
			var dict = data as System.Collections.IDictionary;
			
			if (dict == null)
				return result;
			
			if (dict.Contains(key))
				result = true;
		
			return result;
		}
	}
}
