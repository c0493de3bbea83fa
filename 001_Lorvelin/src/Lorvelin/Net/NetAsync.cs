/*
 * Gives coroutines something to wait on: a handle whose MoveNext returns true until finished is
 * set, plus a typed form carrying the parameter, result and error of a call.
 */
using System.Collections;
namespace Lorvelin.Net
{
	public class AsyncHandle : IEnumerator
	{
		public object data;
		
		public bool finished{get;internal set;}
		internal AsyncHandle() { finished = false; }
		public object Current {get{ return null;}}
		public bool MoveNext() {return !finished;}
		
		public virtual void Reset() 
		{
			this.data = null;
			// Reset clears finished so one handle can be yielded on again.
			finished = false;
		}
	}
	
	public class AsyncResult<ParameterType,ResultType,ErrorType> : AsyncHandle
		where ResultType : class
		where ErrorType : class
	{
		internal AsyncResult() { finished = false; }
		public bool hasError {get{return error != null;}}
		public ParameterType	parameter	{get;internal set;}
		public ResultType		result		{get;internal set;}
		public ErrorType		error		{get;internal set;}
	}
	
}
