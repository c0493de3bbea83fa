/*
 * Loads three XML configs, each through ResourceManager with a same-named Resources TextAsset as
 * fallback: power-up records keyed by ID and level, character records keyed by string ID, and a
 * map from string power IDs to integer power-up IDs. It then merges the current UserProfile into
 * those records as activation, level, equip and slot flags, after possibly auto-filling an empty
 * loadout. The parsers run in a fixed order and stop at the first failure; DataState reaches
 * READY_TO_SHOW only after all three parsed and the merge ran. Getters return new objects built
 * from the stored records, and SaveEquip writes a loadout back and merges again.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Collections.Generic;

public class LorvelinDataManager : MonoSingleton<LorvelinDataManager> {

    private const string lorvelinPropXmlPath     = "LorvelinCharacter";
    private const string lorvelinPowerXmlPath    = "LorvelinPowerup";
    private const string powerMap              = "PowerCharacter";
    public const string POWER_SPRITE_SET = "PowerIcon";
    private const string separator = ",";
    /// <summary>
    /// Size of the position buffer in ConvertToListInt: slot 0 holds -1, then one slot per comma
    /// and one for the string's end, so a list holds at most nine IDs; a tenth runs past the buffer
    /// and throws inside the character parser's try, which fails that load.
    /// </summary>
    private const int separatorMaxNum = 10;
    private const int _maxLevel = 5;


    //progress parsing progess
    public enum ELorvelinDataState
    {
        /// <summary>
        /// With the load started from Awake, DataState is LOADING only while LoadXml runs and then
        /// ends as READY_TO_SHOW or FAILED; UN_KNOWN is the value before Awake.
        /// </summary>
        UN_KNOWN = 0,
        LOADING,
        FAILED,
        READY_TO_SHOW,
    }

    private ELorvelinDataState dataState = ELorvelinDataState.UN_KNOWN;
    public ELorvelinDataState DataState { get { return dataState; } }
    [SerializeField]
    public Dictionary<string, LorvelinCharacterProperty> lorvelinCharacterDictionary{ get; set; }
    public Dictionary<string, int> lorvelinPowerDictionary { get; set; }
    /// <summary>
    /// One record per (ID, level) pair, and lookups rebuild the key from an ID and a level. The
    /// next property holds only the level-1 record of each ID, keyed by that ID, which
    /// GetAllSkillSet lists.
    /// </summary>
    public Dictionary<Skill_ID_Level, LorvelinSkillProperty> lorvelinPowerUpDictionary { get; set; }
    //update when power level up
    public Dictionary<int, LorvelinSkillProperty> collectionPowerDic { get; set; }
    /// <summary>
    /// Keyed by the same string power IDs as lorvelinPowerDictionary; UpdateConfig sets the owned
    /// level on these records.
    /// </summary>
    public Dictionary<string, LorvelinPowerProperty> lorvelinPowerDictionaryForCollection;
    static Dictionary<string, int> dictionary0;
    static Dictionary<string, int> dictionary1;
    static Dictionary<string, int> dictionary2;
    static Dictionary<string, int> dictionary3;


    /// <summary>
    /// The dictionaries must exist before LoadXml runs, because the parsers Add into them.
    /// </summary>
    private void Awake()
    {
        lorvelinCharacterDictionary = new Dictionary<string, LorvelinCharacterProperty>();
        lorvelinPowerUpDictionary = new Dictionary<Skill_ID_Level, LorvelinSkillProperty>();
        lorvelinPowerDictionary = new Dictionary<string, int>();
        collectionPowerDic = new Dictionary<int, LorvelinSkillProperty>();
        lorvelinPowerDictionaryForCollection = new Dictionary<string, LorvelinPowerProperty>();
        // Unity runs a started coroutine up to its first yield straight away, and LoadXml yields
        // only at its end, so the whole load and merge finish inside Awake.
        StartCoroutine(LoadXml());
    }

    private void Start()
    {
    }


    //read all 3 config chart
    private IEnumerator LoadXml()
    {

        dataState = ELorvelinDataState.LOADING;
        bool isSuccess = false;

        // Load the Unit Configuration from xml file.
        string skillIDMapContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(powerMap, true);
        // A null result from ResourceManager falls back to the TextAsset of the same name under
        // Resources; the other two files are read the same way.
        if (skillIDMapContent == null)
        {
            skillIDMapContent = Resources.Load<TextAsset>(powerMap).text;
        }

        string lorvelinPropertyContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(lorvelinPropXmlPath, true);
        if (lorvelinPropertyContent == null)
        {
            lorvelinPropertyContent = Resources.Load<TextAsset>(lorvelinPropXmlPath).text;
        }

        string lorvelinSkillContent = MonoSingleton<ResourceManager>.instance.GetAssetDirectly<string>(lorvelinPowerXmlPath, true);
        if (lorvelinSkillContent == null)
        {
            lorvelinSkillContent = Resources.Load<TextAsset>(lorvelinPowerXmlPath).text;
        }

        // Each later parser runs only if every earlier one succeeded, so a failure leaves the
        // later dictionaries empty and skips UpdateConfig.
        isSuccess = ParsePowerUpConfig(lorvelinSkillContent);
        if(isSuccess)isSuccess = ParseCharacterConfig(lorvelinPropertyContent);
        if (isSuccess) isSuccess = ParsePowerConfig(skillIDMapContent);
        
        if(isSuccess)
        {
            // The merge reads all three dictionaries and the current profile, so it runs only
            // after a fully successful parse.
            UpdateConfig();
            dataState = ELorvelinDataState.READY_TO_SHOW;
            Debug.Log("LorvelinDataManager.cs:LoadXml()--> Lorvelin's data load successful");
        }
        else
        {
            dataState = ELorvelinDataState.FAILED;
            Debug.LogError("LorvelinDataManager.cs:LoadXml()--> Lorvelin's data load failed");
        }
        yield return 0;
    }

    private bool ParsePowerUpConfig(string content)
    {
        StringReader stringReader = null;

        try
        {
            stringReader = new StringReader(content);
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, DTDs or entities that the XML references externally are not
            // fetched.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stringReader);

            // The root element is taken to be the document's last top-level node, so it must come
            // after any declaration or comment; each of its children is one power-up record.
            XmlNode globalDefine = xmlDocument.LastChild;

            foreach (XmlNode skillSet in globalDefine.ChildNodes)
            {
                // Every child of the root must be an element that carries both ID and Level: a
                // missing attribute makes the indexer return null, so .Value throws and the whole
                // parse fails, while an empty attribute becomes -1 through ConvertToInt.
                LorvelinSkillProperty skillInfo = new LorvelinSkillProperty();

                // Read the attribute(s) of Skill element.
                skillInfo.id = ConvertToInt(skillSet.Attributes["ID"].Value);
                skillInfo.level = ConvertToInt(skillSet.Attributes["Level"].Value);


                foreach (XmlNode skillProperty in skillSet.ChildNodes)
                {
                    // Child elements with other names fall through the switch and are ignored; a
                    // repeated element overwrites the earlier value.
                    switch (skillProperty.Name)
                    {
                        case "CharacterID":
                            skillInfo.characterID = ConvertToString(skillProperty.InnerText);
                            break;
                        case "Name":
                            // The XML text is a localization key, and the record stores the text
                            // that LocalizationManager returns for it.
                            skillInfo.name = LocalizationManager.Get(ConvertToString(skillProperty.InnerText));
                            break;
                        case "Description":
                            skillInfo.description = LocalizationManager.Get(ConvertToString(skillProperty.InnerText));
                            break;
                        case "Selectable":
                            skillInfo.selectable = ConvertToInt(skillProperty.InnerText);
                            break;
                        case "Icon":
                            skillInfo.icon = ConvertToString(skillProperty.InnerText);
                            break;
                        case "ArtAsset":
                            skillInfo.castVFX = ConvertToString(skillProperty.InnerText);
                            break;
                        case "LevelUpGold":
                            skillInfo.levelUpGold = ConvertToInt(skillProperty.InnerText);
                            break;
                        case "LevelUpCard":
                            skillInfo.levelUpCard = ConvertToInt(skillProperty.InnerText);
                            break;
                        case "InitialState":
                            skillInfo.initialSkillState = ConvertToESkillState(skillProperty.InnerText);
                            break;
                        case "Cooldown":
                            skillInfo.cooldown = ConvertToFloat(skillProperty.InnerText);
                            break;
                        case "Block":
                            skillInfo.block = ConvertToFloat(skillProperty.InnerText);
                            break;
                        case "CastDuration":
                            skillInfo.castDuration = ConvertToFloat(skillProperty.InnerText);
                            break;
                        case "CastCooldown":
                            skillInfo.castCooldown = ConvertToFloat(skillProperty.InnerText);
                            break;
                        case "CastNumber":
                            skillInfo.castNumber = ConvertToInt(skillProperty.InnerText);
                            break;
                        case "BuffDuration":
                            skillInfo.buffDuration = ConvertToFloat(skillProperty.InnerText);
                            break;
                        case "PowerParameterOne":
                            // Split on commas without trimming, so "1, 2" yields "1" and " 2";
                            // empty text yields a one-element array that holds an empty string.
                            skillInfo.powerParameters = ConvertToString(skillProperty.InnerText).Split(',');
                            break;
                        case "PowerParameterName":
                            skillInfo.powerParameterNames = ConvertToString(skillProperty.InnerText).Split(',');
                            break;
                    }//switch
                }//foreach
                //set type
                skillInfo.skillType = ConvertToESkillType(skillInfo.selectable);

                //set id level key;
                Skill_ID_Level key = new Skill_ID_Level(skillInfo.id, skillInfo.level);
                lorvelinPowerUpDictionary.Add(key,skillInfo);
                //add new card of collection
                if (skillInfo.level == 1)
                {
                    // Only level-1 records enter the collection map; a second level-1 record with
                    // the same ID makes Add throw, which fails the parse.
                    collectionPowerDic.Add(skillInfo.id,skillInfo);
                }
            }//foreach

                return true;
        }
        catch (System.Exception e)
        {
            // Returns false without clearing, so records added before the failing element stay in
            // both dictionaries; LoadXml then skips the other parsers and sets FAILED.
            Debug.LogWarning("Failed reading Unit xml file content while parse skill's data." + e);
            return false;
        }

    }

    private bool ParseCharacterConfig(string content)
    {
        
        StringReader stringReader = null;

        try
        {
            stringReader = new StringReader(content);
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stringReader);
            XmlNode globalDefine = xmlDocument.LastChild;
            
            foreach (XmlNode characterSet in globalDefine.ChildNodes)
            {

                // Character IDs stay strings, must be unique, and are matched against profile
                // entries in UpdateConfig and AutoEquip.
                LorvelinCharacterProperty characterInfo = new LorvelinCharacterProperty();

                // Read the attribute(s) of Character element.
                characterInfo.id = ConvertToString(characterSet.Attributes["ID"].Value);

                foreach (XmlNode characterProperty in characterSet.ChildNodes)
                {
                    switch (characterProperty.Name)
                    {
                        case "Name":
                            characterInfo.name = LocalizationManager.Get(ConvertToString(characterProperty.InnerText));
                            break;
                        case "Description":
                            characterInfo.description = LocalizationManager.Get(ConvertToString(characterProperty.InnerText));
                            break;
                        case "Icon":
                            characterInfo.icon = ConvertToString(characterProperty.InnerText);
                            break;
                        case "ArtAsset":
                            characterInfo.artAsset = ConvertToString(characterProperty.InnerText);
                            break;
                        case "UniSklt":
                            characterInfo.uniSklt = ConvertToString(characterProperty.InnerText);
                            break;
                        case "PowerUpID":
                            // ownSkillID takes every comma-separated ID, while powerUpID takes
                            // the first of them, or -1 when there is none.
                            characterInfo.ownSkillID = ConvertToListInt(characterProperty.InnerText);
                            characterInfo.powerUpID = characterInfo.ownSkillID.Count > 0 ? characterInfo.ownSkillID[0] : -1;
                            break;
                    }//switch
                }//foreach
                // A duplicate character ID makes Add throw; the catch below then empties the
                // dictionary, so a failed load leaves no partial character records.
                lorvelinCharacterDictionary.Add(characterInfo.id, characterInfo);


            }//foreach
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Failed reading LorvelinCharacter.xml file. Exception: " + e);
            lorvelinCharacterDictionary.Clear();
            return false;
        }
    }

    private bool ParsePowerConfig(string content)
    {

        StringReader stringReader = null;

        try
        {
            stringReader = new StringReader(content);
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stringReader);
            XmlNode globalDefine = xmlDocument.LastChild;

            foreach (XmlNode powerSet in globalDefine.ChildNodes)
            {
                // Each record maps a string power ID to an integer power-up ID, and the integer is
                // what the power-up records and the equip map use.
                string powerStringID = ConvertToString(powerSet.Attributes["ID"].Value);
                // Stays 0 when the record has no PowerUpID element; an empty element gives -1.
                int powerIntID = 0;
                LorvelinPowerProperty powerCollection = new LorvelinPowerProperty();
                powerCollection.id = powerStringID;

                foreach (XmlNode powerProperty in powerSet.ChildNodes)
                {
                    switch (powerProperty.Name)
                    {

                        case "PowerUpID":
                            powerIntID = ConvertToInt(powerProperty.InnerText);
                            powerCollection.powerUpID = powerIntID;
                            break;
                        default:
                            break;
                    }//switch
                }//foreach

                // Both maps use the string ID as key, so a duplicate ID throws on the first Add
                // and fails the parse.
                lorvelinPowerDictionaryForCollection.Add(powerStringID,powerCollection);
                lorvelinPowerDictionary.Add(powerStringID, powerIntID);

            }//foreach

            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Failed reading LorvelinCharacter.xml file. Exception: " + e);
            lorvelinCharacterDictionary.Clear();
            return false;
        }

    }

    //update  game data from userprofile
    public void UpdateConfig()
    {

         // The merge takes four steps: AutoEquip may fill the profile's empty loadout, every
         // power-up record's activation and equip flags are cleared, and then owned characters and
         // owned powers mark their records. Only power-up records are cleared first; character
         // flags and collection levels are only ever set here, never reset. The profile is read
         // from UserProfile.current on each call.
         Dictionary<string, LorvelinInfo> playerCharacterConfig   = UserProfile.current.gameInfo.lorvelinInfos;
         Dictionary<string, PowerInfo>  playerPowerConfig       = UserProfile.current.gameInfo.powerInfos;
         PowerEquipedInfo playerEquipConfig                     = UserProfile.current.gameInfo.powerEquipedInfos;


        LorvelinCharacterProperty lorvelinCharacter = new LorvelinCharacterProperty();
        LorvelinSkillProperty lorvelinSkill= new LorvelinSkillProperty();


        // Runs before the passes below, so a loadout it creates is applied in this same call.
        AutoEquip(playerCharacterConfig, playerPowerConfig, playerEquipConfig);

        //reset all lorvelin power status
        foreach (LorvelinSkillProperty dp in lorvelinPowerUpDictionary.Values)
        {
            // Activation and equip state are reset; the loops below re-apply what the profile owns.
            if(dp.isActivated)
            {
                dp.isActivated = false;
            }
            dp.isEquiped = false;
          
        }


        foreach (LorvelinInfo info in playerCharacterConfig.Values)
        {
            //if lorvelin exists
            if (lorvelinCharacterDictionary.TryGetValue(info.id, out lorvelinCharacter))
            {
                lorvelinCharacter.isActivated = true;
                // The profile level also picks which power-up records the character activates: at
                // level 3 with own skills 7 and 8, the records (7, 3) and (8, 3) are marked, and
                // profile characters with no config record are skipped.
                lorvelinCharacter.level = info.level;
                // True only for the profile's equipped character; its own skills then take this
                // equip state with slot -1.
                lorvelinCharacter.isEquiped = playerEquipConfig.lorvelin == info.id ? true : false;
                //load equiped skill of lorvelin
                foreach (int skillID in lorvelinCharacter.ownSkillID)
                {
                    Skill_ID_Level skillIDAndLevel = new Skill_ID_Level(skillID, info.level);
                    if (lorvelinPowerUpDictionary.TryGetValue(skillIDAndLevel, out lorvelinSkill)) 
                    {
                        lorvelinSkill.isActivated = true;
                        //equip if lorvelin equiped
                        lorvelinSkill.isEquiped = lorvelinCharacter.isEquiped?true:false;
                        //default slot not to use
                        lorvelinSkill.equipedSlot = -1;
                    }
                    
                }
            }
        }


        // Runs after the character pass, so when an owned power maps to a record that the
        // character pass also marked, the equip state and slot set here win.
        foreach (PowerInfo info in playerPowerConfig.Values)
        {
            //transfer string id to int id;
            int intID = 0;
            // The profile stores string power IDs and the map turns them into integer IDs; a power
            // missing from the map is skipped entirely, including the collection update.
            if (lorvelinPowerDictionary.TryGetValue(info.id, out intID))
            {
                //create key to find the lorvelinSkill.
                Skill_ID_Level skillIDAndLevel = new Skill_ID_Level(intID, info.level);
                if (lorvelinPowerUpDictionary.TryGetValue(skillIDAndLevel, out lorvelinSkill))
                {
                    lorvelinSkill.isActivated = true;
                    //check power whether it is equiped of not
                    int equipedSlot = 0;
                    // The equip map is keyed by integer power ID and holds the slot; an ID absent
                    // from it leaves the power unequipped with slot -1.
                    if (playerEquipConfig.powers.TryGetValue(intID,out equipedSlot))
                    {
                        lorvelinSkill.isEquiped = true;
                        lorvelinSkill.equipedSlot = equipedSlot;
                    }
                    else
                    {
                        lorvelinSkill.isEquiped = false;
                        lorvelinSkill.equipedSlot = -1;
                    }
                    
                }
                // The collection record gets the owned level whether or not a power-up record
                // exists for that level.
                LorvelinPowerProperty powerCollection = new LorvelinPowerProperty();
                //update collection page
                if (lorvelinPowerDictionaryForCollection.TryGetValue(info.id, out powerCollection))
                {
                    powerCollection.level = info.level;
                }
            }
        }
    }


    //update game data and change dataset state
    public void UpdateLorvelinData()
    {
        // Re-merges the profile into the records already parsed, without reading any XML again.
        dataState = ELorvelinDataState.LOADING;
        UpdateConfig();
        dataState = ELorvelinDataState.READY_TO_SHOW;
    }

    //init equip info by first time
    private void AutoEquip(Dictionary<string, LorvelinInfo> playerCharacterConfig, Dictionary<string, PowerInfo> playerPowerConfig, PowerEquipedInfo powerEquipedInfos)
    {
        // Three stages each clear their own profile flag only when their conditions held, so a
        // stage skipped for lack of owned characters or powers is tried again on a later
        // UpdateConfig.
        LorvelinCharacterProperty lorvelinCharacter = new LorvelinCharacterProperty();
        LorvelinSkillProperty lorvelinSkill      = new LorvelinSkillProperty();
      

        //first time to login and no lorvelin equiped
        if (powerEquipedInfos.isFirstLorvelin && playerCharacterConfig.Count >=1 && powerEquipedInfos.lorvelin == string.Empty)
        {
            //take first lorvelin to equip
            foreach (string lorvelinID in playerCharacterConfig.Keys)
            {
                // Only the first key the profile's dictionary enumerates is used: it is stored as
                // the equipped character even when the config has no record for it, and that
                // character's own skill IDs are added with slot -1 only when it has one.
                powerEquipedInfos.lorvelin = lorvelinID;
                if (lorvelinCharacterDictionary.TryGetValue(lorvelinID, out lorvelinCharacter))
                {
                    foreach (int skillID  in lorvelinCharacter.ownSkillID)
                    {
                        powerEquipedInfos.powers.Add(skillID, -1);
                    }
                }
                break;
            }
            powerEquipedInfos.isFirstLorvelin = false;
        }
        //get first power to equip
        if (powerEquipedInfos.isFirstPower && playerPowerConfig.Count >= 1 && powerEquipedInfos.powers.Count<2)
        {
            int intID = 0;
            int powerType =0;
            //check current power type
            foreach (int tempType in powerEquipedInfos.powers.Values)
            {
                // The new power's slot is the opposite of the last slot other than -1 in the map:
                // (slot + 1) % 2 turns slot 0 into 1 and slot 1 into 0, and with no such slot it
                // stays 0.
                if (tempType == -1) continue;
                powerType = tempType + 1;
                powerType = powerType % 2;
            }
            // Adds the first owned power, in the profile's enumeration order, whose ID maps to an
            // integer not yet in the equip map; when none qualifies nothing is added, but the flag
            // is still cleared.
            foreach (string stringID in playerPowerConfig.Keys)
            {
                if (lorvelinPowerDictionary.TryGetValue(stringID, out intID))
                {
                    if (powerEquipedInfos.powers.ContainsKey(intID))
                    { continue; }
                    powerEquipedInfos.powers.Add(intID,powerType);
                    break;
                }
            }
            powerEquipedInfos.isFirstPower = false;
        }
        //second time for getting first power
        if (powerEquipedInfos.isSecondPower && playerPowerConfig.Count >= 2 && powerEquipedInfos.powers.Count < 3)
        {
            // Same selection under a second flag, at least two owned powers and fewer than three
            // entries. In one call, the character stage can add a skill with slot -1 and the
            // first-power stage power A with slot 0; this stage then sees slot 0 last, so power B
            // gets slot 1.
            int intID = 0;
            int powerType = 0;
            foreach (int tempType in powerEquipedInfos.powers.Values)
            {
                if (tempType == -1) continue;
                powerType = tempType + 1;
                powerType = powerType % 2;
            }
            foreach (string stringID in playerPowerConfig.Keys)
            {
                if (lorvelinPowerDictionary.TryGetValue(stringID, out intID))
                {
                    if (powerEquipedInfos.powers.ContainsKey(intID))
                    { continue;  }
                    powerEquipedInfos.powers.Add(intID,powerType);
                    break;
                }
            }
            powerEquipedInfos.isSecondPower = false;
        }
    }

    /// <summary>
    /// Empty text becomes -1; other text goes through Convert.ToInt32, which throws on non-numeric
    /// input and so fails the parse that called it.
    /// </summary>
    private int ConvertToInt(string value)
    {
        int result = -1;
        if (value != string.Empty)
        {
            result = System.Convert.ToInt32(value);
        }
        return result;
    }

    private float ConvertToFloat(string value)
    {
        // Parsed with the invariant culture, so "1.5" reads as one and a half whatever the device
        // locale; empty text becomes -1.
        float result = -1f;
        if (value != string.Empty)
        {
            result = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }
        return result;
    }

    private bool ConvertToBool(string value)
    {
        // Only text that trims to exactly "1" is true; empty text, "0", "true" and anything else
        // are false.
        bool result = false;
        if (value != string.Empty )
        {
            if(value.Trim() == "1")
            {
                result = true;
            }
        }
        return result;
    }

    //convert the value in xml to list
    private List<int>ConvertToListInt(string value)
    {
        // Splits a comma list of integers by recording comma positions. For "12,7,30" the buffer
        // holds -1, 2, 4 and then the length 7, and each value runs from one mark plus one up to
        // the next mark: "12", "7", "30". Empty text gives an empty list, while an empty piece, as
        // in "1,,2", makes int.Parse throw.
        int  checker        = 0;
        int  arrayIndex     = 0;
        List<int> temp      = new List<int>();
        int [] arrayOfStr   = new int[separatorMaxNum];

        //if no ownSkill return
        if (value == string.Empty)
        {
            return temp;
        }
        //set every checker to -1
        for(int i = 0; i< separatorMaxNum; i++)
        {
            arrayOfStr[i] = -1;
        }
        //checke whether there is , in string;
        while(checker != -1 )
        {
            // IndexOf resumes one past the last comma found, and the loop ends when it returns -1.
            checker =  value.IndexOf(separator,checker);
            if (checker != -1) {
                arrayIndex++;
                arrayOfStr[arrayIndex] = checker;
                checker++;
            }
        }
        //sum of skill num
        arrayIndex++;
        // The string's end closes the last piece, and arrayIndex becomes the number of pieces, one
        // more than the comma count.
        arrayOfStr[arrayIndex] = value.Length;
        
        
        //convert string into int
        for (int i = 0; i < arrayIndex; i++)
        {
            temp.Add(int.Parse(value.Substring(arrayOfStr[i] + 1, arrayOfStr[i+1] - arrayOfStr[i] - 1)));
        }
        return temp;
    }

    private string ConvertToString(string value)
    {
        string result = string.Empty;
        if (value != string.Empty) 
        {
            result = value;
        }
        return result;
    }

    private LorvelinSkill.ESkillState ConvertToESkillState(string value)
    {
        // Matches the four names exactly and case-sensitively; empty or any other text gives
        // CHAOS.
        LorvelinSkill.ESkillState result = LorvelinSkill.ESkillState.CHAOS;
        if (value != string.Empty)
        {
            switch (value)
            {
                case "COOLING":
                    result = LorvelinSkill.ESkillState.COOLING;
                    break;
                case "WAITING":
                    result = LorvelinSkill.ESkillState.WAITING;
                    break;
                case "BLOCKING":
                    result = LorvelinSkill.ESkillState.BLOCKING;
                    break;
                case "CASTING":
                    result = LorvelinSkill.ESkillState.CASTING;
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Selectable 0 gives ACTIVE and 1 gives PASSIVE; anything else, including the -1 from a
    /// missing Selectable element, gives NULL_TYPE.
    /// </summary>
    private LorvelinSkill.ESkillType ConvertToESkillType(int selectable)
    {
        LorvelinSkill.ESkillType result = LorvelinSkill.ESkillType.NULL_TYPE;
        if (selectable == 0)
        {
            result = LorvelinSkill.ESkillType.ACTIVE;
        }
        else if (selectable == 1)
        {
            result = LorvelinSkill.ESkillType.PASSIVE;
        }
        return result;
    }

    //set up the skill and lorvelin in battle
    public List<LorvelinInBattleSet> GetEquiped()
    {
        // Builds at most one set: the first equipped character in enumeration order plus the ID
        // and slot of every equipped power-up record. Equipped powers are gathered even without an
        // equipped character, but then an empty list is returned.
        bool existLorvelin        = false;
        List<LorvelinInBattleSet> tempList
                                = new List<LorvelinInBattleSet>();
        LorvelinInBattleSet tempLorvelinInBattle
                                = new LorvelinInBattleSet();
        //find lorvelin equiped
        foreach (LorvelinCharacterProperty dp in lorvelinCharacterDictionary.Values)
        {
            if(dp.isEquiped)
            {
                existLorvelin = true;
                tempLorvelinInBattle.lorvelinID = dp.id;
                break;
            }
        }
        // find equiped skill
        foreach (LorvelinSkillProperty dp in lorvelinPowerUpDictionary.Values)
        {
            if (dp.isEquiped)
            {
                tempLorvelinInBattle.skillIdSlotDic.Add(dp.id, dp.equipedSlot);
            }
        }

        if (existLorvelin)
        {
            tempList.Add(tempLorvelinInBattle);
        }

        return tempList;

    }

    //get specific lorvelin property
    public LorvelinCharacterProperty GetCharacterProperty(string lorvelinID)
    {
        // Returns a new property built from the stored record, or null for an unknown ID; a null
        // ID makes TryGetValue throw.
        LorvelinCharacterProperty tempDC = new LorvelinCharacterProperty();
        if (lorvelinCharacterDictionary.TryGetValue(lorvelinID, out tempDC))
        {
            LorvelinCharacterProperty retProperty = new LorvelinCharacterProperty(tempDC);
            return retProperty;
        }
        return null;
    }

    // get current activated lorvelin set
    public List<LorvelinCharacterSet> GetActivatedCharacter()
    {
        // One wrapper per character that UpdateConfig marked as owned; GetAllCharacterSet below
        // does the same without the filter.
        List<LorvelinCharacterSet> retList = new List<LorvelinCharacterSet>();

        foreach (LorvelinCharacterProperty dp in lorvelinCharacterDictionary.Values)
        {

            if (dp.isActivated)
            {
                LorvelinCharacterSet tempDC = new LorvelinCharacterSet(dp);
                retList.Add(tempDC);
            }
        }
        return retList;
    }

    public List<LorvelinCharacterSet> GetAllCharacterSet()
    {
        List<LorvelinCharacterSet> retList = new List<LorvelinCharacterSet>();

        foreach (LorvelinCharacterProperty dp in lorvelinCharacterDictionary.Values)
        {
            LorvelinCharacterSet tempDC = new LorvelinCharacterSet(dp);
            retList.Add(tempDC);
            
        }
        return retList;
    }

    //get specific skill
    public LorvelinSkillProperty GetSkillProperty(int skillID , int level)
    {
        // Looks up the record for this exact level; a level with no record gives null.
        LorvelinSkillProperty tempDS = new LorvelinSkillProperty();
        //create the key of dictionary.
        Skill_ID_Level keyMaker = new Skill_ID_Level(skillID, level);
        if (lorvelinPowerUpDictionary.TryGetValue(keyMaker, out tempDS))
        {
            LorvelinSkillProperty retProperty = new LorvelinSkillProperty(tempDS);
            return retProperty;
        }
        return null;
    }

    //get current activated skill set
    public List<LorvelinSkillSet> GetActivatedSkillProperty()
    {
        List<LorvelinSkillSet> retList = new List<LorvelinSkillSet>();
        foreach (LorvelinSkillProperty dp in lorvelinPowerUpDictionary.Values)
        {
            if (dp.isActivated)
            {
                LorvelinSkillSet tempDS = new LorvelinSkillSet(dp);
                retList.Add(tempDS);
            }
        }
        return retList;
    }

    public List<LorvelinSkillSet> GetAllSkillSet()
    {
        List<LorvelinSkillSet> retList = new List<LorvelinSkillSet>();
        // Lists the level-1 record of each power-up ID, so the collection shows one entry per
        // power whatever level is owned.
        foreach (KeyValuePair<int, LorvelinSkillProperty> kb in collectionPowerDic)
        {
            LorvelinSkillSet tempDS = new LorvelinSkillSet(kb.Value);
            retList.Add(tempDS);
        }
        return retList;
    }

    //get skill id for specific int id.
    public string GetStringSkillID(int powerID)
    {
        // A linear reverse lookup over the map: if several string IDs share one integer ID, the
        // first one enumerated is returned, and empty when none matches.
        foreach (KeyValuePair<string, int> kb in lorvelinPowerDictionary)
        {
            if(kb.Value == powerID)
            {
                return kb.Key;
            }
        }
        return string.Empty;
    }

    public List<ThemeSet> GetAllThemeSet()
    {
        
        List<ThemeSet> retList = new List<ThemeSet>();
        // Builds nine entries numbered 1 to 9, each constructed with 0 as its second argument.
        for(int i=0;i<9;i++)
        {
            ThemeSet temp = new ThemeSet(i+1,0);
            retList.Add(temp);
        }

        Dictionary<string, SymbolInfo> symbolCollection = UserProfile.current.gameInfo.symbolInfos;
        foreach (KeyValuePair<string, SymbolInfo> kb in symbolCollection)
        {
            Debug.Log(kb);
        }


        return retList;
    }

    public void SaveEquip(List<LorvelinInBattleSet> lorvelinInBattleSetList)
    {
        // Each set overwrites the equipped character and clears the powers before copying in its
        // ID-to-slot pairs, so only the last set in the list takes effect; an empty list leaves
        // the profile's loadout as it was. Either way UpdateConfig then merges again.
        PowerEquipedInfo powerEquipInfo = UserProfile.current.gameInfo.powerEquipedInfos;

        if (lorvelinInBattleSetList.Count > 0)
        {
            foreach (LorvelinInBattleSet temp in lorvelinInBattleSetList)
            {
                powerEquipInfo.lorvelin = temp.lorvelinID;
                powerEquipInfo.powers.Clear();
                foreach (KeyValuePair<int,int> kb in temp.skillIdSlotDic)
                {
                    powerEquipInfo.powers.Add(kb.Key, kb.Value);
                }

            }
        }
        //update database
        UpdateConfig();
    }

}
