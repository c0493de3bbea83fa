/*
 * Request and reply shapes for the WelviNor calls. Each parameter class derives from NetParameter
 * and has public fields that the caller fills. Each result class derives from NetResult and has
 * internal setters, so only code in this assembly fills results. Most requests carry an
 * accessToken: ConnectParameter has no fields, RefreshAccessTokenParameter carries a refresh token
 * instead, and SignUpParameter carries only email, login_name and password.
 */
using System.Collections.Generic;
using Lorvelin.Net;

namespace Lorvelin.WelviNor
{
	/// <summary>
	/// WelviNorSDK saves these two fields in PlayerPrefs, and LinkAccountManager turns userid into
	/// a custom id.
	/// </summary>
	public class User
	{
		public string	userid;
		public string	username;
	}

	public class ConnectParameter : NetParameter {}
	public class ConnectResult : NetResult
	{
		public string	accessToken		{get; internal set;}
		public int		expiresIn		{get; internal set;}
	}

	public class RefreshAccessTokenParameter : NetParameter
	{
		public string	refreshToken;
	}
	public class RefreshAccessTokenResult : NetResult
	{
		public string	accessToken		{get; internal set;}
		public string	refreshToken	{get; internal set;}
		public int		expiresIn		{get; internal set;}
	}

	public class SignUpParameter : NetParameter
	{
		public string	email;
		public string	login_name;
		public string	password;
	}
	public class SignUpResult : NetResult
	{
		public User		user	{get; internal set;}
	}

	public class GetUserByUserNameParameter : NetParameter
	{
		public string	accessToken;
		public string	userName;
	}
	public class GetUserByUserNameResult : NetResult
	{
		public User		user	{get; internal set;}
	}

	public class GetUserByUserEmailParameter : NetParameter
	{
		public string	accessToken;
		public string	email;
	}
	public class GetUserByUserEmailResult : NetResult
	{
		public User		user	{get; internal set;}
	}

	/// <summary>
	/// Lookup by the same partnerId and partnerUserId pair that LinkPartnerUserIdParameter sends.
	/// </summary>
	public class GetUserByParterUserIdParameter : NetParameter
	{
		public string	accessToken;
		public string	partnerId;
		public string	partnerUserId;
	}
	public class GetUserByParterUserIdResult : NetResult
	{
		public User		user	{get; internal set;}
	}

	public class LinkPartnerUserIdParameter : NetParameter
	{
		public string	accessToken;
		public string	partnerId;
		public string	partnerUserId;
	}
	/// <summary>
	/// Link and unlink replies have no fields, so success or error is the only outcome.
	/// </summary>
	public class LinkPartnerUserIdResult : NetResult {}

	public class UnlinkPartnerUserIdParameter : NetParameter
	{
		public string	accessToken;
		public string	partnerId;
		public string	partnerUserId;
	}
	public class UnlinkPartnerUserIdResult : NetResult {}

	public class GetFriendsParameter : NetParameter
	{
		public string	accessToken;
	}
	public class GetFriendsResult : NetResult
	{
		public List<User>	friends		{get; internal set;}
	}

	public class GetUserInfoParameter : NetParameter
	{
		public string	accessToken;
	}
	public class GetUserInfoByUserIdParameter : NetParameter
	{
		public string	accessToken;
		public string	userId;
	}
	public class GetUserInfoResult : NetResult
	{
		/// <summary>
		/// An int here, while User.userid is a string.
		/// </summary>
		public int			userId			{get; internal set;}
		public string		userName		{get; internal set;}
		public string		country			{get; internal set;}
		public bool			emailValid		{get; internal set;}
		public string		language		{get; internal set;}
		public string		timeZone		{get; internal set;}
		public int			postedMsgCount	{get; internal set;}
		public int			lastPostId		{get; internal set;}
		public string		avatar			{get; internal set;}
		public string		joinDate		{get; internal set;}
		public string		joinDateTS		{get; internal set;}
		public string		joinDateUTC		{get; internal set;}
		/// <summary>
		/// A list that stays null until a reply sets it.
		/// </summary>
		public List<string>	partnerIds		{get; internal set;}
	}
}
