/*
 * Declares the request and reply shapes of the remaining game API calls: a NetParameter subclass
 * with public fields for each request and, where one is declared, a NetResult subclass for its
 * reply. A caller fills the parameter, passes it to NetworkManager.SendMessage along with the
 * call's interface and result type, yields on the returned operation, checks hasError and only
 * then reads the result's properties. DailySoloEventController follows this order for
 * GetDailySoloRanks and GetMailAttachments. The classes hold no logic and share no state; each
 * request is a fresh object.
 */
using System.Collections;
using System.Collections.Generic;
using Lorvelin.Net;

// The parameter and result classes of the game API calls that GameServerAPI.cs does not hold.
// These five results stand in the global namespace: their interfaces and Impls name them with global::.
public class GetAccountInfoResult : NetResult
{
	/// <summary>
	/// Result properties have internal setters, so only code in the same assembly can fill them and
	/// callers treat them as read-only; read them only once hasError is false, as the shown callers
	/// do.
	/// </summary>
	public AccountInfo		accountInfo		{get; internal set;}
}

public class GetBronzeLadderResult : NetResult
{
	public List<UserLadderInfo>		infos	{get; internal set;}
}

public class GetCatalogItemsResults : NetResult
{
	public List<PlayFab.ClientModels.CatalogItem>	Catalog	{get; internal set;}
}

public class GetCharacterRankResult : NetResult
{
	public UserLadderInfo	info	{get; internal set;}
}

public class GetDailySoloRanksResult : NetResult
{
	/// <summary>
	/// InitRankInfo assigns this list to dailySoloRankinfoList as a whole, so the ranking screen
	/// shows this reply alone and never a merge with an earlier page.
	/// </summary>
	public List<UserEventRankInfo>	infos	{get; internal set;}
}

namespace Lorvelin.Net
{
	public class AddFriendParameter : NetParameter
	{
		/// <summary>
		/// String fields that default to string.Empty go out as an empty string, not null, when the
		/// caller leaves them unset; fields without an initializer, such as
		/// GetAccountInfoParameter's userId and nickName, stay null.
		/// </summary>
		public string userId		= string.Empty;
	}
	public class AddFriendResult : NetResult {}

	public class AddFriendRequestParameter : NetParameter
	{
		public string userId		= string.Empty;
	}
	public class AddFriendRequestResult : NetResult {}

	public class AddGenericIdParameter : NetParameter
	{
		public string serviceName		= string.Empty;
		public string genericId			= string.Empty;
		public string accessToken 		= string.Empty;
	}
	public class AddGenericIdResult : NetResult {}

	public class BeginPVPBattleParameter : NetParameter
	{
		public string			rivalId		= string.Empty;
		/// <summary>
		/// These ints default to 0 when the caller does not set them, so a forgotten gameId or
		/// themeId is sent as 0 rather than rejected here.
		/// </summary>
		public int				gameId;
		public int				themeId;
		public int				battleType;
		public int				score;
		/// <summary>
		/// dobbles and powers have no initializer, so they stay null unless the caller assigns
		/// lists; an empty selection needs an explicit empty list if it must differ from null.
		/// </summary>
		public List<string>		dobbles;
		public List<string>		powers;
	}
	public class BeginPVPBattleResult : NetResult
	{
		public PVPBattleInfo	battle				{get; internal set;}
		public MailInfo			mail				{get; internal set;}
		public string			rivalNotificationId	{get; internal set;}
	}

	public class CheatParameter : NetParameter
	{
		/// <summary>
		/// Both lists start empty, so a caller can Add to them at once without first creating them.
		/// </summary>
		public List<string>		modifyItemIds		= new List<string>();
		public List<int>		modifyItemCounts	= new List<int>();
	}
	public class CheatResult : NetResult
	{
		public List<ItemInfo> 			items			{get; internal set;}
		public List<InventoryItem>		inventoryItems	{get; internal set;}
	}

