/*
 * Holds the request and response shapes for individual game server operations. Each operation
 * pairs a NetParameter subclass, whose public fields the caller fills before sending, with a
 * NetResult subclass, whose properties have internal setters so only code in this assembly fills
 * them after a reply. Nothing here sends anything; the pairs fit the ParameterType and ResultType
 * constraints of NetworkManager.SendMessage and SendMessageWithAPI. Most string fields default to
 * string.Empty and most lists to an empty list, so those start non-null, while fields without
 * initializers start null, zero or false.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using LitJson;
using PlayFab.SharedModels;
using System.Collections.Generic;

namespace Lorvelin.Net
{
	public class PVPBotMatchParameter : NetParameter {}
	public class PVPBotMatchResult : NetResult
	{
		/// <summary>
		/// The internal constructor keeps code outside this assembly from creating the result, so a
		/// bot only arrives as filled in by the network layer.
		/// </summary>
		internal PVPBotMatchResult() {}
		public BotInfo bot {get;internal set;}
	}
	
	public class PVPWorldMatchParameter : NetParameter {}
	public class PVPWorldMatchResult : NetResult
	{
		public PVPWorldMatchResult(){}
		public string			rivalId			{get; internal set;}
		public string			rivalNickName	{get; internal set;}
		public int				rivalDuelPoint	{get; internal set;}
		/// <summary>
		/// Level, rank and statValue are nullable, so an unset value stays null and can be told
		/// apart from a real 0.
		/// </summary>
		public int?				rivalLevel		{get; internal set;}
		public int?				rivalRank		{get; internal set;}
		public int?				statValue		{get; internal set;}
	}
	
	
	public class PowerLevelUpParameter : NetParameter
	{
		/// <summary>
		/// Starts as string.Empty rather than null, so it stays non-null unless a caller assigns
		/// null.
		/// </summary>
		public string 	powerId		= string.Empty;
	}
	
	public class PowerLevelUpResult : NetResult
	{
		public PowerLevelUpResult(){}
		public List<ItemInfo> 			items		{get; internal set;}
		public List<InventoryItem>		inventoryItems {get; internal set;}
	}
	
	public class PurchaseEnergyParameter : NetParameter{}
	
	public class PurchaseEnergyResult : NetResult
	{
		/// <summary>
		/// A public field rather than an internal-set property, so any code can write the ticket
		/// count; it starts at 0.
		/// </summary>
		public int	APTicketCount;
	}
	
	public class PurchaseGemParameter : NetParameter
	{
		/// <summary>
		/// Defaults to 1, so a parameter left as built carries an amount of 1.
		/// </summary>
		public int		amount		= 1;
	}
	
	public class PurchaseGemResult : NetResult
	{
		public int		gem			{get; internal set;}
	}
	
	public class PurchaseItemParameter : NetParameter
	{
		public string 		itemId		= string.Empty;
		public int			price;
		/// <summary>
		/// Gold is used when the caller sets no currency.
		/// </summary>
		public ItemType currency = ItemType.Gold;
	}
	
	public class PurchaseItemResult : NetResult
	{
		public PurchaseItemResult() {}
		public List<InventoryItem>	items		{get; internal set;}
	}
	
	public class ReceiveGiftFromFriendParameter : NetParameter
	{
		public string userId		= string.Empty;
	}
	
	public class ReceiveGiftFromFriendResult : NetResult
	{
		public ReceiveGiftFromFriendResult(){}
		public GiftSendInfo								sendInfo	{get; internal set;}
		public GiftReceiveInfo							receiveInfo	{get; internal set;}
		public Dictionary<string, GiftSendRecordInfo>	sendRecords	{get; internal set;}
	}

	public class ReduceEnergyParameter : NetParameter
	{
		public int			energy;
	}
	
	public class ReduceEnergyResult : NetResult
	{
		public ReduceEnergyResult() {}
		public int?		energy	{get; internal set;}
	}
	
	public class RefreshDailySoloInfoParameter : NetParameter
	{
		public int?			    score;
		/// <summary>
		/// Created empty so callers can add ranks without a null check; score, being nullable, can
		/// be left null.
		/// </summary>
		public List<int>		ranks	= new List<int>();
	}
	
	public class RefreshDailySoloInfoResult : NetResult
	{
		public RefreshDailySoloInfoResult() {}
		public int	day			{get; internal set;}
		public long nextTime	{get; internal set;}
		public UserEventRankInfo							userRankInfo	{get; internal set;}
		public Dictionary<int, UserEventRankInfo>			ranks			{get; internal set;}
	}
	
	public class RegisterParameter : NetParameter
	{
		public string		username	= string.Empty;
		public string		password	= string.Empty;
		public string		email		= string.Empty;
	}
	public class RegisterResult : NetResult
	{
		/// <summary>
		/// Internal constructor, so only this assembly can create a RegisterResult.
		/// </summary>
		internal RegisterResult() {}
		public string				id			{get; internal set;}
	}
	
	public class RemoveFriendParameter : NetParameter
	{
		public string userId			= string.Empty;
	}
	
	public class RemoveFriendResult : NetResult
	{
		public RemoveFriendResult() {}
	}
	
	public class RemoveGenericIdParameter : NetParameter
	{
		public string serviceName		= string.Empty;
		public string genericId			= string.Empty;
		public string accessToken 		= string.Empty;
	}
	public class RemoveGenericIdResult : NetResult
	{
		public RemoveGenericIdResult() {}
	}
	
	public class RemoveMailParameter : NetParameter
	{
		/// <summary>
		/// Unlike userId on the gift and friend parameters, this has no initializer and starts
		/// null; mailIds starts as an empty list.
		/// </summary>
		public string			userId;
		public List<string>		mailIds	= new List<string>();
	}
	public class RemoveMailResult : NetResult
	{
		public RemoveMailResult() {}
	}
	
	public class ResetProfileParameter : NetParameter
	{
		public List<string>		playerIds = new List<string>();
	}
	
	public class ResetProfileResult : NetResult
	{
		public ResetProfileResult () {}
	}
	
	public class SendGiftToFriendParameter : NetParameter
	{
		public string userId		= string.Empty;
	}
	
	public class SendGiftToFriendResult : NetResult
	{
		public SendGiftToFriendResult() {}
		public GiftSendInfo								sendInfo	{get; internal set;}
		public GiftReceiveInfo							receiveInfo	{get; internal set;}
		public Dictionary<string, GiftSendRecordInfo>	sendRecords	{get; internal set;}
	}
	
	public class SubstractOnlineEnergyParameter : NetParameter
	{
		public int		amount		= 1;
	}
	
	public class SubstractOnlineEnergyResult : NetResult
	{
		public SubstractOnlineEnergyResult() {}
		public int		onlineEnergy {get; internal set;}
	}
	
	public class SyncDataParameter : NetParameter
	{
		/// <summary>
		/// No field here has an initializer: the dictionaries and the string start null and every
		/// number is nullable, so each part of the sync stays null unless the caller sets it.
		/// </summary>
		public Dictionary<int, PVEProgressInfo>		progresses;
		public int?									gold;
		public int?									energy;
		public int?									experience;
		public int?									level;
		public Dictionary<string, LorvelinInfo>		dobbles;
		public Dictionary<string, PowerInfo>		powers;
		public Dictionary<string, SymbolInfo>		symbols;
		public string								tutorialProgress;
	}
	public class SyncDataResult : NetResult
	{
		public SyncDataResult() {}
		/// <summary>
		/// Nullable, so it stays null until set, distinct from a time of 0.
		/// </summary>
		public long? serverTime	{get; internal set;}
	}

	public class UnlinkCustomIdParameter : NetParameter
	{
		public string customId		= string.Empty;
		public string accessToken	= string.Empty;
	}
	public class UnlinkCustomIdResult : NetResult
	{
		public UnlinkCustomIdResult() {}
	}
	
	public class UnlinkDeviceIdParameter : NetParameter
	{
		/// <summary>
		/// None of these has an initializer: the strings start null and createAccount starts false.
		/// </summary>
		public string	deviceId;
		public string	deviceModel;
		public string	os;
		public bool		createAccount;
	}
	
	public class UnlinkDeviceIdResult : NetResult
	{
		public UnlinkDeviceIdResult() {}
	}
	
	public class UnlinkFacebookAccountParameter : NetParameter
	{
		public string accessToken	= string.Empty;
	}
	public class UnlinkFacebookAccountResult : NetResult
	{
		public UnlinkFacebookAccountResult() {}
	}
	
	public class UpdateRegularDataParameter : NetParameter {}
	
	public class UpdateRegularDataResult : NetResult
	{
		public UpdateRegularDataResult() {}
		public Dictionary<string, PVPBattleInfo> battleInfos {get; internal set;}
		public Dictionary<string, PVPBattleInfo> battleRecords {get; internal set;}
	}
	
	public class UploadNicknameParameter : NetParameter
	{
		public string	nickname	= string.Empty;
	}
	
	public class UploadNicknameResult : NetResult
	{
		public UploadNicknameResult() {}
	}
	
	public class UploadSimplifiedPlayerInfoParameter : NetParameter
	{
		public string	nickname	= string.Empty;
		public string	iconId		= string.Empty;
		public string	iconUrl		= string.Empty;
	}
	
	public class UploadSimplifiedPlayerInfoResult : NetResult
	{
		public UploadSimplifiedPlayerInfoResult() {}
	}
	
	public class UploadTitleDisplayNameParameter : NetParameter
	{
		/// <summary>
		/// No initializer, so displayName starts null, unlike the empty-string defaults elsewhere
		/// in this file.
		/// </summary>
		public string	displayName;
	}
	
	public class UploadTitleDisplayNameResult : NetResult
	{
		public UploadTitleDisplayNameResult() {}
	}

} // namespace Lorvelin.Net
