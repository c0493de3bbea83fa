using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The story missions, read from "PVEBasic": one Chapter element per chapter, in order, holding
/// its Box (the chest: star thresholds and box ids), its Reward rows and one Mission per level, in
/// order. A Mission's attributes are BattleData fields, and the Chapter's are the defaults of its
/// missions; Reward (Item, First, Repeat: the amount on the first clear and on a later one) and
/// Goal (Type COMBO or ITEM, then GoalData fields) rows of a chapter count for each mission.
/// </summary>
public class PVEDataManager
{
	const string filePath = "PVEBasic";

	private static readonly PVEDataManager _instance = new PVEDataManager();
	public static PVEDataManager instance { get { return _instance; } }

	/// <summary>
	/// chapterList[chapter - 1][level - 1].
	/// </summary>
	public List<List<BattleData>> chapterList = new List<List<BattleData>>();
	public Dictionary<int, PVEChapterTreasureBoxConfig> chapterBoxInfos = new Dictionary<int, PVEChapterTreasureBoxConfig>();
	public Dictionary<int, Dictionary<string, Tuple<int, int>>> missionRewardInfos = new Dictionary<int, Dictionary<string, Tuple<int, int>>>();

	public bool LoadXml()
	{
		string text = MonoSingleton<ResourceManager>.instance.GetText(filePath);
		bool loaded = text != null && Load(text);
		if (!loaded)
			Debug.LogError("PVEDataManager: " + filePath + " failed to load");
		return loaded;
	}

	/// <summary>
	/// The tables are replaced only when the whole text parses; otherwise the old ones stay.
	/// </summary>
	public bool Load(string content)
	{
		var chapters = new List<List<BattleData>>();
		var boxes = new Dictionary<int, PVEChapterTreasureBoxConfig>();
		var rewards = new Dictionary<int, Dictionary<string, Tuple<int, int>>>();
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(content);
			foreach (XmlNode chapterNode in doc.DocumentElement.SelectNodes("Chapter"))
			{
				var levels = new List<BattleData>();
				chapters.Add(levels);
				XmlNode boxNode = chapterNode.SelectSingleNode("Box");
				if (boxNode != null)
				{
					var box = new PVEChapterTreasureBoxConfig();
					GameDataHelper.Fill(box, boxNode);
					box.chapterId = chapters.Count;
					boxes.Add(box.chapterId, box);
				}
				foreach (XmlNode missionNode in chapterNode.SelectNodes("Mission"))
				{
					BattleData data = new BattleData();
					GameDataHelper.Fill(data, chapterNode);
					GameDataHelper.Fill(data, missionNode);
					data.chapter = chapters.Count;
					data.level = levels.Count + 1;
					data.gameId = data.id = data.missionId;
					data.isClassic = data.classicScore > 0;
					var missionRewards = new Dictionary<string, Tuple<int, int>>();
					rewards.Add(data.missionId, missionRewards);
					foreach (XmlNode row in chapterNode.SelectNodes("Reward|Goal|Mission[@missionId='" + data.missionId + "']/*"))
					{
						if (row.Name == "Reward")
						{
							missionRewards[row.Attributes["Item"].Value] = Tuple.Create(int.Parse(row.Attributes["First"].Value), int.Parse(row.Attributes["Repeat"].Value));
						}
						else if (row.Name == "Goal")
						{
							GoalData goal = new GoalData();
							GameDataHelper.Fill(goal, row);
							data.extraGoalDic[(EExtraGoal)Enum.Parse(typeof(EExtraGoal), row.Attributes["Type"].Value)] = goal;
						}
					}
					levels.Add(data);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("PVEDataManager: bad row. " + e.Message);
			return false;
		}
		chapterList = chapters;
		chapterBoxInfos = boxes;
		missionRewardInfos = rewards;
		return true;
	}

	/// <summary>
	/// The mission's reward by item id: the first-clear amounts, or those of a later clear. Items
	/// with no amount are left out; an unknown mission gives none.
	/// </summary>
	public Dictionary<string, int> GenerateMissionReward(int missionId, bool firstTime)
	{
		var reward = new Dictionary<string, int>();
		Dictionary<string, Tuple<int, int>> items;
		if (missionRewardInfos.TryGetValue(missionId, out items))
		{
			foreach (var item in items)
			{
				int amount = firstTime ? item.Value.Item1 : item.Value.Item2;
				if (amount > 0)
					reward[item.Key] = amount;
			}
		}
		return reward;
	}
}

/// <summary>
/// A chapter's chest: the star counts (ascending) at which its boxes open, and their item ids.
/// </summary>
public class PVEChapterTreasureBoxConfig
{
	public int chapterId;
	public List<int> starNumList = new List<int>();
	public List<string> itemIdList = new List<string>();
}