	public class ConfirmMakeFriendParameter : NetParameter
	{
		public string	userId		= string.Empty;
		/// <summary>
		/// A bool defaults to false, so a ConfirmMakeFriendParameter built without setting agree
		/// sends a refusal.
		/// </summary>
		public bool		agree;
	}
	public class ConfirmMakeFriendResult : NetResult {}

	/// <summary>
	/// An empty subclass: the call sends nothing beyond what NetParameter itself carries.
	/// </summary>
	public class ConsumeEventOnlineEnergyParameter : NetParameter {}
	public class ConsumeEventOnlineEnergyResult : NetResult
	{
		/// <summary>
		/// The same items and inventoryItems pair as GetMailAttachmentsResult, whose lists
		/// StartGetReward hands to UserProfileManager.UpdateItems and UpdateInventory before saving
		/// the profile.
		/// </summary>
		public List<ItemInfo> 			items			{get; internal set;}
		public List<InventoryItem>		inventoryItems	{get; internal set;}
	}

	public class ConsumeItemParameter : NetParameter
	{
		public string	uid		= string.Empty;
		public string	id		= string.Empty;
		public int		count;
	}
	public class ConsumeItemResult : NetResult
	{
		public InventoryItem	item	{get; internal set;}
	}

	public class ConsumeTicketParameter : NetParameter {}
	public class ConsumeTicketResult : NetResult
	{
		public string	status	{get; internal set;}
	}

	public class EndPVPBattleParameter : NetParameter
	{
		public string			battleId	= string.Empty;
		public int				battleType;
		public string			themeId;
		public int				score;
		public List<string>		dobbles;
		public List<string>		powers;
	}
	public class EndPVPBattleResult : NetResult
	{
		public string			battleId			{get; internal set;}
		public string			winnerId			{get; internal set;}
		/// <summary>
		/// Nullable, so null stays distinct from a duel point of 0; read it through HasValue or a
		/// ?? default before using it as a number.
		/// </summary>
		public int?				playerDuelPoint		{get; internal set;}
		public int?				rivalDuelPoint		{get; internal set;}
		public MailInfo			mail				{get; internal set;}
		public string			rivalNotificationId	{get; internal set;}
	}

	public class EndPVPBotBattleParameter : NetParameter
	{
		/// <summary>
		/// Sends a whole PVPBattleInfo object rather than a battle id; it is null unless the caller
		/// assigns it.
		/// </summary>
		public PVPBattleInfo	battle;
	}
	public class EndPVPBotBattleResult : NetResult
	{
		public string			winnerId			{get; internal set;}
		public int?				playerDuelPoint		{get; internal set;}
		public MailInfo			mail				{get; internal set;}
	}

	public class GetAccountInfoParameter : NetParameter
	{
		public string	userId;
		public string	nickName;
	}

	public class GetBronzeLadderParameter : NetParameter
	{
		public int		startRank;
		public int		count;
	}

	public class GetCatalogItemsParameter : NetParameter {}

	public class GetCharacterRankParameter : NetParameter {}

	/// <summary>
	/// InitRankInfo fills startRank and count straight from its own two arguments, unchanged.
	/// </summary>
	public class GetDailySoloRanksParameter : NetParameter
	{
		public int		startRank;
		public int		count;
	}

	public class GetEnergyParameter : NetParameter {}
	public class GetEnergyResult : NetResult
	{
		public int		energy				{get; internal set;}
		public int		rechargeLeftTime	{get; internal set;}
	}

	public class GetFriendGiftMailListParameter : NetParameter {}
	public class GetFriendGiftMailListResult : NetResult
	{
		public Dictionary<string, MailInfo>	mails	{get; internal set;}
	}

	public class GetFriendGiftRecordParameter : NetParameter {}
	public class GetFriendGiftRecordResult : NetResult
	{
		public GiftSendInfo								sendInfo	{get; internal set;}
		public GiftReceiveInfo							receiveInfo	{get; internal set;}
		public Dictionary<string, GiftSendRecordInfo>	sendRecords	{get; internal set;}
	}

