/*
 * Static actions that a tutorial drives by name, most taking their arguments as a string array:
 * step control, progress saving, screen navigation, editing scene objects by path, the overlay
 * mask, arrow, foreground and text, and battle setup and timing. Numeric text is mostly parsed
 * with the invariant culture, so decimals use a period whatever the device locale. Delayed
 * variants and monitors run as coroutines hosted on the TutorialManager singleton and call back
 * into the same public actions. State shared across calls lives in static fields: two coroutine
 * handles that each Start method stores and its Stop method clears, a duel flag, a purchase status
 * and a step start time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Reflection;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Every member is static, so the fields below persist across tutorial runs until something
/// reassigns them.
/// </summary>
public class TutorialActions
{
    /// <summary>
    /// Only SetupBotForDuelTutorial assigns this, setting it to true; nothing in this class sets it
    /// back to false.
    /// </summary>
    public static bool isDuelTutorial = false;

    /// <summary>
    /// Skips current step.
    /// </summary>
    public static void SkipCurrentStep()
    {        
        // Delegates straight to the TutorialManager singleton; the step logic lives there.
        MonoSingleton<TutorialManager>.instance.SkipCurrentStep();
    }

    /// <summary>
    /// Expects exactly one entry, the target step; any other count returns silently.
    /// </summary>
    public static void SkipToStep(string[] parameters)
    {
        if (parameters.Length != 1)
        {
            return;
        }
        // int.Parse throws on text that is not an integer, so a malformed step never reaches the
        // manager.
        MonoSingleton<TutorialManager>.instance.SkipToStep(int.Parse(parameters[0]));
    }

    /// <summary>
    /// Saves the step as checkpoint.
    /// </summary>
    public static void SaveAsCheckpoint()
    {        
        // Saves the manager's current position as the resume point, unlike SaveCheckpoint, which
        // takes both numbers explicitly.
        MonoSingleton<TutorialManager>.instance.SaveCurrentProgress();
    }

    /// <summary>
    /// Save the last step user reached in the tutorial
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SaveCheckpoint(string[] parameters)
    {
        // Needs exactly two entries, passed in order to UpdateInProgressTutorial; any other count
        // does nothing.
        if (parameters.Length != 2)
        {
            return;
        }
        // Convert.ToInt32 turns a null entry into 0 and uses the current culture, unlike the
        // invariant parsing used for floats elsewhere.
        TutorialProgressRecorder.UpdateInProgressTutorial(Convert.ToInt32(parameters[0]), Convert.ToInt32(parameters[1]));
    }

    /// <summary>
    /// Marks a tutorial as completed.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void MarkAsCompleted(string[] parameters)
    {
        // Only the first entry is read, and any further entries are ignored;
        // StopTutorialIfPVELevelCompleted reuses this with a one-entry array.
        TutorialProgressRecorder.UpdateProgress(int.Parse(parameters[0]), true);
    }

    public static void SyncProgress()
    {
        // Pushes locally recorded tutorial progress through the recorder; no arguments.
        TutorialProgressRecorder.SyncProgress();
    }

    /// <summary>
    /// Stop and close tutorial.
    /// </summary>
    public static void StopTutorial()
    {
        // Passes false, whereas StopTutorialIfPVELevelCompleted passes true to the same method
        // once a level is found completed.
        MonoSingleton<TutorialManager>.instance.StopTutorial(false);
    }

    /// <summary>
    /// Go to the screen specified by parameters.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void GotoScreen(string[] parameters)
    {
        // Enum.Parse is case-sensitive here and throws on an unknown name, so the entry must spell
        // a member exactly, for example "STORY".
        AnalyticsLogger.EScreenType screenType = (AnalyticsLogger.EScreenType)Enum.Parse(typeof(AnalyticsLogger.EScreenType), parameters[0]);
        // Only four screen types are handled; any other parsed value falls through and nothing
        // happens.
        switch (screenType)
        {
            case AnalyticsLogger.EScreenType.STORY:
            // The handler is reached by method name through SendMessage, and DontRequireReceiver
            // makes a missing receiver a silent no-op, so renaming OnClickStory on the main menu
            // stops this navigation without any error.
            MonoSingleton<GameManager>.instance.uisceneMainMenu.SendMessage("OnClickStory", SendMessageOptions.DontRequireReceiver);
            break;
            case AnalyticsLogger.EScreenType.DUEL:
            MonoSingleton<GameManager>.instance.uisceneMainMenu.SendMessage("OnClickDuel", SendMessageOptions.DontRequireReceiver);
            break;
            case AnalyticsLogger.EScreenType.EVENT:
            MonoSingleton<GameManager>.instance.uisceneMainMenu.SendMessage("OnClickEvents", SendMessageOptions.DontRequireReceiver);
            break;
            case AnalyticsLogger.EScreenType.SHOP:
            MonoSingleton<GameManager>.instance.uisceneMainMenu.SendMessage("OnClickShop", SendMessageOptions.DontRequireReceiver);
            break;
        }
    }

    /// <summary>
    /// Switches the active state of a game object.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetActive(string[] parameters)
    {
        // Entries are the object path and "true" or "false"; bool.Parse ignores case but throws on
        // any other text.
        if (parameters.Length != 2)
        {
            return;
        }

        GameObject go = GameObjectFinder.Find(parameters[0], true);
        // A path that resolves to nothing is ignored without logging.
        if (go != null)
        {
            go.SetActive(bool.Parse(parameters[1]));
        }
    }

    /// <summary>
    /// Sets the local position.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetLocalPosition(string[] parameters)
    {
        // Entries are path, x, y and z; for example the skill monitor passes {"…/ArrowL", "30",
        // "-57", "0"} to place the arrow at local (30, -57, 0).
        if (parameters.Length != 4)
        {
            return;
        }

        GameObject go = GameObjectFinder.Find(parameters[0], true);
        if (go != null)
        {
            // Sets position relative to the parent, so the result depends on where the object sits
            // in the hierarchy.
            go.transform.localPosition = new Vector3(float.Parse(parameters[1], CultureInfo.InvariantCulture), float.Parse(parameters[2], CultureInfo.InvariantCulture), float.Parse(parameters[3], CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Sets the position.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetPosition(string[] parameters)
    {
        // Same layout as SetLocalPosition but writes the world-space position.
        if (parameters.Length != 4)
        {
            return;
        }

        GameObject go = GameObjectFinder.Find(parameters[0], true);
        if (go != null)
        {
            go.transform.position = new Vector3(float.Parse(parameters[1], CultureInfo.InvariantCulture), float.Parse(parameters[2], CultureInfo.InvariantCulture), float.Parse(parameters[3], CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Set the attributes of a game object.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetValue(string[] parameters)
    {
        // Entries are object path, component type name, a dotted member path and the value text;
        // anything after the fourth entry is ignored.
        if (parameters.Length < 4)
        {
            return;
        }

        GameObject go = GameObjectFinder.Find(parameters[0], true);
        if (go != null)
        {
            // GetComponent(string) resolves the component by its type name, so the name must match
            // the component class exactly.
            Component component = go.GetComponent(parameters[1]);
            if (component == null)
            {
                Debug.LogError("Failed to find component " + parameters[1] + " in " + parameters[0] + ".");
                return;
            }

            // For a path such as "a.b", the loop reads member a from the component and then
            // assigns the value text to member b of the result.
            string[] hierarchy = parameters[2].Split('.');
            // Starts at the component and is replaced by each intermediate member value as the
            // walk descends.
            object value = component;
            for (var i = 0; i < hierarchy.Length; ++i)
            {
                string level = hierarchy[i];

                // The last one is the setter
                if (i == hierarchy.Length - 1)
                {
                    // The flags cover public, non-public, instance and static members, and a field
                    // wins over a property of the same name.
                    FieldInfo lastField = value.GetType().GetField(level, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                    if (lastField != null)
                    {
                        // Convert.ChangeType converts the text to the field's type, so the target
                        // must be a type it can reach from a string, such as int, float, bool or
                        // string.
                        lastField.SetValue(value, Convert.ChangeType(parameters[3], lastField.FieldType, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        PropertyInfo lastProperty = value.GetType().GetProperty(level, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                        if (lastProperty != null)
                        {
                            // Properties are written through their setter with no index arguments,
                            // after the same text conversion as fields.
                            lastProperty.SetValue(value, Convert.ChangeType(parameters[3], lastProperty.PropertyType, CultureInfo.InvariantCulture), null);
                        }
                        else
                        {
                            Debug.LogError("Failed to find " + level + ".");
                        }
                    }
                    // The last segment has been handled, so the loop ends here.
                    continue;
                }

                // Every segment except the last is looked up as a field first and then as a
                // property. The last segment, the one to be set, is assigned parameters[3] above.
                FieldInfo fieldInfo = value.GetType().GetField(level, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                if (fieldInfo != null)
                {
                    // The intermediate member's value becomes the object searched for the next
                    // segment.
                    value = fieldInfo.GetValue(value);
                }
                else 
                {
                    // The property is looked up by the current segment, and its getter is invoked
                    // with no arguments.
                    PropertyInfo propertyInfo = value.GetType().GetProperty(level, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                    if (propertyInfo != null)
                    {
                        value = propertyInfo.GetValue(value, null);
                    }
                    else 
                    {
                        // Ends the walk at the first unknown intermediate name, so nothing is
                        // assigned.
                        Debug.LogError("Failed to find " + level + ".");
                        return;
                    }
                }
            }
        }
        else
        {
            // Unlike SetActive and the position setters, a missing object is logged here.
            Debug.LogError("Failed to find GameObject " + parameters[0] + ".");
        }
    }

    /// <summary>
    /// Redirects the click handler.
    /// The first element is the game object path which includes path in path and name. e.g.
    //  OverlayCanvas/PVEDetailEmbededPanel/BtnPlay/OnClickPlay 
    //  Means find object named "OnClickPlay" in the "PVEDetailEmbededPanel" which is under "OverlayCanvas" in the scene.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void RedirectClickHandler(string[] parameters)
    {
        // The first entry is the button's object path; every later entry names a public static
        // method of this class to run on click.
        if (parameters.Length < 1)
        {
            return;
        }

        GameObject go = GameObjectFinder.Find(parameters[0], true);

        if (go != null)
        {
            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                // RemoveAllListeners clears listeners added from script; listeners wired as
                // persistent in the Inspector are not removed by it and still fire.
                button.onClick.RemoveAllListeners();
                // Listeners are added in the order the names appear, so on click they run in that
                // order.
                foreach (var parameter in parameters.Skip(1))
                {
                    // A name that matches no public static method of this class is skipped without
                    // a log.
                    var mi = typeof(TutorialActions).GetMethod(parameter, BindingFlags.Static | BindingFlags.Public);
                    if (mi != null)
                    {                        
                        // mi is declared inside the loop body, so each listener keeps its own
                        // method; it is invoked with no target and no arguments.
                        button.onClick.AddListener( () => mi.Invoke(null, null) );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Enters the PVE level 1001.
    /// </summary>
    public static void EnterPVELevel1001()
    {
        // The main menu is hidden before entering the level; with id 1001, EnterPVELevel picks
        // chapter index 0 and level index 0.
        SetActive(new string[]{"UIManager/UISceneMainMenu", "false"});
        EnterPVELevel(new string[]{"1001"});
        // The card lists are assigned after EnterPVELevel has started the battle, as static lists
        // on CardController.
        SetupCardLayout(new string[]{"TOP", "1", "12", "17", "19", "25"});
        SetupCardLayout(new string[]{"BOTTOM", "1", "2", "7", "10", "31"});
    }


    /// <summary>
    /// Rebinds the click handler.
    /// </summary>
    public static void RebindHandler() {
        // Reaches the private _btnStory field and private OnClickStory method by name; if either
        // is renamed, the lookup returns null and the next line that uses it throws.
        UISceneMainMenu controller = MonoSingleton<GameManager>.instance.uisceneMainMenu.GetComponent<UISceneMainMenu>();
        FieldInfo fieldInfo = controller.GetType().GetField("_btnStory", BindingFlags.Instance | BindingFlags.NonPublic);

        Button button = fieldInfo.GetValue(controller) as Button;
        button.onClick.RemoveAllListeners();
        MethodInfo mi = controller.GetType().GetMethod("OnClickStory", BindingFlags.Instance | BindingFlags.NonPublic);
        // The restored listener calls the controller's own OnClickStory, undoing any redirect
        // RedirectClickHandler placed on that button.
        button.onClick.AddListener(() => mi.Invoke(controller, null));
    }

    /// <summary>
    /// Shows the mask.
    /// </summary>
    public static void ShowMask()
    {        
        // Shows the overlay mask with whatever layout the manager currently holds; SetupMask
        // changes that layout.
        MonoSingleton<TutorialManager>.instance.ShowMask();
    }

    /// <summary>
    /// Shows the mask with delay.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void ShowMaskWithDelay(string[] parameters)
    {        
        // WaitForSeconds counts scaled time, so after SetTimeScale("0.001") a 1-second delay takes
        // about 1000 real seconds; the coroutine also stops if the TutorialManager object is
        // disabled.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedShowMask(float.Parse(parameters[0], CultureInfo.InvariantCulture)));
    }

    private static IEnumerator DelayedShowMask(float delay)
    {
        yield return new WaitForSeconds(delay);        
        MonoSingleton<TutorialManager>.instance.ShowMask();
    }

    /// <summary>
    /// Entries are size, padding and strength; the mask position comes from the hinted bottom card,
    /// not from the parameters.
    /// </summary>
    public static void SetupMaskOnHint(string[] parameters)
    {
        float size = float.Parse(parameters[0], CultureInfo.InvariantCulture);
        float padding = float.Parse(parameters[1], CultureInfo.InvariantCulture);
        float strength = float.Parse(parameters[2], CultureInfo.InvariantCulture);

        // matchIndex is the fallback when no matched symbols are found or the hint type is neither
        // LEAST nor MOST.
        int symbolID = BattleManager.Instance.cardController.matchIndex;
        // FindAndSortAllMatchedSymbol fills AscSort2MatchedSymbolID from both symbol lists; LEAST
        // takes its first entry and MOST its last.
        SymbolCalculateUtil.FindAndSortAllMatchedSymbol(BattleManager.Instance.cardController.symbolListA, BattleManager.Instance.cardController.symbolListB);           
        if (SymbolCalculateUtil.AscSort2MatchedSymbolID.Count > 0)
        {
            switch (BattleManager.Instance.cardController.hintType)
            {
            case HintType.LEAST:
                symbolID = SymbolCalculateUtil.AscSort2MatchedSymbolID.First();
                break;
            case HintType.MOST:
                symbolID = SymbolCalculateUtil.AscSort2MatchedSymbolID.Last();
                break;
            default:
                break;
            }
        }

        // The first bottom card whose symbolID matches is used; if none matches, no mask is set.
        foreach (GameObject bottomCard in BattleManager.Instance.cardController.symbolListB)
        {                    
            if (bottomCard.GetComponent<Symbol>().symbolID == symbolID)
            {        
                // World coordinates are scaled by 100 before being passed in the units SetupMask
                // expects, so a card at x = -4.05 gives -405.
                MonoSingleton<TutorialManager>.instance.SetupMask(bottomCard.transform.position.x * 100f, bottomCard.transform.position.y * 100f, size, padding, strength);
                break;
            }
        }
    }

    /// <summary>
    /// Hides the mask.
    /// </summary>
    public static void HideMask()
    {        
        // Hides the overlay mask immediately; HideMaskWithDelay is the timed variant.
        MonoSingleton<TutorialManager>.instance.HideMask();
    }

    /// <summary>
    /// Hides the mask with delay.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void HideMaskWithDelay(string[] parameters)
    {        
        // The delay is parsed now but applied after the wait, with the same scaled-time behaviour
        // as ShowMaskWithDelay.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedHideMask(float.Parse(parameters[0], CultureInfo.InvariantCulture)));
    }

    private static IEnumerator DelayedHideMask(float delay)
    {
        yield return new WaitForSeconds(delay);        
        MonoSingleton<TutorialManager>.instance.HideMask();
    }

    /// <summary>
    /// Setup the mask around a point to focus.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetupMask(string[] parameters)
    {
        // parameters' detail:
        // 1. horizontal position, unit in pixel, when setup for the (100, 200) position, the first parameter is 100.
        // 2. vertical position, unit in pixel, when setup for the (100, 200) position, the second parameter is 200.
        // 3. size of mask, the smaller this value, they more concentrate on focus effects (size of hole).
        // 4. padding, is something like pre-zoom, the larger this value, the more area will be released from mask, the more clear for player (focus area).
        // 5. strength [optional parameter], the stronger this value, the darker (strong) opaque for environment.
        if (parameters.Length == 4)
        {            
            MonoSingleton<TutorialManager>.instance.SetupMask(Convert.ToSingle(parameters[0], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[1], CultureInfo.InvariantCulture), 
                                                              Convert.ToSingle(parameters[2], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[3], CultureInfo.InvariantCulture), 1f);
        }
        else if (parameters.Length == 5)
        {            
            MonoSingleton<TutorialManager>.instance.SetupMask(Convert.ToSingle(parameters[0], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[1], CultureInfo.InvariantCulture), 
                                                              Convert.ToSingle(parameters[2], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[3], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[4], CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Sets the foreground.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetForeground(string[] parameters)
    {
        // Entries are a sprite name and four floats that form the rect, in order x, y, z, w of the
        // Vector4.
        if (parameters.Length != 5)
        {
            return;
        }

        string sprite = parameters[0];        
        Vector4 rect = new Vector4(Convert.ToSingle(parameters[1], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[2], CultureInfo.InvariantCulture), 
                                   Convert.ToSingle(parameters[3], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[4], CultureInfo.InvariantCulture));
        
        // The sprite is set before the rect; the skill monitors clear the foreground by passing an
        // empty name and an all-zero rect.
        MonoSingleton<TutorialManager>.instance.SetForeground(sprite);
        MonoSingleton<TutorialManager>.instance.SetForegroundRect(rect);
    }

    /// <summary>
    /// Same as SetForeground with a sixth entry, the delay in seconds.
    /// </summary>
    public static void SetForegroundWithDelay(string[] parameters)
    {
        if (parameters.Length != 6)
        {
            return;
        }
        
        string sprite = parameters[0];        
        Vector4 rect = new Vector4(Convert.ToSingle(parameters[1], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[2], CultureInfo.InvariantCulture), 
                                   Convert.ToSingle(parameters[3], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[4], CultureInfo.InvariantCulture));
        float delay = Convert.ToSingle(parameters[5], CultureInfo.InvariantCulture);
        // All values are parsed before the wait, so malformed text throws at call time rather than
        // when the delay ends.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedSetForeground(sprite, rect, delay));
    }

    private static IEnumerator DelayedSetForeground(string sprite, Vector4 rect, float delay)
    {
        yield return new WaitForSeconds(delay);        
        MonoSingleton<TutorialManager>.instance.SetForeground(sprite);
        MonoSingleton<TutorialManager>.instance.SetForegroundRect(rect);
    }

    /// <summary>
    /// Sets the content.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetContent(string[] parameters)
    {
        if (parameters.Length != 5)
        {
            return;
        }

        // The first entry is a localization key, resolved through LocalizationManager before
        // anything is shown.
        string content = LocalizationManager.Get(parameters[0]);        
        Vector4 rect = new Vector4(Convert.ToSingle(parameters[1], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[2], CultureInfo.InvariantCulture), 
                                   Convert.ToSingle(parameters[3], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[4], CultureInfo.InvariantCulture));
        
        MonoSingleton<TutorialManager>.instance.SetContent(content);
        MonoSingleton<TutorialManager>.instance.SetContentRect(rect);
    }

    public static void SetContentWithDelay(string[] parameters)
    {
        if (parameters.Length != 6)
        {
            return;
        }
        
        // The key is resolved before the delay, so the text shown is the translation current at
        // call time.
        string content = LocalizationManager.Get(parameters[0]);        
        Vector4 rect = new Vector4(Convert.ToSingle(parameters[1], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[2], CultureInfo.InvariantCulture), 
                                   Convert.ToSingle(parameters[3], CultureInfo.InvariantCulture), Convert.ToSingle(parameters[4], CultureInfo.InvariantCulture));
        float delay = Convert.ToSingle(parameters[5], CultureInfo.InvariantCulture);
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedSetContent(content, rect, delay));
    }

    private static IEnumerator DelayedSetContent(string content, Vector4 rect, float delay)
    {
        yield return new WaitForSeconds(delay);        
        MonoSingleton<TutorialManager>.instance.SetContent(content);
        MonoSingleton<TutorialManager>.instance.SetContentRect(rect);
    }

    /// <summary>
    /// Sets up the content outline.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetContentOutline(string[] parameters)
    {
        // Toggles the content outline; bool.Parse accepts "true" or "false" in any case.
        MonoSingleton<TutorialManager>.instance.SetContentOutline(bool.Parse(parameters[0]));
    }

    /// <summary>
    /// Enters the PVE level.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void EnterPVELevel(string[] parameters)
    {
        // The id packs chapter and level as chapter * 1000 + level, both starting at 1: 2005 gives
        // chapter index 1 and level index 4.
        int levelID = int.Parse(parameters[0]);
        int chapterIndex = levelID / 1000 - 1;
        int levelIndex = levelID % 1000 - 1;
        // battleData is stored on BattleManager first because the analytics call in StartPVELevel
        // reads it from there.
        BattleManager.Instance.battleData = PVEDataManager.instance.chapterList[chapterIndex][levelIndex]; 
        StartPVELevel(BattleManager.Instance.battleData);
    }

    private static void StartPVELevel(BattleData battleData)
    {
        // When energy is below the level's cost, the buy-energy dialog is pushed instead and no
        // battle starts.
        if (UserProfile.current.gameInfo.energy < battleData.cost)
        {
            MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.gameObject, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY);
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_STORY_PRE_BATTLE, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        }
        else
        {
            // Setting the top screen type here is what CoroutineSkipCurrentStepForScreen polls, so
            // a wait for "LEVEL_SCENE" completes after this line.
            MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.LEVEL_SCENE;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.STORY, AnalyticsLogger.EScreenType.LEVEL_SCENE, AnalyticsLogger.ENavActionType.TUTORIAL);
            // The story scene is hidden before the battle session is activated and the characters
            // are placed.
            MonoSingleton<GameManager>.instance.uisceneStory.SetActive(false);
            MonoSingleton<GameManager>.instance.battleSession.SetActive(true);
            MonoSingleton<LorvelinInBattle>.instance.SetLorvelinInBattleWithChoice();
            MonoSingleton<LorvelinInBattle>.instance.SetBossInBattle(battleData);
            
            AnalyticsLogger.EMatchMode matchMode = MonoSingleton<AnalyticsLogger>.instance.GetMatchModeByBattleData(BattleManager.Instance.battleData);
            // Percent fields are scaled by 100 and truncated to int, so 0.355 is logged as 35.
            MonoSingleton<AnalyticsLogger>.instance.LogMatchStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("MatchStart"), "chapter_" + BattleManager.Instance.battleData.chapter.ToString() + "_level_" + BattleManager.Instance.battleData.level.ToString(), 1, 0,
                                                                       AnalyticsLogger.ELaunchMatchMethod.PVE_MAP_SELECT, false, matchMode, (int)(BattleManager.Instance.battleData.percentHave2Matchable * 100f), (int)(BattleManager.Instance.battleData.percentDuplicateWhenSwitch * 100f),
                                                                       (int)(BattleManager.Instance.battleData.percentRefillForDuplication * 100f), BattleManager.Instance.battleData.poolSize,
                                                                       BattleManager.Instance.battleData.upCardSymbolNum, BattleManager.Instance.battleData.difficultAngleMin, BattleManager.Instance.battleData.difficultAngleMax,
                                                                       (int)(BattleManager.Instance.battleData.difficultSizeMin * 100f), (int)(BattleManager.Instance.battleData.difficultSizeMax * 100f),
                                                                       UserProfileManager.instance.energy, BattleManager.Instance.battleData.cost,
                                                                       "not_applicable", "not_applicable");
                                                          
            // limitationTime is checked first, so a level with both a time and a step limit runs
            // as TIME_CHALLENGE.
            if (battleData.limitationTime > 0)
            {
                BattleManager.Instance.StartGame(EGameMode.TIME_CHALLENGE, EBattleType.PVE_MISSION);
            }
            else if (battleData.limitationStep > 0)
            {
                BattleManager.Instance.StartGame(EGameMode.STEP_BY_STEP, EBattleType.PVE_MISSION);
            }
            // Energy is deducted after the game has been started.
            MonoSingleton<EnergyManager>.instance.UseEnergy(battleData.cost);
        }
    }

    /// <summary>
    /// Ends the PVE level.
    /// </summary>
    public static void EndPVELevel()
    {
        (BattleManager.Instance.currentGameModeEntity as LorvelinGameModeTimeChallenge).timeCountDowner.SetZero();
    }

    /// <summary>
    /// Every entry is a screen type name; the step is skipped once the top screen matches any of
    /// them.
    /// </summary>
    public static void SkipCurrentStepForScreen(string[] parameters)
    {
        // No handle is kept, so this wait cannot be cancelled from this class; it ends only when a
        // match is seen or its host stops.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(CoroutineSkipCurrentStepForScreen(parameters));
    }

    private static IEnumerator CoroutineSkipCurrentStepForScreen(string[] parameters)
    {
        while (true)
        {
            // ToString yields the enum member name, so the entries must be spelled exactly as
            // EScreenType members.
            string currentScreen = MonoSingleton<UIContextManager>.instance.TopScreenType.ToString();
            
            if (parameters.Contains(currentScreen))
            {
                // Skips a single step and ends the coroutine, so a later match has no effect.
                SkipCurrentStep();
                yield break;
            }
            
            // Checks once per frame until a match appears.
            yield return null;
        }
    }

    /// <summary>
    /// Freezes the level timer.
    /// </summary>
    public static void FreezeLevelTimer()
    {
        // Hides the countdown display before setting the timer speed to 0; RecoverLevelTimer
        // reverses both steps.
        UIGamePlayControl.Instance.uiCountdown.gameObject.SetActive(false);
        (BattleManager.Instance.currentGameModeEntity as LorvelinGameModeTimeChallenge).timeCountDowner.SetCustomSpeed(0f);
    }

    /// <summary>
    /// Recovers the level timer.
    /// </summary>
    public static void RecoverLevelTimer()
    {
        (BattleManager.Instance.currentGameModeEntity as LorvelinGameModeTimeChallenge).timeCountDowner.SetCustomSpeed(1f);
        // The timer speed is restored to 1 before the countdown is shown again.
        UIGamePlayControl.Instance.uiCountdown.gameObject.SetActive(true);
    }

    /// <summary>
    /// Setups the hint display type.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetupHintDisplayType(string[] parameters)
    {
        // The parsed hint type is what SetupMaskOnHint and ShowArrowOnHint read to choose between
        // the first and last matched symbol.
        HintType hintType = (HintType)Enum.Parse(typeof(HintType), parameters[0]);
        BattleManager.Instance.cardController.hintType = hintType;
    }

    /// <summary>
    /// Setups the hint display delay.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetupHintDisplayDelay(string[] parameters)
    {
        // Classic levels keep their thinking time on a separate controller, so the same delay is
        // written to whichever one is in use.
        if (!BattleManager.Instance.battleData.isClassic)
        {
            BattleManager.Instance.cardController.thinkingTime = float.Parse(parameters[0], CultureInfo.InvariantCulture);
        }
        else
        {
            BattleManager.Instance.cardControllerClassic.thinkingTime = float.Parse(parameters[0], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Shows the arrow on hint.
    /// </summary>
    public static void ShowArrowOnHint()
    {
        // Picks the target card exactly as SetupMaskOnHint does, using the same fallback and the
        // same LEAST and MOST handling.
        int symbolID = BattleManager.Instance.cardController.matchIndex;
        SymbolCalculateUtil.FindAndSortAllMatchedSymbol(BattleManager.Instance.cardController.symbolListA, BattleManager.Instance.cardController.symbolListB);           
        if (SymbolCalculateUtil.AscSort2MatchedSymbolID.Count > 0)
        {
            switch (BattleManager.Instance.cardController.hintType)
            {
            case HintType.LEAST:
                symbolID = SymbolCalculateUtil.AscSort2MatchedSymbolID.First();
                break;
            case HintType.MOST:
                symbolID = SymbolCalculateUtil.AscSort2MatchedSymbolID.Last();
                break;
            default:
                break;
            }
        }

        foreach (GameObject bottomCard in BattleManager.Instance.cardController.symbolListB)
        {                    
            if (bottomCard.GetComponent<Symbol>().symbolID == symbolID)
            {        
                // Passes the card's world position unscaled and direction 0, unlike
                // SetupMaskOnHint, which multiplies by 100.
                MonoSingleton<TutorialManager>.instance.ShowArrow(bottomCard.transform.position, 0);
                break;
            }
        }
    }

    /// <summary>
    /// Shows the arrow.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void ShowArrow(string[] parameters)
    {
        // Entries are x, y and direction; z is fixed at 0.
        MonoSingleton<TutorialManager>.instance.ShowArrow(new Vector3(float.Parse(parameters[0], CultureInfo.InvariantCulture), float.Parse(parameters[1], CultureInfo.InvariantCulture), 0f), float.Parse(parameters[2], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Hides the arrow.
    /// </summary>
    public static void HideArrow()
    {
        // Hides the arrow immediately; HideArrowWithDelay is the timed variant.
        MonoSingleton<TutorialManager>.instance.HideArrow();
    }

    /// <summary>
    /// Shows the arrow with delay.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void ShowArrowWithDelay(string[] parameters)
    {
        // Entries are x, y, direction and delay, all parsed before the wait begins.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedShowArrow(new Vector3(float.Parse(parameters[0], CultureInfo.InvariantCulture), float.Parse(parameters[1], CultureInfo.InvariantCulture), 0f), float.Parse(parameters[2], CultureInfo.InvariantCulture), float.Parse(parameters[3], CultureInfo.InvariantCulture)));
    }

    private static IEnumerator DelayedShowArrow(Vector3 position, float direction, float delay)
    {
        yield return new WaitForSeconds(delay);        
        MonoSingleton<TutorialManager>.instance.ShowArrow(position, direction);
    }

    /// <summary>
    /// Hides the arrow with delay.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void HideArrowWithDelay(string[] parameters)
    {
        // Only entry is the delay, counted in scaled time like the other delayed actions.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedHideArrow(float.Parse(parameters[0], CultureInfo.InvariantCulture)));
    }

    private static IEnumerator DelayedHideArrow(float delay)
    {
        yield return new WaitForSeconds(delay);        
        MonoSingleton<TutorialManager>.instance.HideArrow();
    }

    /// <summary>
    /// Setups the card layout.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public static void SetupCardLayout(string[] parameters)
    {
        // Every entry after the first is parsed as an int and kept in order, so {"TOP", "1", "12"}
        // yields the list [1, 12].
        List<int> list = new List<int>();
        for (var i = 1; i < parameters.Length; ++i)
        {
            list.Add(int.Parse(parameters[i]));
        }

        // The comparison is case-sensitive; only "TOP" and "BOTTOM" are accepted, and any other
        // value logs a warning and discards the list.
        if (parameters[0] == "TOP")
        {
            // These are static fields, so the list stays in place for later battles until it is
            // replaced.
            CardController.symbolListForTopCard = list;
        }
        else if (parameters[0] == "BOTTOM")
        {
            CardController.symbolListForBottomCard = list;
        }
        else
        {
            Debug.LogWarning("Invalid card type: " + parameters[0] + "is given.");
        }
    }

    public static void SelectLorvelinInStory(string[] parameters)
    {
    }

    /// <summary>
    /// Set by StartLorvelinSkillMonitor and cleared by StopLorvelinSkillMonitor, which stops the
    /// coroutine through it.
    /// </summary>
    private static Coroutine lorvelinSkillMonitorCoroutine;

    public static void StartLorvelinSkillMonitor(string[] parameters)
    {
        // Entries are the duration the hint stays visible and the interval it stays hidden, both
        // in seconds.
        lorvelinSkillMonitorCoroutine = MonoSingleton<TutorialManager>.instance.StartCoroutine(LorvelinSkillMonitor(float.Parse(parameters[0], CultureInfo.InvariantCulture), float.Parse(parameters[1], CultureInfo.InvariantCulture)));
    }

    private static IEnumerator LorvelinSkillMonitor(float duration, float interval)
    {
        // Only the first entry of the skill list is watched; with an empty list the coroutine ends
        // at once and shows nothing.
        if (UIManagerForBattle.Instance.uiLorvelinInbattle.lorvelinSkillList.Count > 0)
        {            
            UILorvelinSkillInBattle skill = UIManagerForBattle.Instance.uiLorvelinInbattle.lorvelinSkillList[0].GetComponent<UILorvelinSkillInBattle>();
            
            // hide message when skill is recharging
            while (true)
            {
                // A destroyed Unity component compares equal to null, which is how this check
                // notices that the skill UI has gone.
                if (skill != null)
                {
                    // Waits frame by frame while the skill is cooling or casting; any other state
                    // moves on to the hint loop.
                    if (skill.TheLorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.COOLING || skill.TheLorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.CASTING)
                    {
                        yield return null;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    // already destroyed
                    yield break;
                }
            }

            // Unscaled time keeps the hint cycle running at real speed even when SetTimeScale has
            // slowed the game.
            float lastShowTime = Time.unscaledTime;
            // With an interval of 3 seconds started at time 10, lastHideTime is 7, so 10 - 7 >= 3
            // holds and the hint shows on the first frame.
            float lastHideTime = Time.unscaledTime - interval; // to hint player to tap immediately
            bool isHintShown = false;

            while (true)
            {
                // While the skill is WAITING the hint alternates: visible for duration seconds,
                // then hidden for interval seconds.
                if (skill != null && skill.TheLorvelinSkill != null && skill.TheLorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.WAITING)
                {
                    if (!isHintShown)
                    {
                        // With duration 2 and interval 3, a hint shown at time 10 is hidden just
                        // after 12 and shown again from 15.
                        if (Time.unscaledTime - lastHideTime >= interval)
                        {
                            // The layout is built from fixed values passed through the same public
                            // actions a tutorial step would use.
                            SetForeground(new string[]{"common_dialogue_2", "-404", "234", "257.3", "150"});
                            SetContent(new string[]{"LOC_TUTORIAL_LEVEL3_TAPME", "-407", "229", "230", "140"});
                            SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "true"});
                            SetLocalPosition(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "30", "-57", "0"});
                            SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false"});
                            SetContentOutline(new string[]{"false"});
                            isHintShown = true;
                            lastShowTime = Time.unscaledTime;

                            // The mask is shown after the text and arrow are placed, and set up
                            // through the five-entry form so strength is given explicitly.
                            ShowMask();
                            SetupMask(new string[]{"-405", "18", "226", "396", "0.64"});
                        }
                    }
                    else
                    {
                        // Uses a strict greater-than test, whereas the show test uses
                        // greater-or-equal.
                        if (Time.unscaledTime - lastShowTime > duration)
                        {
                            // Empty names and zero rects clear the foreground and content that
                            // were set when the hint appeared.
                            SetForeground(new string[]{string.Empty, "0", "0", "0", "0"});
                            SetContent(new string[]{string.Empty, "0", "0", "0", "0"});
                            SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "false"});
                            SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false"});
                            isHintShown = false;
                            lastHideTime = Time.unscaledTime;
                        }
                    }
                }
                else if (skill.TheLorvelinSkill.CurrSkillState == LorvelinSkill.ESkillState.CASTING)
                {
                    // Once the skill is cast, the overlay is cleared and the monitor ends; in any
                    // state other than WAITING or CASTING it simply waits another frame.
                    HideMask();
                    SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "false"});
                    SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false"});
                    SetForeground(new string[]{string.Empty, "0", "0", "0", "0"});
                    SetContent(new string[]{string.Empty, "0", "0", "0", "0"});
                    break;
                }
                
                // Both branches re-evaluate on the next frame.
                yield return null;
            }
        }
    }

    public static void StopLorvelinSkillMonitor()
    {
        // The monitor is stopped through the Coroutine kept when it was started, and the UI
        // cleanup after it runs whatever the coroutine's state.
        if (lorvelinSkillMonitorCoroutine != null)
        {
            MonoSingleton<TutorialManager>.instance.StopCoroutine(lorvelinSkillMonitorCoroutine);
            lorvelinSkillMonitorCoroutine = null;
        }
        // Unlike StopSinggleMonitor this does not call HideArrow; it only deactivates the ArrowL
        // and ArrowR objects.
        HideMask();
        SetForeground(new string[]{string.Empty, "0", "0", "0", "0"});
        SetContent(new string[]{string.Empty, "0", "0", "0", "0"});
        SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "false"});
        SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false"});
    }

    public static void QuickChargeSkill()
    {
        // Asks the battle character to start its skill fully charged, which lets the monitor above
        // reach WAITING without the cooling wait.
        MonoSingleton<LorvelinInBattle>.instance.SetSkillStartWithFullyCharged();
    }

    /// <summary>
    /// Set by StartSinggleMonitor and cleared by StopSinggleMonitor, which stops the coroutine
    /// through it.
    /// </summary>
    private static Coroutine singgleMonitorCoroutine;

    public static void StartSinggleMonitor()
    {
        // Takes no parameters; the handle is stored so StopSinggleMonitor can end the polling
        // early.
        singgleMonitorCoroutine = MonoSingleton<TutorialManager>.instance.StartCoroutine(SinggleMonitor());
    }

    private static IEnumerator SinggleMonitor()
    {
        // only process for tutorial levels that have special cards, otherwise the time of first card will be eclipsed
        if (BattleManager.Instance.battleData.trickType != null && BattleManager.Instance.battleData.trickType.Length > 0)
        {        
            // Polls once per frame until the trick manager reports CHARGING, then sets up the
            // prompt once.
            while (true)
            {
                if (BattleManager.Instance.trickManager.trickState == TrickManager.ETrickSystemState.CHARGING) // that means skill trick is ready now
                {
                    // A time scale of 0.001 makes scaled time run a thousand times slower; nothing
                    // in this method restores it, so a later SetTimeScale call is needed.
                    SetTimeScale(new string[]{"0.001"});
                    // Goes through the five-entry form of SetupMask with every value at 0.
                    SetupMask(new string[]{"0", "0", "0", "0", "0"});
                    ShowArrow(new string[]{"4.0", "1.0", "0.9"});
                    SetForeground(new string[]{"common_dialogue_2", "-100", "260", "600", "180"});
                    SetContent(new string[]{"LOC_TUTORIAL_LEVEL9_SINGGLEREADY", "-60", "260", "500", "200"});
                    // Marks the moment the prompt appears, readable afterwards through
                    // stepStartTime.
                    RecordStepStartTime();
                    SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "true"});
                    SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false"});
                    SetContentOutline(new string[]{"false"});
                    // Leaves the loop so the prompt is set up a single time.
                    break;
                }
                
                yield return null;
            }
        }
    }

    public static void StopSinggleMonitor()
    {
        // As in StopLorvelinSkillMonitor, the coroutine is stopped through the Coroutine kept when
        // it was started, and the cleanup below runs regardless.
        if (singgleMonitorCoroutine != null)
        {
            MonoSingleton<TutorialManager>.instance.StopCoroutine(singgleMonitorCoroutine);
            singgleMonitorCoroutine = null;
        }
        // Clears mask, arrow, foreground, content and both arrow objects, whether or not the
        // prompt was ever shown.
        HideMask();
        HideArrow();
        SetForeground(new string[]{string.Empty, "0", "0", "0", "0"});
        SetContent(new string[]{string.Empty, "0", "0", "0", "0"});
        SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL", "false"});
        SetActive(new string[]{"UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR", "false"});
    }

    public static void SetTimeScale(string[] parameters)
    {
        // "1" restores normal speed and "0" stops scaled time; the change is global and outlasts
        // the tutorial step.
        Time.timeScale = float.Parse(parameters[0], CultureInfo.InvariantCulture);
    }
    
    public static void SetupBotForDuelTutorial()
    {
        // Sets the static duel flag before asking the main menu to show its duel hint.
        isDuelTutorial = true;
        MonoSingleton<GameManager>.instance.uisceneMainMenu.GetComponent<UISceneMainMenu>().ForceShowDuelHint();
    }

    public static void TriggerConditionalTutorials()
    {
        // Deferred through a coroutine so the checks run after the frame in which this is called.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(DelayedTriggerConditionalTutorials());
    }

    private static IEnumerator DelayedTriggerConditionalTutorials()
    {
        // waiting for main menu SetData to be invoked, which is 
        // triggered via UIManager.OnNextTANetAjaxFinished -> UIManager.RefreshAllUserData -> UISceneMainMenu.SetData
        yield return null; 
        // The footer-based triggers run only when a footer instance exists; otherwise just the
        // chapter checks below can fire.
        if (UIControlFooter.instance != null)
        {
            // Each trigger is fed its current value, here the count of power entries, with false
            // as the third argument.
            MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PowerCountTutorialTrigger), 
                                                              UserProfile.current.gameInfo.powerInfos.Count, false);
            MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(LorvelinLevelUpTutorialTrigger), UIControlFooter.instance.IsLorvelinLevelUPAble(), false);
            MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PowerLevelUpTutorialTrigger), UIControlFooter.instance.IsPowerLevelUPAble(), false);
        }

        // GetComponentInChildren skips inactive children by default, so an inactive level page
        // means the chapter triggers are not fired.
        UIControlLevelPage page = MonoSingleton<GameManager>.instance.uisceneStory.GetComponentInChildren<UIControlLevelPage>();
        if (page != null)
        {
            MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(ChapterReachStarTutorialTrigger), page.TreasureBox.starNum, false);
            // The boolean passed is whether the treasure box is in its COOLING state.
            MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(ChapterBoxCoolingTutorialTrigger), page.TreasureBox.state == UIControlTreasureBox.ETreasureState.COOLING, false);
        }
    }

    public static void SetupNotification()
    {
    }

    public static void ShowPauseButton(string[] parameters)
    {
        // Shows or hides the in-game menu button; bool.Parse throws on text other than "true" or
        // "false".
        UIGamePlayControl.Instance.menuButton.gameObject.SetActive(bool.Parse(parameters[0]));
    }

    /// <summary>
    /// Stays 0 until a purchase succeeds and then becomes 1; BuyGems returns at once while it is
    /// nonzero, so after a success further ModifyGem calls do nothing.
    /// </summary>
    public static int isModificationSuccess { get; private set; }
    public static void ModifyGem(string[] parameters)
    {
        // The single entry is the gem amount, parsed as an integer.
        MonoSingleton<TutorialManager>.instance.StartCoroutine(BuyGems(int.Parse(parameters[0])));
    }

    private static IEnumerator BuyGems(int amount)
    {
        if (isModificationSuccess != 0)
        {
            yield break;
        }
        // Waits one frame before building the request.
        yield return null;
        List<ItemInfo> items = new List<ItemInfo>();

        var ipParam = new Lorvelin.Net.PurchaseGemParameter();
        ipParam.amount = amount;

        // The network call returns an object that is itself run as a coroutine; yielding on it
        // resumes once the response has been handled.
        var ipResult = MonoSingleton<Lorvelin.Net.NetworkManager>.instance.SendMessage<Lorvelin.Net.IPurchaseGemAPI, Lorvelin.Net.PurchaseGemParameter, Lorvelin.Net.PurchaseGemResult>(ipParam);
        yield return MonoSingleton<TutorialManager>.instance.StartCoroutine(ipResult);

        // On error the flag stays 0 and a fresh attempt with the same amount is started through
        // ModifyGem, and this one ends.
        if (ipResult.hasError)
        {
            Debug.Log(string.Format("<color=red>purchase gem failed!</color>"));
            isModificationSuccess = 0;
            ModifyGem(new string[]{amount.ToString()});
            yield break;
        }
        
        // The gem total returned by the server is applied and saved before the flag is set to 1.
        UserProfileManager.instance.UpdateGem(ipResult.result.gem);
        UserProfileManager.instance.Save();
        isModificationSuccess = 1;
        Debug.Log(string.Format("<color=green>purchase gem success!</color>"));
    }

    public static void RestoreEnergyForLevel()
    {
        // The per-match cost comes from game config under "EnergyCostPerMatch".
        int energyCost = GameConfig.GetValue<int>("EnergyCostPerMatch");
        // With a cost of 5 and energy 3, ModifyEnergy(5) is called; with energy 5 or more nothing
        // changes.
        if (UserProfile.current.gameInfo.energy < energyCost)
        {
            UserProfileManager.instance.ModifyEnergy(energyCost);
        }
    }

    public static void SetupScrollRect(string[] parameters)
    {
        // Entries are the object path and two booleans for horizontal and vertical scrolling; any
        // other count does nothing.
        if (parameters.Length != 3)
        {
            return;
        }

        // The object is looked up once and its ScrollRect fetched; a missing ScrollRect leaves
        // scrolling unchanged.
        ScrollRect sr = GameObjectFinder.Find(parameters[0], true).GetComponent<ScrollRect>();
        if (sr != null)
        {
            sr.horizontal = bool.Parse(parameters[1]);
            sr.vertical = bool.Parse(parameters[2]);
        }
    }

    public static void AllowRetryLevel(string[] parameters)
    {
        if (parameters.Length != 1)
        {
            return;
        }

        // A static flag on the win dialog, so it stays in force for later wins until set again.
        UIDialogPVEWin.canRetryLevel = bool.Parse(parameters[0]);
    }

    public static void AllowGetDoubleReward(string[] parameters)
    {
        if (parameters.Length != 1)
        {
            return;
        }

        // Static like canRetryLevel, and kept until the next call sets it.
        UIDialogPVEWin.canGetDoubleReward = bool.Parse(parameters[0]);
    }

    /// <summary>
    /// Unscaled time of the last RecordStepStartTime call, which StartSinggleMonitor's coroutine
    /// also calls.
    /// </summary>
    public static float stepStartTime { get; private set; }
    public static void RecordStepStartTime()
    {
        // Unscaled time, so a slowed or paused time scale does not affect the recorded value.
        stepStartTime = Time.unscaledTime;
    }

    /// <summary>
    /// The first entry is the tutorial id; the rest are level ids, and any one of them with stars
    /// earned counts as completed.
    /// </summary>
    public static void StopTutorialIfPVELevelCompleted(string[] parameters)
    {
        bool isCompleted = false;
        // The level ids are checked in the order given, and the loop stops at the first completed
        // one.
        var reversedParams = parameters.Skip(1);
        foreach (var param in reversedParams) 
        {
            int levelId = int.Parse(param);
            // ContainsKey guards the lookup so levels never played are skipped rather than
            // throwing; a record with zero stars does not count.
            if (UserProfile.current.gameInfo.pveProgressInfos.ContainsKey(levelId) && UserProfile.current.gameInfo.pveProgressInfos[levelId].starRecord > 0)
            {
                isCompleted = true;
                break;
            }
        }

        // For {"7", "1001", "1002"} where level 1002 has 2 stars, tutorial 7 is marked completed
        // and the tutorial stops.
        if (isCompleted) 
        {
            // Completion is recorded before the tutorial is stopped, so the saved progress is
            // updated first.
            MarkAsCompleted(new string[]{ parameters[0] });
            MonoSingleton<TutorialManager>.instance.StopTutorial(true);
        }
    }
}
