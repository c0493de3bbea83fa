/*
 * A plain property bag for a cloud error: numeric codes, status and message strings, and per-key
 * lists of detail messages in errorDetails.
 */
using System.Collections.Generic;

namespace Lorvelin.Net.PlayFabImpl
{
	public class InternalCloudError
	{
		public int code { get; set; }
		public string status { get; set; }
		public string error { get; set; }
		public int errorCode { get; set; }
		public string errorMessage { get; set; }
		public string errorHash { get; set; }
		public Dictionary<string, List<string> > errorDetails { get; set; }
	}
}
