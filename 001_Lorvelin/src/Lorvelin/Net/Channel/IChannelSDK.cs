/*
 * Declares the channel id strings, the friend-source flags and the IChannelSDK contract that every
 * login channel implements. Results and errors come back through callbacks, not return values.
 */
using System.Collections.Generic;

namespace Lorvelin.Net.Channel
{
	public static class ChannelIds
	{
		/// <summary>
		/// These values must match the strings ChannelSDK.SetChannel compares against and each
		/// implementation's id.
		/// </summary>
		public const string	FACEBOOK		= "facebook";
		public const string ZENMERIX	= "zenmerix";
		public const string PLAYFAB			= "playfab";
		public const string DEVICEID		= "deviceid";
	}

	public enum EFriendSource
	{
		None		= 0,
		/// <summary>
		/// Each value is a distinct bit, so sources can be combined. For example, PlayFab |
		/// FaceBook gives 5.
		/// </summary>
		PlayFab		= 1 << 0,
		WelviNor	= 1 << 1,
		FaceBook	= 1 << 2	
	}
	
	public interface IChannelSDK
	{
		string		id		  { get; }
		User		user	  { get; }
		
		bool		isLogin   { get; }
	
		void	Login(Callback<User> successHandle, Callback cancelHandle, Callback<Error> errorHandle);
		/// <summary>
		/// The cancel and error handlers default to null, so callers may pass only a success
		/// handler.
		/// </summary>
		void	Logout(Callback successHandle, Callback cancelHandle = null, Callback<Error> errorHandle = null);

		void	GetFriendList(Callback<List<Friend>> friends, Callback<Error> errorHandle);
	}
}