	public class GetFriendListParameter : NetParameter {}
	public class GetFriendListResult : NetResult
	{
		public List<string>		friends		{get; internal set;}
	}

	public class GetGoldLadderParameter : NetParameter
	{
		public int		startRank;
		public int		count;
	}
	public class GetGoldLadderResult : NetResult
	{
		public List<UserLadderInfo>		infos	{get; internal set;}
	}

	public class GetInventoryParameter : NetParameter {}
	public class GetInventoryResult : NetResult
	{
		public Dictionary<string, InventoryItem>	inventoryItems	{get; internal set;}
		public int?		gold			{get; internal set;}
		public int?		gem				{get; internal set;}
		public int?		energy			{get; internal set;}
		public int?		onlineEnergy	{get; internal set;}
	}

	public class GetLastBattleLorvelinInfoParameter : NetParameter
	{
		public string	playfabId	= string.Empty;
	}
	public class GetLastBattleLorvelinInfoResult : NetResult
	{
		public List<string>		dobbles		{get; internal set;}
		public List<string>		powers		{get; internal set;}
	}

	public class GetLoginRewardParameter : NetParameter {}
	public class GetLoginRewardResult : NetResult
	{
		public string		id								{get; internal set;}
		public long			nextGetLoginRewardTimestamp		{get; internal set;}
		public MailInfo		mail							{get; internal set;}
	}

	public class GetMMRLadderParameter : NetParameter
	{
		public int		startRank;
		public int		count;
	}
	public class GetMMRLadderResult : NetResult
	{
		public List<UserMMRRankInfo>	infos	{get; internal set;}
	}

	public class GetMailAttachmentsParameter : NetParameter
	{
		/// <summary>
		/// StartGetReward replaces this default list with a new one holding only the mail's
		/// uniqueKey, so each of its calls names exactly one mail.
		/// </summary>
		public List<string>		mailIds		= new List<string>();
	}
	public class GetMailAttachmentsResult : NetResult
	{
		/// <summary>
		/// StartGetReward reads these only after hasError is false; it then marks the mail picked
		/// and compares gold before and after the update to find the gold shown on the box screen.
		/// </summary>
		public List<ItemInfo> 			items			{get; internal set;}
		public List<InventoryItem>		inventoryItems	{get; internal set;}
	}

	public class GetMailListParameter : NetParameter {}
	public class GetMailListResult : NetResult
	{
		public Dictionary<string, MailInfo>	mails	{get; internal set;}
	}

	public class GetOnlineEnergyParameter : NetParameter {}
	public class GetOnlineEnergyResult : NetResult
	{
		public int		onlineEnergy		{get; internal set;}
		public int		rechargeLeftTime	{get; internal set;}
	}

	public class GetPVEChapterRewardsParameter : NetParameter
	{
		public string	chapterId	= string.Empty;
		public string	boxId		= string.Empty;
	}
	public class GetPVEChapterRewardsResult : NetResult
	{
		public MailInfo		mail				{get; internal set;}
		public long			serverTime			{get; internal set;}
		public long			nextRefreshTime		{get; internal set;}
		public bool			isCoolDownTrigger	{get; internal set;}
	}

	public class GetPVEMissionRewardsParameter : NetParameter
	{
		public string	chapterId	= string.Empty;
		public string	levelId		= string.Empty;
		public string	missionId	= string.Empty;
	}
	public class GetPVEMissionRewardsResult : NetResult
	{
		public MailInfo		mail	{get; internal set;}
	}

