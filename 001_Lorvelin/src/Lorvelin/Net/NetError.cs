/*
 * Describes a network failure: NetError carries an id, message, detail, status and error code and
 * prints them one per line. NetException and LorvelinNetError add nothing to their bases.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using System.Text;
namespace Lorvelin.Net
{
	public class NetException : Exception
	{
		public NetException() : base()
		{
		}
	}
	
	public class NetError
	{
		/// <summary>
		/// Only code in this assembly can construct one; omitted arguments give id Unknown, message
		/// and detail Error, status 200 and code ErrorCode.Unknown.
		/// </summary>
		internal NetError(
			string id = "Unknown", 
			string message = "Error", 
			string detail="Error", 
			int status=200, 
			ErrorCode code= ErrorCode.Unknown)
		{
			this.id = id;
			this.message = message;
			this.detail = detail;
			this.status = status;
			this.code = code;
		}
		
		public string		id				{get;internal set;}
		public string		message			{get;internal set;}
		public string		detail			{get;internal set;}
		public int			status			{get;internal set;}
		public ErrorCode	code			{get;internal set;}
		
		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.AppendFormat("id: {0}\n",id);
			sb.AppendFormat("message: {0}\n",message);
			sb.AppendFormat("detail: {0}\n",detail);
			sb.AppendFormat("status: {0}\n",status);
			sb.AppendFormat("code: {0} ",code); 
			return sb.ToString();
		}
	}
	
	public class LorvelinNetError
	{
		
	}
}
