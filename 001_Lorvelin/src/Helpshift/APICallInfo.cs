using System.Threading;

namespace Helpshift
{
	/// <summary>
	/// Helper to queue __Helpshift API calls__.
	/// </summary>
	public class APICallInfo
	{
		/// <summary>
		/// The instance identifier.
		/// </summary>
		public string instanceIdentifier;

		/// <summary>
		/// The method identifier.
		/// </summary>
		public string methodIdentifier;

		/// <summary>
		/// The name of the Helpshift API.
		/// </summary>
		public string apiName;

		/// <summary>
		/// The arguments of the Helpshift API.
		/// </summary>
		public object[] args;

		/// <summary>
		/// The reset event.
		/// </summary>
		public ManualResetEvent resetEvent;

		/// <summary>
		/// Constructor for saving a call.
		/// </summary>
		/// <param name="instanceIdentifier"> A unique <c>string</c> identifier that defines an
		/// instance that needs to be saved. </param>
		/// <param name="methodIdentifier"> A unique <c>string</c> identifier of the method on the
		/// instance that needs to be saved. </param>
		/// <param name="apiName"> The name of the API that needs to be saved. </param>
		/// <param name="args"> An array of <c>object</c>s that needs to be saved. </param>
		public APICallInfo(string instanceIdentifier, string methodIdentifier, string apiName, object[] args)
		{
			this.instanceIdentifier = instanceIdentifier;
			this.methodIdentifier = methodIdentifier;
			this.apiName = apiName;
			// The args array is kept by reference, not copied.
			this.args = args;
		}

		/// <summary>
		/// Constructor for saving a callback.
		/// </summary>
		/// <param name="resetEvent"> A <c>ManualResetEvent</c> that needs to be saved. </param>
		public APICallInfo(ManualResetEvent resetEvent)
		{
			// Only the reset event is set here. The identifiers, API name and args stay null.
			this.resetEvent = resetEvent;
		}
	}
}
