using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds three lookup tables read from XML text assets: battle settings, daily solo entries and
/// daily solo reward lists, each keyed by an integer ID. LoadXML parses the assets into the tables
/// once, and the TryGet methods only read them, so those methods find nothing until LoadXML has
/// run. Each parser builds one object per matching XML element, stores it by ID and then fills its
/// fields from child elements or attributes. The reward parser also builds a sorted list of rank
/// band limits, which TryGetDailSoloRewardItems walks to map a rank to its items.
/// </summary>
public class EventDataManager
{
    /// <summary>
    /// Resources.Load paths, given without a file extension, of the three text assets that LoadXML
    /// parses.
    /// </summary>
    private const string DAILY_SOLO_INFO_XML_FILENAME = "SoloConfig";
    private const string DAILY_SOLO_REWARD_XML_FILENAME = "SoloReward";
    private const string EVENT_BATTLE_INFO_XML_FILENAME = "EventBattleData";
    
    /// <summary>
    /// The static initializer creates this instance eagerly, and the private constructor blocks any
    /// other instance, so all callers share the same three dictionaries.
    /// </summary>
    private static readonly EventDataManager _instance = new EventDataManager();

    public static EventDataManager instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Battle settings keyed by the ID attribute of each Battle element; ParseEventBattleInfoXML
    /// fills it once.
    /// </summary>
    private Dictionary<int, BattleData> _eventBattleInfos = new Dictionary<int, BattleData>();

    /// <summary>
    /// Keyed by the SoloID attribute of each SoloInfo element; TryGetDailySoloMission looks entries
    /// up by the value it is given as day.
    /// </summary>
    private Dictionary<int, DailySoloTemplateInfo> _dailySoloInfos = new Dictionary<int, DailySoloTemplateInfo>();
    /// <summary>
    /// Keyed by the ID element of RewardInfo rows; each entry gathers every row that shares the
    /// same ID.
    /// </summary>
    private Dictionary<int, DailySoloRewardTemplateInfo> _dailySoloRewardInfos = new Dictionary<int, DailySoloRewardTemplateInfo>();

    private EventDataManager()
    {
    }

    /// <summary>
    /// Returns false with data set to null when the ID is absent or the table is not loaded yet;
    /// TryGetValue overwrites the early null assignment in every case.
    /// </summary>
    public bool TryGetBattleData(int battleId, out BattleData data)
    {
        data = null;
        return _eventBattleInfos.TryGetValue(battleId, out data);
    }

    public bool TryGetDailySoloMission(int day, out DailySoloTemplateInfo info)
    {
        info = null;
        return _dailySoloInfos.TryGetValue(day, out info);
    }

    public bool TryGetDailySoloRewardInfo(int day, out DailySoloRewardTemplateInfo info)
    {
        info = null;
        return _dailySoloRewardInfos.TryGetValue(day, out info);
    }

    /// <summary>
    /// Maps a rank to the reward list of the band it falls in. ranks holds the sorted RankRangeMax
    /// keys, so the bands run 1..ranks[0], then ranks[0]+1..ranks[1], and so on. Example with ranks
    /// {3, 10, 50} and rank 7: band 1..3 misses, min becomes 4, band 4..10 matches and items =
    /// rewards[10].
    /// </summary>
    public bool TryGetDailSoloRewardItems(int day, int rank, out List<ItemInfo> items)
    {
        items = null;
        DailySoloRewardTemplateInfo info = null;
        // An unknown day returns false and leaves items null.
        if(false == _dailySoloRewardInfos.TryGetValue(day, out info))
            return false;

        // Bands start at rank 1, so a rank of 0 or below matches none of them.
        int min = 1;
        for(int i = 0; i < info.ranks.Count; ++i)
        {
            int max = info.ranks[i];

            // A rank above the last max matches no band, so items stays null and the method
            // returns false.
            if(rank >= min && rank <= max)
            {
                // Hands back the list stored in the table, so any change the caller makes to it
                // also changes the table.
                items = info.rewards[max];
                break;
            }

            // The next band starts right after this band's max, which only works if ranks is in
            // ascending order; the reward parser sorts it.
            min = max + 1;
        }

        return (null != items);
    }

    /// <summary>
    /// Each loader returns at once when its dictionary already holds entries, so later calls
    /// neither reload nor add duplicates. The three loads do not depend on one another.
    /// </summary>
    public void LoadXML()
    {
        LoadEventBattleInfoXML(EVENT_BATTLE_INFO_XML_FILENAME);
        LoadDailySoloEventInfoXML(DAILY_SOLO_INFO_XML_FILENAME);
        LoadDailySoloEventRewardInfoXML(DAILY_SOLO_REWARD_XML_FILENAME);
    }

