/*
 * Defines the plain data types shared by all login channels, an Error, a User and a Friend, plus
 * ChannelSDK. ChannelSDK holds the globally active IChannelSDK, and SetChannel chooses it by
 * channel id string. Each implementation is fetched through MonoSingleton<T>.instance, so repeated
 * selection reuses the same component.
 */
namespace Lorvelin.Net.Channel
{
	public class Error
	{
		public string message
		{
			get;
			internal set;
		}
		
		public Error()
		{
			message = string.Empty;
		}
		
		/// <summary>
		/// Null and empty messages both become string.Empty, so readers of message never need a
		/// null check.
		/// </summary>
		public Error(string message)
		{
			if (string.IsNullOrEmpty(message))
			{
				this.message = string.Empty;
			}
			else
			{
				this.message = message;
			}
		}
	}
	
	public class User
	{
		public string channel;
		public string userid;
		public string username;
		public string password;
		public string token;
		public string internalId;
		
		public User()
		{
			
		}
	}
	
	public class Friend
	{
		public string name;
		public string userid;
		public string internalId;
		public int duelPoint;
		public string icon;
		/// <summary>
		/// Holds EFriendSource flags. The friend-list methods shown here never assign it, so it
		/// stays at None.
		/// </summary>
		public EFriendSource EfriendSouce;
	}
	
	public static class ChannelSDK
	{
		/// <summary>
		/// Stays null until SetChannel receives one of the four recognised ids, so callers must
		/// select a channel before using it.
		/// </summary>
		public static IChannelSDK current = null;
		
		/// <summary>
		/// Sets the active channel. An unknown channel leaves the current one unchanged.
		/// </summary>
		/// <param name="channel">Channel.</param>
		public static void SetChannel(string channel)
		{
            // The ids are matched exactly and case-sensitively, and they equal the ChannelIds
            // constants. "Facebook" with a capital F, for example, matches nothing and leaves
            // current as it was.
            if (channel == "zenmerix")
            {
                current = MonoSingleton<Lorvelin.Net.Channel.ZenmerixImpl.ZenmerixChannelSDK>.instance;
            }
            else if (channel == "facebook")
            {
                current = MonoSingleton<Lorvelin.Net.Channel.FacebookImpl.FacebookChannelSDK>.instance;
            }
            else if (channel == "deviceid")
            {
                current = MonoSingleton<Lorvelin.Net.Channel.DeviceIdImpl.DeviceIdChannelSDK>.instance;
            }
			else if (channel == "playfab")
			{
				current = MonoSingleton<Lorvelin.Net.Channel.PlayFabImpl.PlayFabChannelSDK>.instance;
			}
		}
	}
}
