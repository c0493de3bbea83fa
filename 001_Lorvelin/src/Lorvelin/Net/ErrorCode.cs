namespace Lorvelin.Net
{
	/// <summary>
	/// Server codes are cast straight to this enum (ErrorHelper), so the shared ones carry the
	/// backend's numbers; the friend codes are the cloud functions' own (2001-2006).
	/// </summary>
	public enum ErrorCode
	{
		None = 0,
		Success = 0,
		Unknown = 1,
		InvalidParams = 1000,
		AccountNotFound = 1001,
		UsernameNotAvailable = 1009,
		NameNotAvailable = 1058,
		InsufficientFunds = 1059,
		InvalidPartnerResponse = 1193,
		ProfaneDisplayName = 1234,
		SendRequestFriendAlreadyExit = 2001,
		SentRequsetFriendToOwn = 2002,
		AlreadyRequestMakeFriend = 2003,
		FriendListIsFull = 2004,
		SentRequestFriendAmountExceed = 2005,
		InvalidRemoveFriendTime = 2006,
		NetworkError = 9000,
		WelviNorInvalidValue = 9001,
		WelviNorPartnerLinkConflict = 9002,
		WelviNorNotFound = 9003,
	}
}
