/*
 * A coroutine that yields on this handle keeps waiting one frame per step until a callback sets
 * finished. The data and error fields carry the callback's outcome back to that coroutine.
 */
using System.Collections;
using System.Collections.Generic;

namespace Lorvelin.Net.Channel
{
	internal class ChannelAsyncHandle : IEnumerator
	{
		public Error error
		{
			get;
			set;
		}
		
		public object data
		{
			get;
			set;
		}
		
		public bool finished
		{
			get;
			internal set;
		}
		
		public object Current
		{
			get
			{
				return null;
			}
		}
		
		public ChannelAsyncHandle()
		{
			
		}
		
		/// <summary>
		/// Unity's coroutine runner calls this once per frame and keeps waiting while it returns
		/// true. Current is always null, so each step is a plain one-frame wait.
		/// </summary>
		public bool MoveNext()
		{
			return !finished;
		}
		
		/// <summary>
		/// Clears every field so the same handle can wait on another callback. The Facebook login
		/// reuses one handle for SDK init and then for the login prompt.
		/// </summary>
		public virtual void Reset()
		{
			data = null;
			error = null;
			finished = false;
		}
	}
}