	public class GetPlayerInfoParameter : NetParameter {}
	public class GetPlayerInfoResult : NetResult
	{
		/// <summary>
		/// Every counter here is nullable, so a caller can tell an unset value from 0 and leave its
		/// own copy as it is when the value is null.
		/// </summary>
		public int?		gold				{get; internal set;}
		public int?		gem					{get; internal set;}
		public int?		energy				{get; internal set;}
		public int?		onlineEnergy		{get; internal set;}
		public int?		level				{get; internal set;}
		public int?		experience			{get; internal set;}
		public int?		duelPoint			{get; internal set;}
		public int?		eventDailySoloPoint	{get; internal set;}
		public string	nickname			{get; internal set;}
		public string	iconId				{get; internal set;}
		public string	iconUrl				{get; internal set;}
		public string	tutorialProgressInfo	{get; internal set;}
		public bool		hasRatedGame		{get; internal set;}
		public Dictionary<int, PVEProgressInfo>				pveProgressInfos		{get; internal set;}
		public Dictionary<int, PVEChapterRewardRecordInfo>	pveChapterRewardRecords	{get; internal set;}
		public Dictionary<string, LorvelinInfo>				lorvelinInfos			{get; internal set;}
		public Dictionary<string, PowerInfo>				powerInfos				{get; internal set;}
		/// <summary>
		/// Has the same type that GameDataHelper.ExchangeExtraSymbolCardsWithGold takes as owned
		/// symbols, where keys are matched against reward item ids such as Symbol_n.
		/// </summary>
		public Dictionary<string, SymbolInfo>				symbolInfos				{get; internal set;}
		public LoginRewardInfo								loginRewardInfo			{get; internal set;}
		public Dictionary<string, InventoryItem>			inventoryItems			{get; internal set;}
	}

	public class GetRandomActivePlayersParameter : NetParameter
	{
		public int		count;
	}
	public class GetRandomActivePlayersResult : NetResult
	{
		public List<SimplifiedPlayerInfo>	players		{get; internal set;}
	}

	public class GetServerDataParameter : NetParameter {}
	public class GetServerDataResult : NetResult
	{
		public string	appUrl		{get; internal set;}
		public string	appVersion	{get; internal set;}
		public string	appRateUrl	{get; internal set;}
	}

	public class GetSilverLadderParameter : NetParameter
	{
		public int		startRank;
		public int		count;
	}
	public class GetSilverLadderResult : NetResult
	{
		public List<UserLadderInfo>		infos	{get; internal set;}
	}

	public class GetSimplifiedPlayerInfoParameter : NetParameter
	{
		public List<string>		playerIds	= new List<string>();
	}
	public class GetSimplifiedPlayerInfoResult : NetResult
	{
		public List<SimplifiedPlayerInfo>	players		{get; internal set;}
	}

	public class GetStoreItemsParameter : NetParameter
	{
		public string	StoreId;
	}
	public class GetStoreItemsResults : NetResult
	{
		/// <summary>
		/// Uses the PlayFab client model's StoreItem type directly, as GetCatalogItemsResults does
		/// with CatalogItem, instead of a game type.
		/// </summary>
		public List<PlayFab.ClientModels.StoreItem>	Store	{get; internal set;}
	}

	public class GetUserCombinedInfoParameter : NetParameter
	{
		public string	userId;
	}
	public class GetUserCombinedInfoResult : NetResult
	{
		public string	nickName	{get; internal set;}
		public int		gem			{get; internal set;}
		public int		gold		{get; internal set;}
	}

	public class GetUserIdsWithFacebookIdsParameter : NetParameter
	{
		public List<string>		facebookIds		= new List<string>();
	}
	public class GetUserIdsWithFacebookIdsResult : NetResult
	{
		/// <summary>
		/// A list of pairs, not a dictionary: order is kept and the same key may appear twice, so
		/// finding one id means scanning the list.
		/// </summary>
		public List<KeyValuePair<string, string>>	ids		{get; internal set;}
	}

	public class GetUserIdsWithGenericIdsParameter : NetParameter
	{
		public string			serviceName		= string.Empty;
		public List<string>		genericIds		= new List<string>();
	}
	public class GetUserIdsWithGenericIdsResult : NetResult
	{
		public List<KeyValuePair<string, string>>	ids		{get; internal set;}
	}

	public class GetUserStatisticsParameter : NetParameter {}
	public class GetUserStatisticsResults : NetResult
	{
		public Dictionary<string, int>	Statistics	{get; internal set;}
	}