    private void LoadEventBattleInfoXML(string path)
    {
        // One-time guard. A load that stored even one entry before an exception also counts as
        // done, so it is not retried.
        if(_eventBattleInfos.Count > 0)
            return;

        // xmldata starts as null, so the text asset loaded from Resources is what gets parsed.
        string xmldata = null;

        if(xmldata == null)
        {
            var text = Resources.Load<TextAsset>(path);
            ParseEventBattleInfoXML(text.text);
        }
        else
        {
            ParseEventBattleInfoXML(xmldata);
        }
    }

    /// <summary>
    /// Builds one BattleData per Battle element directly under the root Battles element. Any
    /// exception is caught and logged, which ends parsing at that point; battles stored before it
    /// remain in the table.
    /// </summary>
    private void ParseEventBattleInfoXML(string xmldata)
    {
        try
        {
            using (StringReader reader = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                // Without a resolver, external DTDs and entities referenced by the text are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(reader);

                XmlNodeList statusNodeList = doc.SelectNodes("Battles/Battle");
                BattleData data = null;
                for (int i = 0; i < statusNodeList.Count; i++)
                {
                    data = new BattleData();

                    XmlNode infoNode = statusNodeList[i];
                    // A Battle element with no ID attribute makes the indexer return null, so
                    // .Value throws and the catch below ends the whole parse.
                    int id = BattleDataHelper.ToInt32(infoNode.Attributes["ID"].Value);
                    // The single ID attribute is used as the battle, mission and game ID.
                    data.id = id;
                    data.missionId = id;
                    data.gameId = id;
                    
                    // The entry is stored before its child elements are read. The dictionary holds
                    // this same object, so the fields filled below still reach it. A repeated ID
                    // replaces the earlier battle.
                    _eventBattleInfos[data.id] = data;

                    foreach (XmlNode iter in infoNode.ChildNodes)
                    {
                        // Element names are matched case-sensitively. Names not listed here are
                        // skipped because the switch has no default case.
                        switch (iter.Name)
                        {
                            case "Theme":
                                data.theme = iter.InnerText;
                                break;
                            case "Symbol":
                                data.symbolTheme = iter.InnerText;
                                break;
                            case "HasLastHurrah":
                                data.hasLastHurrah = BattleDataHelper.ToBool(iter.InnerText);
                                break;
                            case "UI":
                                data.cardBG = iter.InnerText;
                                break;
                            case "FuryBar":
                                data.furyBarBG = iter.InnerText;
                                break;
                            case "BGM":
                                data.bgMusic = iter.InnerText;
                                break;

                            // 점수 식 
                            case "scoreParaBase":
                                data.scoreParaBase = BattleDataHelper.ToInt32(iter.InnerText);
                                break;
                            case "scoreParaIncrease":
                                data.scoreParaIncrease = BattleDataHelper.ToInt32(iter.InnerText);
                                break;

                            //게임 판 개념
                            case "PoolSize":
                                data.poolSize = BattleDataHelper.ToInt32(iter.InnerText);
                                break;
                            case "UpCardSymbol":
                                data.upCardSymbolNum = BattleDataHelper.ToInt32(iter.InnerText);
                                break;
                            case "DownCardSymbol":
                                data.downCardSymbolNum = BattleDataHelper.ToInt32(iter.InnerText);
                                break;

                            //콤보 출현률
                            case "ComboRefillChance":
                                data.percentRefillForDuplication = BattleDataHelper.ToSingle(iter.InnerText);
                                break;
                            case "TwoPairChance":
                                data.percentHave2Matchable = BattleDataHelper.ToSingle(iter.InnerText);
                                break;
                            case "NewComboChange":
                                data.percentDuplicateWhenSwitch = BattleDataHelper.ToSingle(iter.InnerText);
                                break;
                            case "RefreshCount":
                                data.refreshNumber = BattleDataHelper.ToInt32(iter.InnerText);
                                break;

                            //카드매칭 난이도
                            case "Difficulty":
                                // Difficulty values come from attributes rather than inner text;
                                // attributes that are absent leave their fields unchanged.
                                foreach (XmlAttribute attr in iter.Attributes)
                                {
                                    switch (attr.Name)
                                    {
                                        case "AngleMin":
                                            data.difficultAngleMin = BattleDataHelper.ToInt32(attr.Value);
                                            break;
                                        case "AngleMax":
                                            data.difficultAngleMax = BattleDataHelper.ToInt32(attr.Value);
                                            break;
                                        case "MinSize":
                                            data.difficultSizeMin = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "MaxSize":
                                            data.difficultSizeMax = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "FlipChance":
                                            data.difficultFlip = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;


                            //보너스 조건
                            case "GoalThreeCombo":
                                data.combo3Num = BattleDataHelper.ToInt32(iter.InnerText);
                                break;
                            case "GoalQuadCombo":
                                data.combo4Num = BattleDataHelper.ToInt32(iter.InnerText);
                                break;
                            //별 식
                            case "StarScore":
                                // The One, Two and Three attributes each set the score threshold
                                // for that many stars.
                                foreach (XmlAttribute attr in iter.Attributes)
                                {
                                    switch (attr.Name)
                                    {
                                        case "One":
                                            data.oneStarScore = BattleDataHelper.ToInt32(attr.Value);
                                            break;
                                        case "Two":
                                            data.twoStarScore = BattleDataHelper.ToInt32(attr.Value);
                                            break;
                                        case "Three":
                                            data.threeStarScore = BattleDataHelper.ToInt32(attr.Value);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;
                            //Fury
                            case "Fury":
                                // Fury settings are read from attributes; attributes with other
                                // names are ignored.
                                foreach (XmlAttribute attr in iter.Attributes)
                                {
                                    switch (attr.Name)
                                    {
                                        case "FuryType":
                                            data.furyType = BattleDataHelper.ToString(attr.Value);
                                            break;
                                        case "ChargePerSymbol":
                                            data.furyChargePerSymbol = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "SuperChargePerSymbol":
                                            data.furySuperChargePerSymbol = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "Target":
                                            data.furyChargeTarget = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "NormalSpeed":
                                            data.furyNormalSpeed = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "FurySpeed":
                                            data.furyFurySpeed = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "ScoreFactor":
                                            data.furySoreFactor = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "Eliminate2Chance":
                                            data.furyEliminateNumber = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "ExtremeCombo":
                                            data.furyExtremeCombo = BattleDataHelper.ToInt32(attr.Value);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;
                            case "MaxTime":
                                data.limitationTime = BattleDataHelper.ToInt32(iter.InnerText);
                                break;
                            case "MaxStep":
                                data.limitationStep = BattleDataHelper.ToInt32(iter.InnerText);
                                break;
                            case "SvlIncreaseTime":
                                data.survivalIncreaseTimePerSymbol = BattleDataHelper.ToSingle(iter.InnerText);
                                break;
                            case "SvlIncreaseStep":
                                data.survivalIncreaseStepPerSymbol = BattleDataHelper.ToSingle(iter.InnerText);
                                break;
                            // GoldMiner and Bomb elements are recognized but store nothing.
                            case "GoldMiner":
                                break;
                            case "Bomb":
                                break;
                            case "Trick":
                                // With no attributes, both trick arrays are set to empty ones.
                                // Otherwise only the attributes present are applied, so a Trick
                                // element with only TrickStart leaves both arrays unchanged.
                                if(iter.Attributes.Count == 0)
                                {
                                    data.trickType = new int[0];
                                    data.trickChance = new float[0];
                                }

                                foreach (XmlAttribute attr in iter.Attributes)
                                {
                                    switch (attr.Name)
                                    {
                                        case "Trick":
                                            data.trickType = BattleDataHelper.ToIntArray(attr.Value);
                                            break;
                                        case "TrickStart":
                                            data.trickStart = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "TrickChance":
                                            data.trickChance = BattleDataHelper.ToSingleArray(attr.Value);
                                            break;
                                        case "NoTrickChance":
                                            data.noTrickChange = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        case "TrickLength":
                                            data.trickLength = BattleDataHelper.ToSingle(attr.Value);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;
                            case "ClassicScore":
                                data.classicScore = BattleDataHelper.ToInt32(iter.InnerText);
                                // A ClassicScore above zero marks the battle as classic; zero or a
                                // negative value clears the flag.
                                data.isClassic = data.classicScore > 0;
                                break;
                            case "Opponent":
                                data.opponentLorvelinID = BattleDataHelper.ToString(iter.InnerText);
                                break;
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Only the exception message is logged; the stack trace is dropped.
            Debug.Log(e.Message);
        }
    }

    //--------------
    //DailySoloEvent
    private void LoadDailySoloEventInfoXML(string path)
    {
        // Same one-time guard as the battle loader.
        if(_dailySoloInfos.Count > 0)
            return;
        
        string xmldata = null;
        
        if(xmldata == null)
        {
            var text = Resources.Load<TextAsset>(path);
            ParseDailySoloEventInfoXML(text.text);
        }
        else
        {
            ParseDailySoloEventInfoXML(xmldata);
        }
    }
    
    /// <summary>
    /// Builds one DailySoloTemplateInfo per SoloConfig/SoloInfo element, keyed by its SoloID
    /// attribute, using the same catch-and-log handling as the battle parser.
    /// </summary>
    private void ParseDailySoloEventInfoXML(string xmldata)
    {
        try
        {
            using (StringReader reader = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(reader);

                XmlNodeList statusNodeList = doc.SelectNodes("SoloConfig/SoloInfo");
                DailySoloTemplateInfo info = null;
                for (int i = 0; i < statusNodeList.Count; i++)
                {
                    info = new DailySoloTemplateInfo();

                    XmlNode infoNode = statusNodeList[i];
                    int id = BattleDataHelper.ToInt32(infoNode.Attributes["SoloID"].Value);
                    info.id = id;

                    // Stored before its children are read; a repeated SoloID replaces the earlier
                    // entry.
                    _dailySoloInfos[info.id] = info;

                    foreach (XmlNode iter in infoNode.ChildNodes)
                    {
                        switch (iter.Name)
                        {
                            case "EventID":
                                info.eventId = iter.InnerText;
                                break;
                            case "BattleID":
                                // A BattleID that is not a number leaves battleId at 0, because
                                // TryParse writes zero on failure and does not throw.
                                int.TryParse(iter.InnerText, out info.battleId);
                                break;
                            case "DisplayName":
                                info.displayName = iter.InnerText;
                                break;
                            case "Description":
                                info.description = iter.InnerText;
                                break;

                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    private void LoadDailySoloEventRewardInfoXML(string path)
    {
        if(_dailySoloRewardInfos.Count > 0)
            return;
        
        string xmldata = null;
        
        if(xmldata == null)
        {
            var text = Resources.Load<TextAsset>(path);
            ParseDailySoloEventRewardInfoXML(text.text);
        }
        else
        {
            ParseDailySoloEventRewardInfoXML(xmldata);
        }
    }
    
    /// <summary>
    /// Each RewardInfo row describes one item. Rows are grouped first by ID and then by
    /// RankRangeMax, and afterwards every entry's ranks list is built from its group keys.
    /// </summary>
    private void ParseDailySoloEventRewardInfoXML(string xmldata)
    {
        try
        {
            using (StringReader reader = new StringReader(xmldata))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(reader);
                
                XmlNodeList nodeList = doc.SelectNodes("DailySoloReward/RewardInfo");
                for (int i = 0; i < nodeList.Count; ++i)
                {
                    XmlNode infoNode = nodeList[i];

                    int id = 0;
                    // infoNode["ID"] finds the first child element named ID. If that element is
                    // missing, the access throws and parsing stops. An ID that is not a number
                    // falls back to 0 without an error.
                    int.TryParse(infoNode["ID"].InnerText, out id);

                    DailySoloRewardTemplateInfo info = null;
                    // Rows that share an ID extend the same entry instead of replacing it.
                    if(false == _dailySoloRewardInfos.TryGetValue(id, out info))
                    {
                        info = new DailySoloRewardTemplateInfo();
                        info.id = id;

                        _dailySoloRewardInfos[info.id] = info;
                    }

                    // Unlike the ID, a RankRangeMax that is not a number makes int.Parse throw,
                    // which ends the parse through the catch.
                    int range = int.Parse(infoNode["RankRangeMax"].InnerText);
                    List<ItemInfo> data = null;
                    // Rows with the same ID and the same RankRangeMax append to one list, so a
                    // single rank band can award several items.
                    if(false == info.rewards.TryGetValue(range, out data))
                    {
                        data = new List<ItemInfo>();
                        info.rewards[range] = data;
                    }

                    ItemInfo item = new ItemInfo();
                    item.id = infoNode["ItemID"].InnerText;
                    item.count = int.Parse(infoNode["ItemNum"].InnerText);
                    // The item type is derived from the item ID string by ItemTypeUtilty.
                    item.type = ItemTypeUtilty.GetType(item.id);

                    // The Name element is optional; without it, item.name keeps whatever value the
                    // new ItemInfo starts with.
                    if(infoNode["Name"] != null)
                        item.name = infoNode["Name"].InnerText;

                    data.Add(item);

                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }

        // Runs after the try/catch, so ranks are built even when parsing stopped early, from the
        // rows stored so far. Example: rows for ID 1 with RankRangeMax 10, 3 and 10 give reward
        // keys 10 and 3, and ranks becomes [3, 10].
        foreach(var iter in _dailySoloRewardInfos)
        {
            DailySoloRewardTemplateInfo info = iter.Value;
            foreach(var item in info.rewards)
            {
                // ranks is not cleared here, so the load guard is what keeps keys from being added
                // twice.
                info.ranks.Add(item.Key);
            }

            // Sorting is required because TryGetDailSoloRewardItems walks the bands in ascending
            // order.
            info.ranks.Sort();
        }
    }

}
