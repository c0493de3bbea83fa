/*
 * Loads the PVP settings from XML assets into one shared instance and answers lookups on them:
 * battle settings per mission, themes, rank-tier reward items, gold per level and icons for reward
 * box IDs. LoadXml fills everything once and then has PVPDataRecorder load the stored battle
 * record. Each asset is read from the ResourceManager first and from Resources as a fallback, then
 * parsed by its own parser. The basic mission file creates the BattleData entries, and the goal
 * and rule files then fill those same entries by position, so the basic file must be parsed first.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class PVPDataManager
{
    /// <summary>
    /// Gold paid after a duel at one level: winGet on a win and loseGet on a loss.
    /// PVPFomula.GetPVPGoldReward then scales it by the battle type factor.
    /// </summary>
    public struct DuelGoldReward
    {
        public int winGet;
        public int loseGet;
        public DuelGoldReward(int win, int lose)
        {
            this.winGet = win;
            this.loseGet = lose;
        }
    }
    /// <summary>
    /// Asset names passed to both ResourceManager and Resources.Load; each names one XML file with
    /// its own parser.
    /// </summary>
    private const string PVP_BASIC_XML_FILENAME = "PVPBasic";
	private const string PVP_GOAL_XML_FILENAME = "PVPGoal";
	private const string PVP_RULE_XML_FILENAME = "PVPRule";
    private const string PVP_THEME_XML_FILENAME = "PVPThemes";
    private const string PVP_REWARD_XML_FILENAME = "PVPReward";
    private const string PVP_GOLDREWARD_XML_FILENAME = "DuelGoldMatrix";

    public const int RECORD_COUNT = 15;
    public const int REFRESH_GOLD_COST = 100;

    //start:data----
    List<BattleData> _gameInfos = new List<BattleData>();
	List<PVPThemeData> _pvpThemes = new List<PVPThemeData> ();
    Dictionary<int, ItemInfo> _pvpRewards = new Dictionary<int, ItemInfo>();

    //key = lorvelin level
    Dictionary<int, DuelGoldReward> _pvpGoldRewards = new Dictionary<int, DuelGoldReward>();
    //end:data----


    Hashtable _rewardIconDic = new Hashtable();

    /// <summary>
    /// Icon names handed out by GetItemIcon; LoadPVPItemInfo maps the box IDs onto these three.
    /// </summary>
    string BOX_ICON_1 = "shop_box_1";
    string BOX_ICON_2 = "shop_box_2";
    string BOX_ICON_3 = "shop_box_3";

    /// <summary>
    /// Built once when the class is first used. With the private constructor it is the only
    /// instance, so every caller shares the same loaded data.
    /// </summary>
    private static readonly PVPDataManager _instance = new PVPDataManager();

    public static PVPDataManager instance
    {
        get
        {
            return _instance;
        }
    }
    
    private PVPDataManager(){
    }

    /// <summary>
    /// Returns the live list, not a copy, so entries a caller adds or removes change what every
    /// other caller and GetInfoByGameId see.
    /// </summary>
    public List<BattleData> gameInfos 
	{
		get
		{
			return _gameInfos;
		}
	}
	
	public List<PVPThemeData> pvpThemes
	{
		get
		{
			return _pvpThemes;
		}
	}
	
	/// <summary>
	/// Keyed by PlayerRank from the reward file; GetPVPRewardItem and GetPVPNextRewardItem read the
	/// keys as ascending tier bounds.
	/// </summary>
	public Dictionary<int, ItemInfo> PvpReward
	{
		get
		{
            return _pvpRewards;
		}
	}
    /// <summary>
    /// Read by PVPFomula.GetPVPGoldReward; a level with no row earns no gold there.
    /// </summary>
    public Dictionary<int, DuelGoldReward> PvpGoldRewards
    {
        get
        {
            return _pvpGoldRewards;
        }
    }

    /// <summary>
    /// Returns the icon name for a reward box ID, or null when the ID is not mapped, which is every
    /// ID before LoadXml has run.
    /// </summary>
    public string GetItemIcon(string id)
    {
        string ret = null;
        if (_rewardIconDic.ContainsKey(id))
        {
            ret = (string)_rewardIconDic[id];
        }
        return ret;
    }

    /// <summary>
    /// Finds the reward tier for a rank. The dictionary is copied to a list in its enumeration
    /// order, and the search assumes the keys come in ascending rank. Entry i matches when the
    /// previous key &lt; rank &lt;= key i, and the first entry is kept when no entry matches. With
    /// keys 1, 10 and 50: rank 7 gives the item for 10, rank 30 the item for 50, and rank 1 or rank
    /// 100 fall back to the item for 1. With no rewards the result is null.
    /// </summary>
    public ItemInfo GetPVPRewardItem(int rank)
    {
        ItemInfo rewardItem = null;
        List<KeyValuePair<int, ItemInfo>> list = new List<KeyValuePair<int, ItemInfo>>(_pvpRewards);
        for (int i = 0; i < list.Count; i++)
        {
            if (i == 0)
            {
                rewardItem = list[i].Value;
            }
            else
            {
                if (rank <= list[i].Key)
                {
                    if (rank > list[i - 1].Key)
                    {
                        rewardItem = list[i].Value;
                    }
                }
            }
        }
        return rewardItem;
    }

    /// <summary>
    /// Returns the tier one step better than the rank's own, i.e. the entry before the matching
    /// one. With keys 1, 10 and 50: rank 7 gives the item for 1 and rank 30 the item for 10. Rank
    /// 1, a rank past the last key and an empty table all give null, since the first entry is never
    /// a match and no fallback is kept.
    /// </summary>
    public ItemInfo GetPVPNextRewardItem(int rank)
    {
        ItemInfo rewardItem = null;
        List<KeyValuePair<int, ItemInfo>> list = new List<KeyValuePair<int, ItemInfo>>(_pvpRewards);
        for (int i = 0; i < list.Count; i++)
        {
            if (i == 0)
            {
                rewardItem = null;
            }
            else
            {
                if (rank <= list[i].Key)
                {
                    if (rank > list[i - 1].Key)
                    {
                        rewardItem = list[i - 1].Value;
                    }
                }
            }
        }
        return rewardItem;
    }

    /// <summary>
    /// List.Find returns the first entry with that gameId, or the default of BattleData when none
    /// matches.
    /// </summary>
    public BattleData GetInfoByGameId(int id)
	{
		BattleData bd = _gameInfos.Find(delegate(BattleData obj) {
			return obj.gameId == id;
		});
		return bd;
	}
	
	/// <summary>
	/// An unknown id falls back to the first theme loaded, which is the first Chapter in the theme
	/// file. With no themes loaded, indexing [0] throws ArgumentOutOfRangeException.
	/// </summary>
	public PVPThemeData GetThemeInfoByID(int id)
	{
		PVPThemeData tdata = null;
		if (_pvpThemes.Find (delegate(PVPThemeData o) {
			return o.id == id;
		}) == null) {
			tdata = _pvpThemes[0];
		} else
			tdata = _pvpThemes.Find (delegate(PVPThemeData o) {
				return o.id == id;
			});

		return tdata;
	}

    /// <summary>
    /// The XML load is skipped once missions are present, but the battle record is reloaded on
    /// every call; LoadBattleRecord returns without loading when UserProfile.current is null.
    /// </summary>
    public void LoadXml()
    {
        LoadPVPDataXML();
        //load record
        PVPDataRecorder.LoadBattleRecord();
    }

    //data loader
    private void LoadPVPDataXML()
    {
        // The guard only checks missions. If the basic file yields none, a later call parses every
        // file again, appending the themes a second time and overwriting rewards by key.
        if (_gameInfos.Count > 0)
            return;

        // Order matters for the mission files: basic creates the BattleData entries, and goal and
        // rule index them by position, so they must follow it.
        LoadPVPRewardInfoXML(PVP_REWARD_XML_FILENAME);
        LoadPVPBasicInfoXML (PVP_BASIC_XML_FILENAME);
        LoadPVPGoalInfoXML (PVP_GOAL_XML_FILENAME);
        LoadPVPRuleInfoXML (PVP_RULE_XML_FILENAME);
        LoadPVPThemeInfoXML(PVP_THEME_XML_FILENAME);
        LoadPVPGoldRewardXML(PVP_GOLDREWARD_XML_FILENAME);

        LoadPVPItemInfo();
    }

    /// <summary>
    /// The box IDs are fixed here, not read from XML. The Event boxes reuse the PVP icons: L gets
    /// the third icon and M the second.
    /// </summary>
    void LoadPVPItemInfo()
    {
        _rewardIconDic["Bx_PVP_S"] = BOX_ICON_1;
        _rewardIconDic["Bx_PVP_M"] = BOX_ICON_2;
        _rewardIconDic["Bx_PVP_L"] = BOX_ICON_3;
        _rewardIconDic["Bx_Event_L"] = BOX_ICON_3;
        _rewardIconDic["Bx_Event_M"] = BOX_ICON_2;

    }

    /// <summary>
    /// Takes the text from the ResourceManager first and falls back to the asset bundled under
    /// Resources. If both miss, ta is null and ta.text throws here, outside the parser's try, so
    /// the exception reaches LoadXml's caller. The other Load methods follow the same pattern.
    /// </summary>
    private void LoadPVPRewardInfoXML(string path)
    {
        string text = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (text == null)
        {
            TextAsset ta = Resources.Load<TextAsset>(path);
            ParsePVPRewardInfoXML(ta.text);
        }
        else
        {
            ParsePVPRewardInfoXML(text);
        }
    }

    private void ParsePVPRewardInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                // With XmlResolver null, external DTDs and entities referenced by the text are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(sr);

                // Rows are PvPReward elements under a PvPReward root; each needs ItemID, Name,
                // ItemAmount and PlayerRank children.
                XmlNodeList list = doc.SelectNodes("PvPReward/PvPReward");
                for (int i = 0; i < list.Count; i++)
                {
                    XmlNode node = list[i];
                    ItemInfo item = new ItemInfo();
                    // A missing child makes node[...] null, and a bad number makes int.Parse
                    // throw. Either one stops the loop, the catch logs the message, and rows read
                    // before it stay.
                    item.id = node["ItemID"].InnerText;
                    item.name = node["Name"].InnerText;
                    item.count = int.Parse(node["ItemAmount"].InnerText);
                    item.type = ItemTypeUtilty.GetType(item.id);
                    int rank = int.Parse(node["PlayerRank"].InnerText);
                    // A repeated PlayerRank keeps the last row. The rank is the inclusive upper
                    // bound of the tier that GetPVPRewardItem matches.
                    _pvpRewards[rank] = item;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }
    private void LoadPVPBasicInfoXML(string path)
	{
		string text = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
		if (text == null){
			TextAsset ta = Resources.Load<TextAsset>(path);
			ParsePVPBasicInfoXML(ta.text);
		} else {
			ParsePVPBasicInfoXML(text);
		}
	}

	/// <summary>
	/// Appends one BattleData per Mission element in file order, and that order is what the goal
	/// and rule parsers pair against. Unknown child elements are ignored, and fields whose element
	/// is absent keep BattleData's defaults.
	/// </summary>
	public void ParsePVPBasicInfoXML(string xmldata)
	{
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);

                XmlNodeList list = doc.SelectNodes("PVPBasic/Mission");
                for (int i = 0; i < list.Count; i++)
                {
                    BattleData data = new BattleData();
                    // The entry is added before it is filled. If the ID attribute is missing, the
                    // lookup throws, a half-filled entry stays in the list, and the empty catch
                    // ends parsing silently.
                    _gameInfos.Add(data);

                    XmlNode node = list[i];

                    //att
                    data.gameId = ToInt32(node.Attributes["ID"].Value);

                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        switch (childNode.Name)
                        {
                            case "RuleName":
                                // The element holds a localization key; the stored name is the
                                // localized string.
                                data.ruleName = LocalizationManager.Get(childNode.InnerText);
                                break;
                            case "RuleIcon":
                                data.ruleIcon = childNode.InnerText;
                                break;
                            case "Theme":
                                data.theme = childNode.InnerText;
                                break;
                            case "Symbol":
                                data.symbolTheme = childNode.InnerText;
                                break;
                            case "HasLastHurrah":
                                // ToBool treats only the exact text 0 as false, so an empty
                                // element reads as true.
                                data.hasLastHurrah = ToBool(childNode.InnerText);
                                break;
                            case "BGM":
                                data.bgMusic = childNode.InnerText;
                                break;
                            case "ScoreParaBase":
                                data.scoreParaBase = ToInt32(childNode.InnerText);
                                break;
                            case "ScoreParaIncrease":
                                data.scoreParaIncrease = ToInt32(childNode.InnerText);
                                break;
                            case "PoolSize":
                                data.poolSize = ToInt32(childNode.InnerText);
                                break;
                            case "UpCardSymbol":
                                data.upCardSymbolNum = ToInt32(childNode.InnerText);
                                break;
                            case "DownCardSymbol":
                                data.downCardSymbolNum = ToInt32(childNode.InnerText);
                                break;
                            case "ComboRefillChance":
                                data.percentRefillForDuplication = ToSingle(childNode.InnerText);
                                break;
                            case "TwoPairChance":
                                data.percentHave2Matchable = ToSingle(childNode.InnerText);
                                break;
                            case "NewComboChange":
                                data.percentDuplicateWhenSwitch = ToSingle(childNode.InnerText);
                                break;
                            case "RefreshCount":
                                data.refreshNumber = ToInt32(childNode.InnerText);
                                break;
                            case "Difficulty":
                                // Difficulty carries its values as attributes, not child elements;
                                // unknown attributes are skipped.
                                foreach (XmlAttribute att in childNode.Attributes)
                                {
                                    switch (att.Name)
                                    {
                                        case "AngleMin":
                                            data.difficultAngleMin = ToInt32(att.Value);
                                            break;
                                        case "AngleMax":
                                            data.difficultAngleMax = ToInt32(att.Value);
                                            break;
                                        case "MinSize":
                                            data.difficultSizeMin = ToSingle(att.Value);
                                            break;
                                        case "MaxSize":
                                            data.difficultSizeMax = ToSingle(att.Value);
                                            break;
                                        case "FlipChance":
                                            data.difficultFlip = ToSingle(att.Value);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        catch { 
        }
    }

    private void LoadPVPGoalInfoXML(string path)
    {
        string text = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (text == null)
        {
            TextAsset ta = Resources.Load<TextAsset>(path);
            ParsePVPGoalInfoXML(ta.text);
        }
        else
        {
            ParsePVPGoalInfoXML(text);
        }
    }

    /// <summary>
    /// Fills the entries created by ParsePVPBasicInfoXML, pairing the i-th Mission here with
    /// _gameInfos[i].
    /// </summary>
    private void ParsePVPGoalInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);

                XmlNodeList list = doc.SelectNodes("PVPGoal/Mission");
                for (int i = 0; i < list.Count; i++)
                {
                    // If this file lists more missions than the basic file, the index throws
                    // ArgumentOutOfRangeException and the empty catch ends parsing.
                    BattleData data = _gameInfos[i];

                    XmlNode node = list[i];

                    int id = ToInt32(node.Attributes["ID"].Value);
                    // Both files must list the same IDs in the same order. On the first mismatch
                    // the loop stops, so that mission and all later ones get no goal data.
                    if (id != data.gameId)
                    {
                        Debug.LogError("gameId not match");
                        break;    
                    }

                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        switch (childNode.Name)
                        {
                            case "GoalThreeCombo":
                                data.combo3Num = ToInt32(childNode.InnerText);
                                break;
                            case "GoalQuadCombo":
                                data.combo4Num = ToInt32(childNode.InnerText);
                                break;
                            // Star thresholds come from the attributes One, Two and Three; a
                            // missing attribute leaves its field unchanged.
                            case "StarScore":
                                foreach (XmlAttribute att in childNode.Attributes)
                                {
                                    switch (att.Name)
                                    {
                                        case "One":
                                            data.oneStarScore = ToInt32(att.Value);
                                            break;
                                        case "Two":
                                            data.twoStarScore = ToInt32(att.Value);
                                            break;
                                        case "Three":
                                            data.threeStarScore = ToInt32(att.Value);
                                            break;
                                    }
                                }
                                break;
                            case "Fury":
                                foreach (XmlAttribute att in childNode.Attributes)
                                {
                                    switch (att.Name)
                                    {
                                        case "FuryType":
                                            // ToString stores null for an empty FuryType.
                                            data.furyType = ToString(att.Value);
                                            break;
                                        case "ChargePerSymbol":
                                            data.furyChargePerSymbol = ToSingle(att.Value);
                                            break;
                                        case "SuperChargePerSymbol":
                                            data.furySuperChargePerSymbol = ToSingle(att.Value);
                                            break;
                                        case "Target":
                                            data.furyChargeTarget = ToSingle(att.Value);
                                            break;
                                        case "NormalSpeed":
                                            data.furyNormalSpeed = ToSingle(att.Value);
                                            break;
                                        case "FurySpeed":
                                            data.furyFurySpeed = ToSingle(att.Value);
                                            break;
                                        case "ScoreFactor":
                                            data.furySoreFactor = ToSingle(att.Value);
                                            break;
                                        case "EliminateNumber":
                                            data.furyEliminateNumber = ToInt32(att.Value);
                                            break;
                                        case "ExtremeCombo":
                                            data.furyExtremeCombo = ToInt32(att.Value);
                                            break;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }

    private void LoadPVPRuleInfoXML(string path)
	{
		string text = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
		if (text == null){
			TextAsset ta = Resources.Load<TextAsset>(path);
			ParsePVPRuleInfoXML(ta.text);
		} else {
			ParsePVPRuleInfoXML(text);
		}
	}
	
	private void ParsePVPRuleInfoXML(string xmldata)
	{
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);

                XmlNodeList list = doc.SelectNodes("PVPRule/Mission");
                for (int i = 0; i < list.Count; i++)
                {
                    // Paired by position like the goal file, with the same ID check and stop on
                    // mismatch.
                    BattleData data = _gameInfos[i];

                    XmlNode node = list[i];

                    int id = ToInt32(node.Attributes["ID"].Value);
                    if (id != data.gameId)
                    {
                        Debug.LogError("gameId not match");
                        break;
                    }

                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        switch (childNode.Name)
                        {
                            case "MaxTime":
                                data.limitationTime = ToInt32(childNode.InnerText);
                                break;
                            case "MaxStep":
                                data.limitationStep = ToInt32(childNode.InnerText);
                                break;
                            case "SvlIncreaseTime":
                                data.survivalIncreaseTimePerSymbol = ToSingle(childNode.InnerText);
                                break;
                            case "SvlIncreaseStep":
                                data.survivalIncreaseStepPerSymbol = ToSingle(childNode.InnerText);
                                break;
                            case "GoldMiner":
                                break;
                            case "Bomb":
                                break;
                            case "Trick":
                                foreach (XmlAttribute att in childNode.Attributes)
                                {
                                    switch (att.Name)
                                    {
                                        case "Trick":
                                            // Trick and TrickChance are comma lists, so for
                                            // example 1,3 becomes the array [1, 3].
                                            data.trickType = ToIntArray(att.Value);
                                            break;
                                        case "TrickStart":
                                            data.trickStart = ToSingle(att.Value);
                                            break;
                                        case "TrickChance":
                                            data.trickChance = ToSingleArray(att.Value);
                                            break;
                                        case "NoTrickChance":
                                            data.noTrickChange = ToSingle(att.Value);
                                            break;
                                        case "TrickLength":
                                            data.trickLength = ToSingle(att.Value);
                                            break;
                                    }
                                }
                                break;
                            case "ClassicScore":
                                data.classicScore = ToInt32(childNode.InnerText);
                                // isClassic is set only when a ClassicScore element exists. A
                                // score of 0, or a bad number (which reads as 0), makes it false.
                                data.isClassic = data.classicScore > 0;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        catch
        {
        }
	}

    private void LoadPVPThemeInfoXML(string path)
    {
        string text = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (text == null)
        {
            TextAsset ta = Resources.Load<TextAsset>(path);
            ParsePVPThemeInfoXML(ta.text);
        }
        else
        {
            ParsePVPThemeInfoXML(text);
        }
    }

    /// <summary>
    /// Each Chapter element becomes one theme, appended in file order. A missing ID attribute
    /// throws before the Add, so that chapter is dropped and parsing ends, while earlier chapters
    /// stay.
    /// </summary>
    private void ParsePVPThemeInfoXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);

                XmlNodeList list = doc.SelectNodes("PVPTheme/Chapter");
                for (int i = 0; i < list.Count; i++)
                {
                    PVPThemeData td = new PVPThemeData();
                    XmlNode node = list[i];
                    td.id = ToInt32(node.Attributes["ID"].Value);

                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        switch (childNode.Name)
                        {
                            case "SymbolName":
                                td.symbolName = Convert.ToString(childNode.InnerText);
                                break;
                            case "ChapterName":
                                td.chapterName = Convert.ToString(childNode.InnerText);
                                break;
                            case "InGameBG":
                                td.inGameBG = Convert.ToString(childNode.InnerText);
                                break;
                            case "PVPItemBG":
                                td.PVPItemBG = Convert.ToString(childNode.InnerText);
                                break;
                            default:
                                break;
                        }
                    }
                    pvpThemes.Add(td);
                }
            }
        }
        catch
        {
        }
    }

    private void LoadPVPGoldRewardXML(string path)
    {
        string text = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(path, true);
        if (text == null)
        {
            TextAsset ta = Resources.Load<TextAsset>(path);
            ParsePVPGoldRewardXML(ta.text);
        }
        else
        {
            ParsePVPGoldRewardXML(text);
        }
    }

    private void ParsePVPGoldRewardXML(string xmldata)
    {
        try
        {
            using (StringReader sr = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);

                // Rows are DuelGoldMatrix elements under a root of the same name, with all values
                // held in attributes.
                XmlNodeList list = doc.SelectNodes("DuelGoldMatrix/DuelGoldMatrix");
                for (int i = 0; i < list.Count; i++)
                {
                    XmlNode node = list[i];
                    // A missing attribute throws and ends parsing; a non-numeric one becomes -1. A
                    // repeated LorvelinLevel keeps the last row.
                    int lorvelinLevel = ToInt32(node.Attributes["LorvelinLevel"].Value);
                    int winGold = ToInt32(node.Attributes["WinGold"].Value);
                    int loseGold = ToInt32(node.Attributes["LoseGold"].Value);
                    DuelGoldReward goldReward = new DuelGoldReward(winGold, loseGold);
                    _pvpGoldRewards[lorvelinLevel] = goldReward;

                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        switch (childNode.Name)
                        {
                            default:
                                break;
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Int32.TryParse writes 0 to ret on failure, so the -1 start value never comes back: bad,
    /// empty or null text yields 0. It uses integer style in the current culture, so 1,000 or 1.5
    /// also yield 0, while surrounding spaces are allowed.
    /// </summary>
    private int ToInt32(string value)
    {
        int ret = -1;
        Int32.TryParse(value, out ret);
        return ret;
    }

    /// <summary>
    /// Only the exact text 0 is false; false, an empty string and 0 with a leading space all read
    /// as true.
    /// </summary>
    private bool ToBool(string value)
    {
        bool ret = true;
        if (value == "0")
            ret = false;
        return ret;
    }

    private float ToSingle(string value)
    {
        // On failure TryParse sets ret to 0, so an invalid number yields 0. The culture is the
        // invariant one, so "0.5" reads the same whatever the device locale.
        float ret = -1;
        // Float allows a sign, a decimal point, an exponent and surrounding spaces, and
        // AllowThousands lets 1,000.5 read as 1000.5.
        Single.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out ret);
        return ret;
    }
    
    private string ToString(string value)
    {
        return string.IsNullOrEmpty(value) ? null : value;
    }

    /// <summary>
    /// Splits on commas and parses each item as ToInt32 does, so an item that fails becomes 0. For
    /// example 1,,3 gives [1, 0, 3], and a trailing comma adds a final 0. Empty or null input gives
    /// an empty array.
    /// </summary>
    private int[] ToIntArray(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new int[]{};
        }

        string[] seperator = value.Split(new char[]{','});
        int[] array = new int[seperator.Length];
        for (int i = 0; i < seperator.Length; i++)
        {
            int ret = -1;
            Int32.TryParse(seperator[i], out ret);
            array[i] = ret;
        }
        return array;
    }
    
    private float[] ToSingleArray(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            // Same rules as ToIntArray: bad or empty items become 0, and the parse uses the
            // invariant culture.
            return new float[]{};
        }
    
        // For example 0.5,0.25 gives [0.5, 0.25]. Items are split before parsing, so
        // AllowThousands never sees a comma here.
        string[] seperator = value.Split(new char[]{','});
        float[] array = new float[seperator.Length];
        for (int i = 0; i < seperator.Length; i++)
        {
            float ret = -1;
            Single.TryParse(seperator[i], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out ret);
            array[i] = ret;
        }
        return array;
    }
}