	public class InitPlayerParameter : NetParameter
	{
		/// <summary>
		/// Every field here is either a reference type or a nullable int with no initializer, so
		/// each one is null until the caller sets it; a caller fills only the values it has.
		/// </summary>
		public string								nickname;
		public Dictionary<int, PVEProgressInfo>		progresses;
		public int?									gold;
		public int?									energy;
		public int?									experience;
		public int?									level;
		public Dictionary<string, LorvelinInfo>		dobbles;
		public Dictionary<string, PowerInfo>		powers;
		public Dictionary<string, SymbolInfo>		symbols;
	}
	public class InitPlayerResult : NetResult
	{
		/// <summary>
		/// Nullable, so a reply without a server time reads as null and must not be taken as time
		/// 0.
		/// </summary>
		public long?								serverTime		{get; internal set;}
		public Dictionary<string, PVPBattleInfo>	battleInfos		{get; internal set;}
		public Dictionary<string, PVPBattleInfo>	battleRecords	{get; internal set;}
	}

	public class LinkCustomIdParameter : NetParameter
	{
		public string customId		= string.Empty;
	}
	public class LinkCustomIdResult : NetResult {}

	public class LinkDeviceIdParameter : NetParameter
	{
		public string	deviceId;
		public string	deviceModel;
		public string	os;
	}
	public class LinkDeviceIdResult : NetResult {}

	public class LinkFacebookAccountParameter : NetParameter
	{
		public string facebookToken		= string.Empty;
	}
	public class LinkFacebookAccountResult : NetResult {}

	public class LoginParameter : NetParameter
	{
		public string		username	= string.Empty;
		public string		password	= string.Empty;
	}
	public class LoginResult : NetResult
	{
		public string			id				{get; internal set;}
		public string			username		{get; internal set;}
		public string			password		{get; internal set;}
		public AccountInfo		accountInfo		{get; internal set;}
		public string			accessToken		{get; internal set;}
		public string			refreshToken	{get; internal set;}
		public string			tokenType		{get; internal set;}
		public string			scope			{get; internal set;}
		/// <summary>
		/// A plain int, so an unset value reads as 0 instead of null, unlike the nullable counters
		/// in GetPlayerInfoResult.
		/// </summary>
		public int				expiresIn		{get; internal set;}
		/// <summary>
		/// An untyped Hashtable: every value comes out as object and needs a cast, which throws if
		/// the stored type differs.
		/// </summary>
		public Hashtable		data			{get; internal set;}
	}

	public class LoginWithCustomIdParameter : NetParameter
	{
		public string	customId		= string.Empty;
		/// <summary>
		/// createAccount defaults to false, so the login call is sent without account creation
		/// unless the caller sets it; the same holds for the device and Facebook logins.
		/// </summary>
		public bool		createAccount;
	}

	public class LoginWithDeviceIdParameter : NetParameter
	{
		public string	deviceId;
		public string	deviceModel;
		public string	os;
		public bool		createAccount;
	}

	public class LoginWithFacebookParameter : NetParameter
	{
		public string	facebookToken	= string.Empty;
		public bool		createAccount;
	}

	public class LorvelinLevelUpParameter : NetParameter
	{
		public string 	lorvelinId	= string.Empty;
	}
	public class LorvelinLevelUpResult : NetResult
	{
		public List<ItemInfo> 			items			{get; internal set;}
		public List<InventoryItem>		inventoryItems	{get; internal set;}
	}

	public class OpenBoxParameter : NetParameter
	{
		public string	id		= string.Empty;
		public string	uid		= string.Empty;
	}
	public class OpenBoxResult : NetResult
	{
		public MailInfo		mail	{get; internal set;}
	}

	public class PVPActiveMatchParameter : NetParameter {}
	public class PVPActiveMatchResult : NetResult
	{
		public List<PVPRivalInfo>	rivalInfos	{get; internal set;}
	}
}
