using System.Collections.Generic;

/// <summary>
/// A daily solo time slot (SoloConfig row): its event, its battle (an EventBattleData id) and its
/// texts.
/// </summary>
public class DailySoloTemplateInfo
{
	public int id;
	public string eventId;
	public int battleId;
	public string displayName;
	public string description;
}

/// <summary>
/// The rank rewards of a daily solo slot (SoloReward rows): the items of each rank band, keyed by
/// the band's highest rank, and those ranks ascending.
/// </summary>
public class DailySoloRewardTemplateInfo
{
	public int id;
	public List<int> ranks = new List<int>();
	public Dictionary<int, List<ItemInfo>> rewards = new Dictionary<int, List<ItemInfo>>();
}
