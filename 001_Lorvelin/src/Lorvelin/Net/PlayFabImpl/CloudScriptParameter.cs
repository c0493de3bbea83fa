using LitJson;

namespace Lorvelin.Net.PlayFabImpl
{
	/// <summary>
	/// Wraps a cloud function's arguments as {"data": ...}, the shape the anonymous wrappers use.
	/// </summary>
	public class CloudScriptParameter<T>
	{
		public T data;
		public CloudScriptParameter(T data) { this.data = data; }
	}

	public class CloudScriptData<T> : CloudScriptParameter<T>
	{
		public CloudScriptData(T data) : base(data) {}
	}

	public static class JsonDataExtensions
	{
		/// <summary>
		/// A JSON whole number as a long, whichever of int, long or double LitJson read it as.
		/// </summary>
		public static long GetNatural(this JsonData data)
		{
			if (data.IsLong) return (long)data;
			if (data.IsDouble) return (long)(double)data;
			return (int)data;
		}
	}
}
