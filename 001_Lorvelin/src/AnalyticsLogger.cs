/*
 * Sends game analytics to Amplitude. Most events start from a copy of a shared header dictionary
 * of user and device fields, which the Setup methods fill in, and then add their own fields. One
 * dictionary, keyed by three strings, holds start timestamps for matches, shop sessions, screens,
 * tutorial steps, application pauses and generic timings. The matching stop call or next call
 * looks up that timestamp, computes the elapsed whole seconds, and then removes or overwrites the
 * entry. Unity's Awake, Start and pause callbacks drive the boot and resume events, and Awake also
 * starts a background download of exchange rates that GetUSDPrice later reads from disk.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using Lorvelin;
using Lorvelin.Logs;
using Lorvelin.Net.PlayFabImpl;

/// <summary>
/// Only one instance survives: Awake destroys any copy that is not the singleton instance before it
/// initializes anything.
/// </summary>
public class AnalyticsLogger : MonoSingleton<AnalyticsLogger>
{
    public enum ELaunchMethod { BOOT, RESUME, NOTIFICATION}
    /// <summary>
    /// Events report these values as lowercase names, so SLEEP_MODE_IDLE becomes "sleep_mode_idle".
    /// Within this class, only NA, MINIMIZE and SLEEP_MODE_IDLE are ever assigned.
    /// </summary>
    public enum EPauseType { NA, MINIMIZE, PAUSE_BUTTON, SLEEP_MODE_IDLE, SLEEP_MODE_BUTTON }
    /// <summary>
    /// Holds the last state passed to OnApplicationPause, so that only a change from running to
    /// paused, or back, triggers any work.
    /// </summary>
    private bool isPaused = false;
    /// <summary>
    /// Updated by OnApplicationFocus and read at the moment of pausing to choose the pause reason.
    /// </summary>
    private bool isFocused = true;
    /// <summary>
    /// Set when the app pauses, reported in the resume app_boot event, and then reset to NA.
    /// </summary>
    private EPauseType lastPauseReason = EPauseType.NA;

    /// <summary>
    /// Screen events send these names lowercased as screen_previous and screen_current.
    /// </summary>
    public enum EScreenType
    {
        NA,
        LOGIN_SCENE,
        MAIN_MENU,
        DIALOG_LOGIN_REWARD,
        DIALOG_EDIT_PLAYER,
        STORY,
        DIALOG_STORY_PRE_BATTLE,
        STORY_FRIEND_LEADERBOARD,
        STORY_EQUIP_LORVELIN,
        STORY_EQUIP_POWER,
        LEVEL_SCENE,
        DIALOG_PVE_WIN,
        DIALOG_PVE_LOSE,
        DUEL,
        DUEL_FRIEND_LIST,
        DIALOG_DUEL_START_CHALLENGE,
        DIALOG_DUEL_ACCEPT_CHALLENGE,
        DIALOG_DUEL_WIN,
        DIALOG_DUEL_LOSE,
        DIALOG_DUEL_UNKNOWN,
        DIALOG_DUEL_DRAW,
        DUEL_LEADERBOARD,
        EVENT,
        EVENT_INFO,
        EVENT_LEADERBOARD,
        DIALOG_EVENT_PRE_BATTLE,
        DIALOG_EVENT_RESULT,
        FRIEND,
        COLLECTION_LORVELIN,
        COLLECTION_POWER,
        DIALOG_LORVELIN_UPGRADE,
        DIALOG_POWER_UPGRADE,
        SHOP,
        SHOP_ITEM_DETAIL,
        DIALOG_BUY_ENERGY,
        OPEN_TREASURE_BOX,
        DIALOG_BUY_BOX,
        DIALOG_BUY_GOLD,
        DIALOG_BUY_GEM,
        CREDITS,
        RATE_POPUP_1,
        RATE_POPUP_2,
        FEEDBACK_POPUP,
        APP_STORE_PAGE,
        HELPSHIFT_FEEDBACK,
    }

    /// <summary>
    /// Sent lowercased as screen_previous_nav_action; the boot screen event uses BOOT_GAME.
    /// </summary>
    public enum ENavActionType
    {
        NA,
        BOOT_GAME,
        CLICK_BACK,
        CLOSE_DIALOG,
        CLICK_CURRENCY,
        CLICK_BUTTON,
        GAME_ENDS,
        WATCH_VIDEO_COMPLETE,
        PURCHASE_COMPLETE,
        TUTORIAL,
        CLICK_RATE_YES_BUTTON,
        CLICK_RATE_NO_BUTTON,
        CLICK_FEEDBACK_YES_BUTTON,
        CLICK_FEEDBACK_NO_BUTTON,
    }

    public enum ELaunchMatchMethod
    {
        PVE_MAP_SELECT,
        RETRY_MISSION,
        MATCH_MAKING,
        FRIEND_LIST,
        PREVIOUS_MAP,
        DAILY_SOLO,
    }

    /// <summary>
    /// These are bit flags, so TRICK can be combined with one base mode. GetMatchModeByBattleData
    /// sets at most one base bit and then adds TRICK. For a combined value, ToString gives
    /// "CLASSIC, TRICK", which the match events log as "classic, trick".
    /// </summary>
    [System.Flags]
    public enum EMatchMode
    {
        NA = 0,
        CLASSIC = 1 << 0,
        TIME_CHALLENGE = 1 << 1,
        TIME_SURVIVAL = 1 << 2,
        STEP_BY_STEP = 1 << 3,
        TRICK = 1 << 4,
    }

    public enum EEndMatchReason
    {
        WIN,
        LOSE,
        QUIT,
    }

    public enum EContext
    {
        REWARD_WELCOME,
        REWARD_WELCOMEBACK,
        REWARD_ENDMATCH,
        SHOP,
        LEVEL_UP,
    }

    public enum EMilestoneType
    {
        PLAYER_LEVEL,
        POWER_LEVEL,
        LEAGUE,
        CHAPTER,
    }

    /// <summary>
    /// The one-argument LogScreen uses this as the previous screen, and each screen event
    /// overwrites it.
    /// </summary>
    public EScreenType lastScreenType { get; private set; }
    /// <summary>
    /// Set by LogMatchStartEvent to the id it was given.
    /// </summary>
    public string lastMatchSessionId { get; private set; }
    /// <summary>
    /// Set by LogShopStartEvent to the id it was given.
    /// </summary>
    public string lastShopSessionId { get; private set; }
    /// <summary>
    /// Reset to false when a shop session starts, set to true by a fully confirmed
    /// LogShopItemFocus, and reported as did_purchase in shop_stop.
    /// </summary>
    public bool hasPurchased { get; private set; }

    /// <summary>
    /// Incremented before each screen event is built, so the boot screen event from Start reports
    /// screen_count 1.
    /// </summary>
    public long totalScreenCount { get; private set; }

    /// <summary>
    /// Copied into amplitude.logging once, in InitAmplitude during Awake; changing it later has no
    /// effect on the running instance.
    /// </summary>
    public bool AmplitudeEnabled = true;
    [SerializeField]
    private string amplitudeKey = string.Empty;

    /// <summary>
    /// Maps (category, action, label) to a start time in seconds. Pause, shop "Start" and generic
    /// timing entries store Time.realtimeSinceStartup, while match, screen, shop "StartAT" and
    /// tutorial entries store Time.unscaledTime. Each reader subtracts using the same clock its
    /// entry was stored with. System.Tuple compares by value, so a freshly built key with the same
    /// three strings finds the same entry.
    /// </summary>
    private Dictionary<Tuple<string, string, string>, float> timingDict = new Dictionary<Tuple<string, string, string>, float>();
    /// <summary>
    /// Each event copies this dictionary when it is logged, so Setup calls only affect events
    /// logged after them.
    /// </summary>
    private Dictionary<string, object> headerProperties = new Dictionary<string, object>();

    /// <summary>
    /// Only the surviving singleton initializes Amplitude and starts the rate download; a duplicate
    /// returns straight after Destroy.
    /// </summary>
    private void Awake()
    {
        if(instance != this)
        {
            Destroy(gameObject);
            return;
        }

        InitAmplitude();
        DownloadUSDRate();

        // Keeps the logger alive across scene loads, so the timestamps in timingDict survive scene
        // changes.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Runs in this order: the cold boot event with 0 seconds paused, an initialization marker sent
    /// through LogEvent, and then the first screen event. The first screen event goes from NA to
    /// LOGIN_SCENE and starts the screen timer.
    /// </summary>
    private void Start()
    {
        LogAppBootEvent(ELaunchMethod.BOOT, EPauseType.NA, 0);
        LogEvent("AnalyticsLogger", "Initialize", "Amplitude", 0);
        LogScreen(EScreenType.NA, EScreenType.LOGIN_SCENE, ENavActionType.BOOT_GAME);
    }

    private void OnApplicationFocus(bool focusState)
    {
        isFocused = focusState;
    }

    /// <summary>
    /// Acts only on transitions measured against isPaused, so repeated callbacks with the same
    /// state do nothing apart from reassigning the flag.
    /// </summary>
    private void OnApplicationPause(bool pauseState)
    {
        // On resume, finds the stored pause time and reports the whole seconds spent paused. For
        // example, paused at 120.4 and resumed at 185.9 gives 65.5, which becomes 65.
        if (isPaused && !pauseState)
        {
            // Resume
            Tuple<string, string, string> removeKey = null;
            // The key is removed after the loop, because removing an entry from a Dictionary while
            // enumerating it throws.
            foreach(var kvp in timingDict)
            {
                if(kvp.Key.Item1 == "Application" && kvp.Key.Item2 == "OnPause")
                {
                    removeKey = kvp.Key;
                    LogAppBootEvent(ELaunchMethod.RESUME, lastPauseReason, (long)(Time.realtimeSinceStartup - kvp.Value));
                    lastPauseReason = EPauseType.NA;
                    break;
                }
            }

            if(removeKey != null)
            {
                timingDict.Remove(removeKey);
            }
        }
        else if (!isPaused && pauseState)
        {
            // Pause
            if(isFocused)
            {
                // The app being still focused at pause time maps to SLEEP_MODE_IDLE, and having
                // already lost focus maps to MINIMIZE.
                lastPauseReason = EPauseType.SLEEP_MODE_IDLE;
            }
            else
            {
                lastPauseReason = EPauseType.MINIMIZE;
            }

            // Searches for an existing pause entry whatever its label; this file only ever writes
            // the label as string.Empty. Because tuples compare by value, both branches below
            // overwrite the same single entry, so a second pause only refreshes the start time.
            Tuple<string, string, string> foundKey = null;
            foreach (var kvp in timingDict)
            {
                if (kvp.Key.Item1 == "Application" && kvp.Key.Item2 == "OnPause")
                {
                    foundKey = kvp.Key;
                    break;
                }
            }

            if(foundKey == null)
            {
                timingDict[new Tuple<string, string, string>("Application", "OnPause", string.Empty)] = Time.realtimeSinceStartup;
            }
            else
            {
                timingDict[foundKey] = Time.realtimeSinceStartup;
            }
        }
        // Updated last, so that the checks above compare against the previous state.
        isPaused = pauseState;
    }

    private void OnApplicationQuit()
    {
    }

    private void OnGUI()
    {
    }

    /// <summary>
    /// Session tracking and the logging flag are set before init is called with the serialized key.
    /// </summary>
    private void InitAmplitude()
    {
        var amplitude = Amplitude.Instance;
        amplitude.trackSessionEvents(true);
        amplitude.logging = AmplitudeEnabled;
        amplitude.init(amplitudeKey);
    }

    private void InitGoogleAnalytics()
    {
    }

    /// <summary>
    /// The base mode is chosen by the first positive setting, in this order: survival, classic,
    /// time limit, step limit. For example, survivalIncreaseTimePerSymbol 2 with limitationTime 60
    /// gives only TIME_SURVIVAL, and a non-empty trickType then adds TRICK. With all four settings
    /// at zero and no trick, the result is NA.
    /// </summary>
    public EMatchMode GetMatchModeByBattleData(BattleData battleData)
    {
        EMatchMode mode = EMatchMode.NA;
        if (battleData.survivalIncreaseTimePerSymbol > 0)
        {
            mode = EMatchMode.TIME_SURVIVAL;
        }
        else if (battleData.classicScore > 0)
        {
            mode = EMatchMode.CLASSIC;
        }
        else if (battleData.limitationTime > 0)
        {
            mode = EMatchMode.TIME_CHALLENGE;
        }
        else if (battleData.limitationStep > 0)
        {
            mode = EMatchMode.STEP_BY_STEP;
        }

        if (battleData.trickType != null && battleData.trickType.Length > 0)
        {
            mode |= EMatchMode.TRICK;
        }

        return mode;
    }

    /// <summary>
    /// Sets the id both on the Amplitude client and in the header, so later events carry user_id.
    /// </summary>
    public void SetupUserId(string userId)
    {
        var amplitude = Amplitude.Instance;
        amplitude.setUserId(userId);

        headerProperties["user_id"] = userId;
    }

    public void SetupFacebookId(string facebookId)
    {
        headerProperties["facebook_id"] = facebookId;
    }

    /// <summary>
    /// Fills the header and pushes the whole dictionary to Amplitude as user properties, including
    /// user_id and facebook_id if they were set earlier. Of the arguments, playfab_id and is_trial
    /// are taken from playfabUserId and isTrial. The other fields are fixed strings, device
    /// readings or PlayFabConfig.TitleID.
    /// </summary>
    public void SetupUserProperties(string userIdFirstParty, string playfabUserId, string firstParty, string environment, bool isTrial)
    {
        var amplitude = Amplitude.Instance;

        headerProperties["user_id_first_party"] = "not_applicable";
        headerProperties["playfab_id"] = playfabUserId;
        // Formatted as width*height, for example "1920*1080".
        headerProperties["screen_resolution"] = Screen.width + "*" + Screen.height;
        // Hours keeps only the whole-hour part of the offset, so UTC+5:30 gives 5 and UTC-3:30
        // gives -3.
        headerProperties["timezone_client"] = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
        headerProperties["device_type"] = SystemInfo.deviceType.ToString().ToLower();
        headerProperties["first_party"] = "google_play";
        headerProperties["environment"] = PlayFabConfig.TitleID;
        headerProperties["is_trial"] = isTrial;

        amplitude.setUserProperties(headerProperties);
    }

    /// <summary>
    /// Every boot or resume event is followed by a hardware_profile event.
    /// </summary>
    public void LogAppBootEvent(ELaunchMethod launchMethod, EPauseType pauseType, long timePausedInSeconds)
    {
        var properties = new Dictionary<string, object>(headerProperties);
        properties["launch_method"] = launchMethod.ToString().ToLower();
        properties["pause_type"] = pauseType.ToString().ToLower();
        // This is 0 on a cold boot; a resume passes the seconds measured in OnApplicationPause.
        properties["time_paused_sec"] = timePausedInSeconds;

        Amplitude.Instance.logEvent("app_boot", properties);

        LogHardwareProfile();
    }

    /// <summary>
    /// Reads the screen size again at send time, so the value is current even if
    /// SetupUserProperties has not run yet.
    /// </summary>
    private void LogHardwareProfile()
    {
        var properties = new Dictionary<string, object>(headerProperties);
        properties["screen_resolution"] = Screen.width.ToString() + "*" + Screen.height.ToString();

        Amplitude.Instance.logEvent("hardware_profile", properties);
    }

    /// <summary>
    /// Builds match_start from the arguments plus the current in-battle roster. It also stores the
    /// start time under this session id, and LogMatchStopEvent needs that entry to emit match_stop.
    /// </summary>
    public void LogMatchStartEvent(string matchSessionId,
        string mapId,
        int humanPlayerCount,
        int playerCountAI,
        ELaunchMatchMethod launchMatchMethod,
        bool isOnline,
        EMatchMode mode,

        int setttingTwoofapair,
        int settingNewComboChance,
        int settingCombeRefill,
        int settingPoolSize,
        int settingCardSymbols,
        int settingAngleMin,
        int settingAngleMax,
        int settingSizeMin,
        int settingSizeMax,

        int actionPointCount,
        int actionPointSpent,

        string eventId,
        string eventAvailable
        )
    {
        var properties = new Dictionary<string, object>(headerProperties);
        properties["match_session_id"] = matchSessionId;
        properties["map_id"] = mapId;
        properties["player_count_human"] = humanPlayerCount;
        properties["player_count_ai"] = playerCountAI;
        properties["player_faction"] = "not_applicable";
        properties["launch_method"] = launchMatchMethod.ToString().ToLower();
        properties["is_online"] = isOnline;
        properties["mode"] = mode.ToString().ToLower();

        properties["setting_twoofapair"] = setttingTwoofapair;
        properties["setting_newcombochance"] = settingNewComboChance;
        properties["setting_comborefill"] = settingCombeRefill;
        properties["setting_poolsize"] = settingPoolSize;
        properties["setting_cardsymbols"] = settingCardSymbols;
        properties["setting_anglemin"] = settingAngleMin;
        properties["setting_anglemax"] = settingAngleMax;
        properties["setting_sizemin"] = settingSizeMin;
        properties["setting_sizemax"] = settingSizeMax;

        properties["event"] = eventId;
        properties["event_available"] = eventAvailable;

        properties["action_point_count"] = actionPointCount;
        properties["action_point_spent"] = actionPointSpent;

        List<string> lorvelinId = MonoSingleton<LorvelinInBattle>.instance.GetLorvelinInBattleID();

        // Only the first in-battle id is reported; an empty list gives an empty string here and
        // level 0 below.
        properties["lorvelin_id"] = (lorvelinId.Count == 0) ? (string.Empty) : (lorvelinId[0]);

        MonoSingleton<LorvelinDataManager>.instance.GetActivatedCharacter();

        properties["lorvelin_level"] = (lorvelinId.Count == 0) ? (0) : (MonoSingleton<LorvelinDataManager>.instance.GetCharacterProperty(lorvelinId[0]).level);

        // Skills are collected across all in-battle characters and keyed by skill id, so a
        // repeated id keeps the level of the last one seen. Numbering follows the dictionary's
        // enumeration order. For example, two distinct skills fill power1 and power2, and the
        // check below adds the power3 placeholder. With no skills only power3 is written, and with
        // four skills power1 to power4 are written.
        var skillsDict = new Dictionary<int, int>();
        var lorvelinCharacters = MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleList;
        foreach (var dob in lorvelinCharacters)
        {
            foreach (var skill in dob.equipedSkill)
            {
                skillsDict[skill.SkillProperty.id] = skill.SkillProperty.level;
            }
        }
        var skillsIdx = 0;
        foreach (var kvp in skillsDict)
        {
            ++skillsIdx;
            properties["power" + skillsIdx + "_id"] = kvp.Key;
            properties["power" + skillsIdx + "_level"] = kvp.Value;
        }

        // Makes sure power3 is present whenever fewer than three skills were numbered, using
        // "not_applicable" and level 0.
        if (skillsIdx < 3)
        {
            properties["power3_id"] = "not_applicable";
            properties["power3_level"] = 0;
        }

        // Calling start again with the same session id overwrites the earlier start time.
        timingDict[new Tuple<string, string, string>("Mission", "Start", matchSessionId)] = Time.unscaledTime;
        lastMatchSessionId = matchSessionId;

        Amplitude.Instance.logEvent("match_start", properties);
    }

    /// <summary>
    /// Sends match_stop only if a start entry exists for this session id; the entry is then
    /// removed, so a second stop for the same id sends nothing.
    /// </summary>
    public void LogMatchStopEvent(string matchSessionId,
        string mapId,
        int humanPlayerCount,
        EEndMatchReason endReason,
        EMatchMode mode,
        bool mapAlreadyComplete,
        bool mapFirstCompletion,
        bool gamePlaySwitchCardCount,
        int gamePlayComboCount,
        int gamePlayFuryCount,
        int scoreStart,
        int scoreTotalPoints,
        int scoreComboPoint,
        int scoreFinalPushPoints,
        int moveCount,
        int lorvelinActivationCount,
        int gameplayComboMax,
        int gamePlayComboAverage,
        float gameplayFuryPoints,
        int scoreFuryPoints,
        int scoreLorvelinPoints,
        string eventId,
        string eventAvailable
        )
    {
        Tuple<string, string, string> foundKey = null;

        // The per-map counter in PlayerPrefs is incremented before the lookup, so it rises even
        // when no start entry is found and nothing is sent.
        int mapLaunchCount = PlayerPrefs.GetInt("map_launch_count_" + mapId, 0);
        ++mapLaunchCount;
        PlayerPrefs.SetInt("map_launch_count_" + mapId, mapLaunchCount);

        foreach (var kvp in timingDict)
        {
            if (kvp.Key.Item1 == "Mission" && kvp.Key.Item2 == "Start" && kvp.Key.Item3 == matchSessionId)
            {
                foundKey = kvp.Key;
                var properties = new Dictionary<string, object>(headerProperties);
                properties["match_session_id"] = matchSessionId;
                properties["map_id"] = mapId;
                // Elapsed unscaled seconds, truncated; for example, 93.8 seconds is reported as
                // 93.
                properties["time_active_sec"] = (int)(Time.unscaledTime - kvp.Value);
                properties["player_count_human"] = humanPlayerCount;
                properties["end_reason"] = endReason.ToString().ToLower();
                properties["mode"] = mode.ToString().ToLower();

                // These values come from the stored counter. The first stop on a map gives a count
                // of 1, so already_completed is false and first_completion is true only for WIN.
                // The second stop gives 2, so already_completed becomes true.
                properties["map_already_completed"] = mapLaunchCount > 1;
                properties["map_first_completion"] = mapLaunchCount == 1 && endReason.ToString().ToLower() == "win";
                properties["map_launch_count"] = mapLaunchCount;

                properties["gameplay_switchcard_count"] = gamePlaySwitchCardCount;
                properties["gameplay_combo_count"] = gamePlayComboCount;
                properties["gameplay_combo_max"] = gameplayComboMax;
                properties["gameplay_combo_average"] = gamePlayComboAverage;

                properties["score_fury_points"] = scoreFuryPoints;
                properties["gameplay_fury_points"] = gameplayFuryPoints;
                properties["gameplay_fury_count"] = gamePlayFuryCount;
                properties["score_stars"] = scoreStart;
                properties["score_total_points"] = scoreTotalPoints;
                properties["score_combo_points"] = scoreComboPoint;
                properties["score_finalpush_points"] = scoreFinalPushPoints;

                properties["gameplay_move_count"] = moveCount;
                properties["lorvelin_activation_count"] = lorvelinActivationCount;

                properties["player_faction"] = "not_applicable";
                properties["score_lorvelin_points"] = scoreLorvelinPoints;

                properties["event"] = eventId;
                properties["event_available"] = eventAvailable;

                List<string> lorvelinId = MonoSingleton<LorvelinInBattle>.instance.GetLorvelinInBattleID();
                properties["lorvelin_id"] = (lorvelinId.Count == 0) ? (string.Empty) : (lorvelinId[0]);

                MonoSingleton<LorvelinDataManager>.instance.GetActivatedCharacter();

                properties["lorvelin_level"] = (lorvelinId.Count == 0) ? (0) : (MonoSingleton<LorvelinDataManager>.instance.GetCharacterProperty(lorvelinId[0]).level);

                var skillsDict = new Dictionary<int, int>();
                var lorvelinCharacters = MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleList;
                foreach (var dob in lorvelinCharacters)
                {
                    foreach (var skill in dob.equipedSkill)
                    {
                        skillsDict[skill.SkillProperty.id] = skill.SkillProperty.level;
                    }
                }
                var skillsIdx = 0;
                foreach (var kvp2 in skillsDict)
                {
                    ++skillsIdx;
                    properties["power" + skillsIdx + "_id"] = kvp2.Key;
                    properties["power" + skillsIdx + "_level"] = kvp2.Value;
                }

                if(skillsIdx < 3)
                {
                    properties["power3_id"] = "not_applicable";
                    properties["power3_level"] = 0;
                }

                Amplitude.Instance.logEvent("match_stop", properties);
                // Breaks straight away, because the entry is removed after the loop rather than
                // during enumeration.
                break;
            }
        }

        if (foundKey != null)
        {
            timingDict.Remove(foundKey);
        }
    }

    /// <summary>
    /// Uses the last logged screen as the previous one, and UIContextManager's top screen as the
    /// current one.
    /// </summary>
    public void LogScreen(ENavActionType previousScreenNavAction)
    {
        LogScreen(lastScreenType, MonoSingleton<UIContextManager>.instance.TopScreenType, previousScreenNavAction);
    }

    /// <summary>
    /// Reports how long the previous screen was shown, then restarts the single screen timer. When
    /// no timer exists, the time is reported as 0.
    /// </summary>
    public void LogScreen(EScreenType previousScreen, EScreenType screen, ENavActionType previousScreenNavAction)
    {
        ++totalScreenCount;

        int previousTime = -1;
        Tuple<string, string, string> foundKey = null;
        foreach (var kvp in timingDict)
        {
            if (kvp.Key.Item1 == "Screen" && kvp.Key.Item2 == "Change")
            {
                // The stored start is cut to an int before the subtraction. For example, a start
                // of 10.7 and a current time of 25.2 gives 25.2 minus 10, which is 15.2 and is
                // reported as 15.
                previousTime = (int)kvp.Value;
                foundKey = kvp.Key;
                break;
            }
        }

        var properties = new Dictionary<string, object>(headerProperties);
        properties["screen_previous"] = previousScreen.ToString().ToLower();
        properties["screen_current"] = screen.ToString().ToLower();
        properties["screen_count"] = totalScreenCount;
        properties["screen_previous_nav_action"] = previousScreenNavAction.ToString().ToLower();
        if(foundKey == null)
        {
            properties["time_screen_previous_sec"] = 0;
        }
        else
        {
            properties["time_screen_previous_sec"] = (int)(Time.unscaledTime - previousTime);
            timingDict.Remove(foundKey);
        }

        // The label is the screen name, but lookups ignore the label. Since the previous entry was
        // removed above, there is only ever one screen entry.
        timingDict[new Tuple<string, string, string>("Screen", "Change", screen.ToString())] = Time.unscaledTime;


        Amplitude.Instance.logEvent("screen_display", properties);

        lastScreenType = screen;
    }

    /// <summary>
    /// Stores two start times for the session, one on each clock, under the actions "Start" and
    /// "StartAT". LogShopStopEvent needs both of them.
    /// </summary>
    public void LogShopStartEvent(string shopSessionId, string entryPoint, string entryItemId)
    {
        var properties = new Dictionary<string, object>(headerProperties);
        properties["shop_session_id"] = shopSessionId;
        properties["entry_point"] = entryPoint;
        properties["item_id"] = entryItemId;

        timingDict[new Tuple<string, string, string>("Shop", "Start", shopSessionId)] = Time.realtimeSinceStartup;
        timingDict[new Tuple<string, string, string>("Shop", "StartAT", shopSessionId)] = Time.unscaledTime;

        lastShopSessionId = shopSessionId;
        hasPurchased = false;

        Amplitude.Instance.logEvent("shop_start", properties);
    }

    /// <summary>
    /// Needs both entries written by LogShopStartEvent for this session id. If either is missing,
    /// it writes a debug message and returns without sending shop_stop.
    /// </summary>
    public void LogShopStopEvent(string shopSessionId)
    {
        Tuple<string, string, string> foundKey = null;
        float realtimeStart = 0;
        foreach(var kvp in timingDict)
        {
            if(kvp.Key.Item1 == "Shop" && kvp.Key.Item2 == "Start" && kvp.Key.Item3 == shopSessionId)
            {
                foundKey = kvp.Key;
                realtimeStart = kvp.Value;
                break;
            }
        }

        if(foundKey != null)
        {
            timingDict.Remove(foundKey);
        }
        else
        {
            Debugger.Log("LogShopStartEvent() should be called before LogShopStopEvent().");
            return;
        }

        float unscaledtimeStart = 0;
        foreach (var kvp in timingDict)
        {
            if (kvp.Key.Item1 == "Shop" && kvp.Key.Item2 == "StartAT" && kvp.Key.Item3 == shopSessionId)
            {
                foundKey = kvp.Key;
                unscaledtimeStart = kvp.Value;
                break;
            }
        }

        if (foundKey != null)
        {
            timingDict.Remove(foundKey);

            var properties = new Dictionary<string, object>(headerProperties);
            properties["shop_session_id"] = shopSessionId;
            properties["did_purchase"] = hasPurchased;
            // Both durations are whole seconds, measured on their own clocks; for example, starts
            // of 40.0 and 38.5 with current times of 100.6 and 99.0 give 60 and 60.
            properties["time_delta_startstop_sec"] = (int)(Time.realtimeSinceStartup - realtimeStart);
            properties["time_active_sec"] = (int)(Time.unscaledTime - unscaledtimeStart);
            Amplitude.Instance.logEvent("shop_stop", properties);
        }
        else
        {
            Debugger.Log("LogShopStartEvent() should be called before LogShopStopEvent().");
            return;
        }
    }

    /// <summary>
    /// Always sends shop_itemfocus. Revenue goes to Amplitude and hasPurchased is set only when
    /// itemPurchased and both confirmation flags are all true.
    /// </summary>
    public void LogShopItemFocus(string shopSessionId, string entryPoint, string productId, float itemLocalPrice, float itemPrice, float quantity, string currency, float revenue, bool itemViewed, bool itemPurchased, bool itemPurchaseConfirmedByUser, bool itemPurchaseConfirmedByFirstParty, bool purchaseOutsideShopPage)
    {
        var properties = new Dictionary<string, object>(headerProperties);
        properties["shop_session_id"] = shopSessionId;
        properties["entry_point"] = entryPoint;
        properties["product_id"] = productId;
        properties["item_price_currency"] = itemLocalPrice;
        properties["price"] = itemPrice;
        properties["quantity"] = quantity;
        properties["transaction_currency"] = currency;
        properties["revenue"] = revenue;
        properties["item_view"] = itemViewed;
        properties["item_purchase"] = itemPurchased;
        properties["item_purchase_confirmed_user"] = itemPurchaseConfirmedByUser;
        properties["item_purchase_confirmed_first_party"] = itemPurchaseConfirmedByFirstParty;
        properties["purchases_outside_shop"] = purchaseOutsideShopPage;

        Amplitude.Instance.logEvent("shop_itemfocus", properties);

        if (itemPurchased && itemPurchaseConfirmedByUser && itemPurchaseConfirmedByFirstParty)
        {
            hasPurchased = true;
            // The quantity is truncated for logRevenue, so 2.9 becomes 2.
            Amplitude.Instance.logRevenue(productId, (int)quantity, revenue);
        }
    }

    /// <summary>
    /// milestoneValue must not be null, because it is lowercased before sending.
    /// </summary>
    public void LogMilestoneEvent(EMilestoneType milestoneType, string milestoneValue, int expPointTotal)
    {
        var properties = new Dictionary<string, object>(headerProperties);
        properties["milestone_type"] = milestoneType.ToString().ToLower();
        properties["milestone_value"] = milestoneValue.ToLower();
        properties["xp_points_total"] = expPointTotal;

        Amplitude.Instance.logEvent("milestone", properties);
    }

    public void LogGetUseDrop(string perspective, bool direction, EContext context, string flowFrom, string flowTo, string mapId, string mapSessionId, string itemUnit, string itemId, string itemType, float quantity, string tx_id)
    {
        // A null or empty tx_id, mapSessionId or itemId becomes "not_applicable"; other strings
        // are passed through unchanged.
        if (string.IsNullOrEmpty(tx_id)) tx_id = "not_applicable";
        if (string.IsNullOrEmpty(mapSessionId)) mapSessionId = "not_applicable";
        if (string.IsNullOrEmpty(itemId)) itemId = "not_applicable";

        var properties = new Dictionary<string, object>(headerProperties);
        properties["perspective"] = perspective;
        properties["direction"] = direction;
        properties["context_id"] = context.ToString().ToLower();
        properties["flow_from"] = flowFrom;
        properties["flow_to"] = flowTo;

        properties["map_id"] = mapId;
        properties["map_session_id"] = mapSessionId;
        properties["item_unit"] = itemUnit;
        properties["map_instance_id"] = "not_applicable";
        properties["item_id"] = itemId;

        properties["item_type"] = itemType;
        properties["quantity"] = quantity;
        properties["tx_id"] = tx_id;


        properties["item_instance_id"] = "not_applicable";

        Amplitude.Instance.logEvent("get_use_drop", properties);
    }

    public void LogDLCProfile(string DLCId)
    {
        var properties = new Dictionary<string, object>(headerProperties);
        properties["dlc_id"] = DLCId;

        Amplitude.Instance.logEvent("dlc_profile", properties);
    }

    /// <summary>
    /// Sets or resets the tutorial step timer; because tuples compare by value, both branches write
    /// the same entry.
    /// </summary>
    public void LogTutorialStart()
    {
        Tuple<string, string, string> foundUnscaledTimeKey = null;
        foreach (var kvp in timingDict)
        {
            if (kvp.Key.Item1 == "Tutorial" && kvp.Key.Item2 == "Step" && kvp.Key.Item3 == "Start")
            {
                foundUnscaledTimeKey = kvp.Key;
                break;
            }
        }

        if(foundUnscaledTimeKey == null)
        {
            timingDict[new Tuple<string, string, string>("Tutorial", "Step", "Start")] = Time.unscaledTime;
        }
        else
        {
            timingDict[foundUnscaledTimeKey] = Time.unscaledTime;
        }
    }

    /// <summary>
    /// time_on_step is measured from the last LogTutorialStart or LogTutorialStep. When no timer
    /// exists, the field is left out instead of being set to 0, and the timer is started for the
    /// next step.
    /// </summary>
    public void LogTutorialStep(string tutorialStep, string stepStatus, bool isEntireTutorialCompleted, float stepSequenceNumber)
    {
        int previousUnscaledTime = -1;
        Tuple<string, string, string> foundUnscaledTimeKey = null;

        foreach (var kvp in timingDict)
        {
            if(kvp.Key.Item1 == "Tutorial" && kvp.Key.Item2 == "Step" && kvp.Key.Item3 == "Start")
            {
                // The start time is cut to an int before the subtraction. For example, a start of
                // 5.9 with a current time of 12.3 gives 12.3 minus 5, which is 7.3 and is reported
                // as 7.
                previousUnscaledTime = (int)kvp.Value;
                foundUnscaledTimeKey = kvp.Key;
                break;
            }
        }

        var properties = new Dictionary<string, object>(headerProperties);
        properties["step_id"] = tutorialStep.ToString();
        properties["step_status"] = stepStatus;
        properties["step_sequence_number"] = stepSequenceNumber; // 1 based index;
        if(foundUnscaledTimeKey == null)
        {
            Debugger.Log("LogTutorialStart() should be called before any LogTutorialStep() is called.");
            timingDict[new Tuple<string, string, string>("Tutorial", "Step", "Start")] = Time.unscaledTime;
        }
        else
        {
            properties["time_on_step"] = (int)(Time.unscaledTime - previousUnscaledTime);
            timingDict[foundUnscaledTimeKey] = Time.unscaledTime;
        }

        properties["is_tuto_complete"] = isEntireTutorialCompleted;

        Amplitude.Instance.logEvent("tutorial_step", properties);
    }

    /// <summary>
    /// Stored under the exact triple, so LogTimingEventEnd must be given the same three strings to
    /// find it.
    /// </summary>
    public void LogTimingEventStart(string eventCategory, string eventAction, string eventLabel)
    {
        timingDict[new Tuple<string, string, string>(eventCategory, eventAction, eventLabel)] = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Removes the entry that matches all three strings, if there is one; when nothing matches, it
    /// does nothing.
    /// </summary>
    public void LogTimingEventEnd(string eventCategory, string eventAction, string eventLabel)
    {
        Tuple<string, string, string> removeKey = null;
        foreach (var kvp in timingDict)
        {
            if (kvp.Key.Item1 == eventCategory && kvp.Key.Item2 == eventAction && kvp.Key.Item3 == eventLabel)
            {
                removeKey = kvp.Key;
                break;
            }
        }

        if (removeKey != null)
        {
            timingDict.Remove(removeKey);
        }
    }

    /// <summary>
    /// Sends revenue to Amplitude with the transaction id, then sends a transaction message to
    /// LogManager whose price is the total. For example, a price of 1.5 with quantity 2 gives "3".
    /// Finally it writes a debug line such as "Transaction(id): product USD 1.5 x2".
    /// </summary>
    public void LogTransaction(string transactionUid, string productId, double price, string currency, int quantity = 1)
    {
        Amplitude.Instance.logRevenue(productId, quantity, price, transactionUid, string.Empty);

        var eventProps = new Dictionary<string, string>();
        eventProps["transaction_uid"] = transactionUid;
        eventProps["product_id"] = productId;
        eventProps["price"] = (price * quantity).ToString();
        eventProps["currency_code"] = currency;

        LogManager.Instance.LogMessage("transaction", eventProps);

        StringBuilder logBuilder = new StringBuilder();
        logBuilder.Append("Transaction(").Append(transactionUid).Append("): ").Append(productId).Append(" ").Append(currency).Append(" ").Append(price).Append(" x").Append(quantity);
        Debugger.Log(logBuilder.ToString());
    }

    /// <summary>
    /// Sends the same data three ways: an Amplitude event named by the category, a LogManager
    /// message named by the action, and a debug line. The call in Start, for example, writes
    /// "[AnalyticsLogger.Initialize] Amplitude:0".
    /// </summary>
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        var properties = new Dictionary<string, object>(headerProperties);
        properties["Action"] = eventAction;
        properties["Data"] = eventLabel;
        properties["Value"] = value;

        Amplitude.Instance.logEvent(eventCategory, properties);

        Dictionary<string, string> eventProperties = new Dictionary<string, string>()
        {
            {"LogType", eventCategory},
            {"Message", eventLabel},
            {"Value", value.ToString()},
        };

        LogManager.Instance.LogMessage(eventAction, eventProperties);

        StringBuilder logBuilder = new StringBuilder();
        logBuilder.Append("[").Append(eventCategory).Append(".").Append(eventAction).Append("]").Append(" ").Append(eventLabel).Append(":").Append(value);
        Debugger.Log(logBuilder.ToString());

    }

    /// <summary>
    /// The interval is in milliseconds and is divided by 1000 for Amplitude, so 2500 becomes 2.5
    /// there. LogManager and the debug line keep the raw milliseconds.
    /// </summary>
    private void LogTiming(string eventCategory, string eventAction, string eventLabel, long interval)
    {
        var properties = new Dictionary<string, object>(headerProperties);
        properties["Action"] = eventAction;
        properties["Data"] = eventLabel;
        properties["Interval"] = interval / 1000f;

        Amplitude.Instance.logEvent(eventCategory, properties);

        Dictionary<string, string> eventProperties = new Dictionary<string, string>()
        {
            {"LogType", eventCategory},
            {"Duration", interval.ToString()},
        };

        LogManager.Instance.LogMessage(eventAction, eventProperties);

        StringBuilder logBuilder = new StringBuilder();
        logBuilder.Append("[").Append(eventCategory).Append(".").Append(eventAction).Append("]").Append(" ").Append(eventLabel).Append(":").Append(interval).Append("ms");
        Debugger.Log(logBuilder.ToString());
    }

    public void SetOptOut(bool value)
    {
        Amplitude.Instance.setOptOut(value);
    }

    public void AutoUpload()
    {
        LogManager.Instance.AutoUploadLogs();
    }

    /// <summary>
    /// Builds the seed "&lt;accountId&gt;_SESSION_&lt;purpose&gt;_ID_&lt;timestamp in hex&gt;", for
    /// example ending in "_ID_FF" for a timestamp of 255. It returns the MD5 of the seed followed
    /// by the MD5 of the reversed seed. The same account and purpose within the same timestamp
    /// value give the same id.
    /// </summary>
    public string GetSessionId(string purpose)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(UserProfile.current.account.id);
        builder.Append("_SESSION_").Append(purpose).Append("_ID_");
        builder.Append(TimeUtility.timeStampUTC.ToString("X"));
        string reverseSeed = new string(builder.ToString().Reverse().ToArray());
        return MD5Helper.GetHash(builder.ToString()) + MD5Helper.GetHash(reverseSeed);
    }

    public void DownloadUSDRate()
    {
        // The download runs in the background, and a failed download leaves any earlier file
        // untouched.
        var ratePath = Path.Combine(Application.persistentDataPath, "rate.json");
        // The client is disposed in the completion handler, or in the catch below if starting the
        // download throws.
        var webClient = new WebClient();
        webClient.DownloadDataCompleted += (sender, e) =>
        {
            try
            {
                if (e.Error == null && !e.Cancelled)
                {
                    // A successful download replaces the whole file; an exception while writing is
                    // swallowed, and the client is still disposed in finally.
                    File.WriteAllBytes(ratePath, e.Result);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                webClient.Dispose();
            }
        };
        try
        {
            webClient.DownloadDataAsync(new Uri("http://api.fixer.io/latest?base=USD"));
        }
        catch (Exception)
        {
            webClient.Dispose();
        }
    }

    /// <summary>
    /// Reads rate.json on every call, before the USD check, so it relies on the file that
    /// DownloadUSDRate writes. Any other code is divided by its rate under "rates", so 1100 with a
    /// rate of 110 gives 10. A code missing from the table returns 0.
    /// </summary>
    public float GetUSDPrice(float localPrice, string currencyCode)
    {
        string jsonData = File.ReadAllText(Path.Combine(Application.persistentDataPath, "rate.json"));

        Hashtable rates = JSON.JsonDecode(jsonData) as Hashtable;

        if (currencyCode == "USD")
        {
            return localPrice;
        }
        Hashtable rateList = rates["rates"] as Hashtable;
        if (rateList.ContainsKey(currencyCode))
        {
            Debug.Log("tranfer to USD");
            return localPrice / (float)rateList[currencyCode];
        }
        else
        {
            return 0;
        }
    }
}
