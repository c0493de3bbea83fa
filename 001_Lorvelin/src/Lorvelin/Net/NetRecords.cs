/*
 * Plain data records used by the client and its network layer: items and inventory, mail, gifts,
 * PVE progress and chapter rewards, PVP battle types, login rewards, linked account ids, the local
 * serialization contract and generic callback delegates. Apart from LorvelinInfo's constructor,
 * these types hold only fields and constants.
 */
using System.Collections.Generic;

/// <summary>
/// ItemTypeUtilty.GetType maps id strings to these values: Unknown is its result for an unmatched
/// id, and Default is its result for gacha gold.
/// </summary>
public enum ItemType
{
	Unknown,
	Default,
	Gold,
	Gem,
	Energy,
	OnlineEnergy,
	Experience,
	DuelPoint,
	Lorvelin,
	LorvelinCard,
	Power,
	PowerCard,
	Symbol,
	Box,
}

public class ItemInfo
{
	public string		id;
	public ItemType	type;
	public int			count;
	public string		name;
}

public class InventoryItem
{
	public string		uid;
	public string		id;
	public int			count;
}

/// <summary>
/// This top-level enum is distinct from the MailType constants nested in MailInfo; inside MailInfo,
/// the name MailType refers to the nested class.
/// </summary>
public enum MailType
{
	DAILYSOLO = 3,
}

public class MailInfo
{
	/// <summary>
	/// Values of type (an int, as the server sends emailType).
	/// </summary>
	public static class MailType
	{
		public const int PVPReward = 1;
		public const int PickReward = 2;
	}

	public string			uniqueKey;
	public int				type;
	public string			sender;
	public string			title;
	public string			content;
	public long				time;
	public bool				picked;
	/// <summary>
	/// Initialised to an empty list, so a new MailInfo has a list even when no attachments are
	/// added.
	/// </summary>
	public List<ItemInfo>	attachements = new List<ItemInfo>();
}

public class GiftSendInfo
{
	public int		count;
	public long		lastTime;
}

public class GiftReceiveInfo
{
	public int		count;
	public long		lastTime;
}

public class GiftSendRecordInfo
{
	public string	userId;
	public int		count;
	public long		lastTime;
}

public class LorvelinInfo
{
	public string	id;
	public int		level;

	public LorvelinInfo(string id, int level)
	{
		this.id = id;
		this.level = level;
	}
}

public class PVEProgressInfo
{
	public int		chapter;
	public int		level;
	public int		missionId;
	public int		score;
	public int		star;
	public int		starRecord;
	public int		itemCount;
	public int		comboCount;
	public bool		locked;
}

public class BoxRewardInfo
{
	public string	boxId;
	public long		lastPickTime;
}

public class PVEChapterRewardRecordInfo
{
	public int		chapterId;
	public long		lastPickTime;
	public long		nextPickTime;
	public bool		isCoolDownTrigger;
	/// <summary>
	/// Starts empty rather than null, like the lists in MailInfo and BotInfo.
	/// </summary>
	public List<BoxRewardInfo> boxRewardList = new List<BoxRewardInfo>();
}

/// <summary>
/// battle_type of a PVP battle record, as the server stores it.
/// </summary>
public enum PVPBattleType
{
	NormalBattle = 0,
	FriendBattle = 1,
	RepeatBattle = 2,
	ExpireReward = 3,
}

public class LoginRewardInfo
{
	public int		dayIndex;
	public long		lastGetRewardTimestamp;
	public long		nextGetRewardTimestamp;
}

/// <summary>
/// Static, so one set of linked ids is shared by the whole process; LinkAccountManager sets
/// facebookId and welvinorId after successful links.
/// </summary>
public static class LinkedAccountInfo
{
	public static string	playfabId;
	public static string	displayName;
	public static string	facebookId;
	public static string	welvinorId;
}

/// <summary>
/// LoginRecordManager.WriteFile and ReadFile call these methods with a context that carries the
/// writer or reader and the version number written at the start of the file.
/// </summary>
public interface ILocalSerializable
{
	void Serialize(LocalSerializationContext context);
	void Deserialize(LocalSerializationContext context);
}

/// <summary>
/// Callback delegates for zero, one, two, four and five arguments.
/// </summary>
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V, W>(T arg1, U arg2, V arg3, W arg4);
public delegate void Callback<T, U, V, W, X>(T arg1, U arg2, V arg3, W arg4, X arg5);

namespace Lorvelin.Net
{
	public class AccountInfo
	{
		public string	userId;
		public string	userName;
		public string	nickName;
		public string	facebookId;
		public string	facebookName;
		public string	welvinorId;
		public string	welvinorName;
		public string	deviceId;
		public string	deviceName;
	}

	public class BotInfo
	{
		public string	id;
		public string	nickName;
		public int		duelPoint;
		public int		mmr;
		public int		floatScore;
		public Dictionary<string, int>	scores	= new Dictionary<string, int>();
		public List<string>				dobbles	= new List<string>();
		public List<string>				powers	= new List<string>();
	}
}
