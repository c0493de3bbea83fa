// The scenes as their scene files would hold them: objects by path, tags, components by class name, inspector values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class SceneTable
{
    public record Obj(string Path, string[] Components, string Tag = null);
    static Obj O(string path, params string[] components) => new Obj(path, components);

    static readonly Obj[] Common =
    {
        new Obj("Main Camera", new[] { "Camera" }, "MainCamera"),
        O("EventSystem", "EventSystem"),
        new Obj("Localization", new[] { "LocalizationUniverse" }, "Localization"),
    };

    public static readonly Dictionary<string, Obj[]> Scenes = new Dictionary<string, Obj[]>
    {
        ["LoginScene"] = Common.Concat(new[]
        {
            O("AnalyticsLogger", "AnalyticsLogger"),
            O("LogManager", "LogManager", "SimpleS3Client"),
            O("Debugger", "Debugger"),
            O("AudioManager", "AudioManager"),
            O("Canvas", "Canvas"),
            O("Canvas/UISceneLogin/Buttons/Playground", "Button"),
            O("Canvas/UISceneLogin/Buttons/Facebook", "Button"),
            O("Canvas/UISceneLogin/Buttons/DeviceId", "Button"),
            O("Canvas/UISceneLogin/Buttons/PlayFab", "Button"),
            O("Canvas/UISceneLogin", "UISceneLogin"),
        }).ToArray(),
        // The older login scene the logout button loads: the login panel (username and password, register, guest) and guest mode.
        ["login"] = Common.Concat(new[]
        {
            O("Canvas", "Canvas"),
            O("Canvas/LoginPanel/LoginButton", "Button"),
            O("Canvas/LoginPanel/registerButton", "Button"),
            O("Canvas/LoginPanel/GuestButton", "Button"),
            O("Canvas/LoginPanel", "LoginPanel"),
            O("Canvas/GuestMode/GuestButton", "Button"),
            O("Canvas/GuestMode", "GuestMode"),
        }).ToArray(),
        ["MainScenes"] = Common.Concat(new[]
        {
            O("GameManager", "GameManager"),
            O("Debugger", "Debugger"),
            O("GameManager/uiDialogDuelRankingVC", "UIDialogDuelRanking"),
            O("GameManager/uiDialogDuelRankingVC/_uiPWWRanking", "UIDialogPWWRanking"),
            O("GameManager/uisceneEventMainVC", "UISceneEvent"),
            O("GameManager/uiSceneSelectPowerVC", "UISceneSelectPower"),
            O("GameManager/uiDialogEventRankingVC", "UIDialogEventsRanking"),
            O("GameManager/uiDialogDailySoloResult", "UIDialogDailySoloResult"),
            O("LorvelinDataManager", "LorvelinDataManager"),
            O("UIContextManager", "UIContextManager"),
            O("TutorialManager", "TutorialManager"),
            O("LorvelinInBattle", "LorvelinInBattle"),
            O("GlobalUIHint", "GlobalUIHint"),
            O("LoadingManager", "LoadingManager"),
            O("BattleSession", "BattleManager", "FuryModeController"),
            O("BattleSession/CardContainer"),
            O("BattleSession/battleStartCountdown", "BattleStartCountdown", "CountdownClip"),
            O("BattleSession/LorvelinCharacterBattleContainer", "UILorvelinCharacterInBattle"),
            O("BattleSession/uiSymbolComboScoreGroup", "UISymbolComboScoreGroup"),
            // The battle's mode HUD: names, portraits and the rival's powers in a duel, the score to beat in the Daily Solo.
            O("BattleSession/uiModesInGame", "UIComponentModesInGame"),
            O("UIManager", "Canvas", "UIManagerForBattle"),
            O("UIManager/uiLorvelinInbattle", "UILorvelinInBattle"),
            O("UIManager/UISceneMainMenu", "UISceneMainMenu"),
            O("UIManager/UISceneStory", "UISceneStory"),
            O("UIManager/UISceneStory/_levelPage/_levelItemScrollRect", "ScrollRect", "VTracer"),
            O("UIManager/UISceneStory/_levelPage/_levelItemScrollRect/Viewport/_levelItemContainer"),
            O("UIManager/UISceneStory/_levelPage", "UIControlLevelPage"),
            O("UIManager/UISceneStory/_levelPage/treasureBox", "UIControlTreasureBox"),
            O("UIManager/UISceneDuel", "UISceneDuel"),
            O("UIManager/UISceneDuel/uiControlduelMainPage", "UIControlDuelMainPage"),
            O("UIManager/UIControlPlayerInfo", "UIControlPlayerInfo"),
            O("UIManager/DialogContainer/UIDialogEditPlayerInfo", "UIDialogEditPlayerInfo"),
            O("UIManager/UISceneMainMenu/BtnLogout", "SimpleQuit", "Button"),
            O("UIManager/DialogContainer"),
            O("UIManager/DialogContainer/UIDialogLoginReward", "UIDialogLoginReward"),
            O("UIManager/DialogContainer/UIDialogBuyEnergy", "UIDialogBuyEnergy"),
            O("UIManager/UISceneBag", "UISceneBag"),
            // Each collection panel has its own card gallery with its own page indicator.
            O("UIManager/UISceneBag/_panelLorvelin/_uiControlCardGallery/_uiCardIndicator", "UICardIndicator"),
            O("UIManager/UISceneBag/_panelLorvelin/_uiControlCardGallery", "UIControlCardGallery"),
            O("UIManager/UISceneBag/_panelLorvelin", "UIPanelLorvelin"),
            O("UIManager/UISceneBag/_panelPower/_uiControlCardGallery/_uiCardIndicator", "UICardIndicator"),
            O("UIManager/UISceneBag/_panelPower/_uiControlCardGallery", "UIControlCardGallery"),
            O("UIManager/UISceneBag/_panelPower", "UIPanelPower"),
            O("UIManager/UISceneEventDailySolo", "UISceneEventDailySolo"),
            O("UIManager/TutorialPanel/TutorialCanvasGroup", "CanvasGroup"),
            O("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialMask", "Image", "Button"),
            O("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/Foreground", "Image"),
            O("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ContentOutline", "Image"),
            O("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/Content", "Text"),
            O("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/Arrow", "Image"),
            O("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL"),
            O("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR"),
        }).ToArray(),
    };

    // Inspector values by "Class.field", set on each such component of a scene before its Awake;
    // a Func<Component, object> value is called to make the value (e.g. an array of built children).
    public static readonly Dictionary<string, object> Values = new Dictionary<string, object>
    {
        // The battle's card controllers are set when a round starts; the scene holds none (a missing reference).
        ["FuryModeController.furyVFXGroup"] = (Func<Component, object>)(c => { var g = Kid(c.transform, "furyVFXGroup"); g.AddComponent<FuryClip>(); g.SetActive(false); return g; }),
        ["BattleManager.cardController"] = Missing("cardController"),
        ["BattleManager.cardControllerClassic"] = Missing("cardControllerClassic"),
        // The battle's intro/outro story panel, with its buttons.
        ["BattleManager.uiStoryDisplayPrefab"] = (Func<Component, object>)(c => Resources.Load("Prefabs/UIStoryDisplay", Class("UIStoryDisplay"))),
        // The pool of score popups over matched symbols, hidden until used.
        ["UISymbolComboScoreGroup.symbolComboScoreTexts"] = (Func<Component, object>)(c =>
        {
            var t = Class("UISymbolComboScore");
            var a = Array.CreateInstance(t, 8);
            for (int i = 0; i < a.Length; i++) { var g = Kid(c.transform, "comboScore" + i); a.SetValue(g.AddComponent(t), i); g.AddComponent<ComboScoreClip>(); g.SetActive(false); }
            return a;
        }),
        // The level list scrolls: a level item's tap asks the tracer three levels up for the list's speed.
        ["UIControlLevelPage._levelItemScrollRect"] = At<UnityEngine.UI.ScrollRect>("_levelItemScrollRect"),
        ["UIControlLevelPage._levelItemContainer"] = At<RectTransform>("_levelItemScrollRect/Viewport/_levelItemContainer"),
        ["VTracer._rect"] = (Func<Component, object>)(c => c.GetComponent<UnityEngine.UI.ScrollRect>()),
        // The chapter's three star boxes on the level page.
        ["UIControlTreasureBox._btnBoxList"] = (Func<Component, object>)(c => Enumerable.Range(1, 3).Select(i =>
        {
            var b = Kid(Kid(c.transform, "Box" + i).transform, "Button").AddComponent<UnityEngine.UI.Button>();
            Set(b.gameObject.AddComponent(Class("UIControlBoxBtn")), "_btnBox", b);
            return b;
        }).ToList()),
        // Main menu buttons whose flash animators Update picks by index (0..4).
        ["UISceneMainMenu.buttonFlashAnimators"] = Kids<Animator>(5, "ButtonFlash"),
        // The big character's prefab, the debug prefab, the log store's address and the mixer asset with its exposed volumes.
        ["UISceneMainMenu._BigLorvelin"] = (Func<Component, object>)(c => Resources.Load<GameObject>("Prefabs/UIBigLorvelinController")),
        ["GameManager.cheat"] = (Func<Component, object>)(c => Resources.Load<GameObject>("Prefabs/DebugForTest")),
        // The shop screen's template; the energy dialog and the collection start hidden until pushed.
        ["GameManager.uisceneShop"] = (Func<Component, object>)(c => Resources.Load<GameObject>("Prefabs/UISceneShop")),
        ["UIDialogBuyEnergy._btnClose"] = (Func<Component, object>)Hide,
        ["UISceneBag._btnBack"] = (Func<Component, object>)Hide,
        // The collection panels' lines for a skill's parameters, and their own card-count bars.
        ["UIPanelLorvelin._listLevelUpTxt"] = Many("_listLevelUpTxt", 3),
        ["UIPanelPower._listLevelUpTxt"] = Many("_listLevelUpTxt", 3),
        ["UIPanelLorvelin._levelBar"] = Own("_levelBar", "UIControlLevelUpBar"),
        ["UIPanelPower._levelBar"] = Own("_levelBar", "UIControlLevelUpBar"),
        // The battle's passive power icons: a position for each of the footer's two power slots; the rival's two power icons.
        ["UILorvelinInBattle.passiveSkillPosList"] = (Func<Component, object>)(c => new List<Vector3> { new Vector3(-120, -140, 0), new Vector3(120, -140, 0) }),
        // The power buttons' template, whose button casts its power.
        ["UILorvelinInBattle.lorvelinSkillPrefab"] = (Func<Component, object>)(c => Resources.Load<GameObject>("lorvelinSkillPrefab")),
        ["UIComponentModesInGame._imgRivalSkills"] = Many("_imgRivalSkills", 2),
        // The chosen powers' two slots.
        ["UISceneSelectPower._selectedPowerList"] = Many("_selectedPowerList", 2),
        // Footers that are the screen's own part, not another screen's.
        ["UISceneEventDailySolo._uiFooter"] = Footer("_uiFooter"),
        ["UISceneEvent._uiFooter"] = Footer("_uiFooter"),
        ["UIControlLevelPage._footer"] = Footer("_footer"),
        ["UIControlDuelMainPage._uiControlFooter"] = Footer("_uiControlFooter"),
        // Own-rank rows that are the screen's own part.
        ["UIDialogDuelRanking._ownRankCell"] = Own("_ownRankCell", "UIControlDuelRankCell"),
        ["UIDialogPWWRanking._ownrankCell"] = Own("_ownrankCell", "UIControlDuelRankCell"),
        ["UIDialogEventsRanking._ownrankCell"] = Own("_ownrankCell", "UIControlDuelRankCell"),
        // The rankings, the event screens and the event result start hidden until opened.
        ["UIDialogDuelRanking._btnClose"] = (Func<Component, object>)Hide,
        ["UIDialogEventsRanking._btnClose"] = (Func<Component, object>)Hide,
        ["UISceneEvent._btnReturn"] = (Func<Component, object>)Hide,
        ["UIDialogDailySoloResult._btnClose"] = (Func<Component, object>)Hide,
        // The daily solo screen (hidden until pushed) and its five reward tiers: a title, a score, a reward cell and a goal row each.
        ["UISceneEventDailySolo._btnReturn"] = (Func<Component, object>)Hide,
        ["UISceneEventDailySolo._txtTopTitle"] = Many("_txtTopTitle", 5),
        ["UISceneEventDailySolo._txtScoreToBeat"] = Many("_txtScoreToBeat", 5),
        ["UISceneEventDailySolo._rewardCellList"] = Many("_rewardCellList", 5),
        ["UISceneEventDailySolo._rtfGoalContents"] = Many("_rtfGoalContents", 5),
        ["SimpleS3Client.url"] = "https://lorvelin-logs.s3.example",
        ["AudioManager.audioMixer"] = (Func<Component, object>)(c => { var m = new UnityEngine.Audio.AudioMixer(); m.SetFloat("BGMVolume", 0); m.SetFloat("SFXVolume", 0); return m; }),
        // The seven day slots: each reward list's parent holds Day, ImgTitle and SunShineMask.
        ["UIDialogLoginReward.rewardLists"] = (Func<Component, object>)(c => Enumerable.Range(1, 7).Select(i =>
        {
            var day = Kid(c.transform, "Day" + i);
            foreach (var n in new[] { "Day", "ImgTitle", "SunShineMask" }) Kid(day.transform, n);
            return Kid(day.transform, "Rewards").transform;
        }).ToArray()),
        // The login channel buttons sit in the panel the scene hides while a channel logs in.
        ["UISceneLogin._rtfButtons"] = (Func<Component, object>)(c => c.transform.Find("Buttons")),
        ["UISceneLogin._btnLoginWithPlayground"] = At<UnityEngine.UI.Button>("Buttons/Playground"),
        ["UISceneLogin._btnLoginWithFacebook"] = At<UnityEngine.UI.Button>("Buttons/Facebook"),
        ["UISceneLogin._btnLoginWithDeviceId"] = At<UnityEngine.UI.Button>("Buttons/DeviceId"),
        ["UISceneLogin._btnLoginWithPlayFab"] = At<UnityEngine.UI.Button>("Buttons/PlayFab"),
        // The login panel's buttons; its register toggle shows the e-mail field and the Register button.
        ["LoginPanel.LoginButton"] = (Func<Component, object>)(c => c.transform.Find("LoginButton").gameObject),
        ["LoginPanel.registerButton"] = (Func<Component, object>)(c => c.transform.Find("registerButton").gameObject),
        ["LoginPanel.registerToggle"] = (Func<Component, object>)(c =>
        {
            var t = Kid(c.transform, "registerToggle").AddComponent<UnityEngine.UI.Toggle>();
            t.onValueChanged.AddListener(on => { ((GameObject)Field(c, "emailObj")).SetActive(on); ((GameObject)Field(c, "registerButton")).SetActive(on); });
            return t;
        }),
        // The name dialog's portraits to choose from; it starts hidden (the top bar's portrait pushes it).
        ["UIDialogEditPlayerInfo._portraitList"] = (Func<Component, object>)(c => Enumerable.Range(1, 2).Select(i =>
        {
            var g = Kid(c.transform, "Portrait" + i);
            g.AddComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Portraits/Portrait" + i);
            return g;
        }).ToList()),
        ["UIDialogEditPlayerInfo._btnClose"] = (Func<Component, object>)(c => { c.gameObject.SetActive(false); Field(Headless.FindByPath("GameManager").GetComponent("GameManager"), "uiDialogEditPlayerInfo", c); return null; }),
        // The logout button's click calls SimpleQuit.LogOut (a persistent listener).
        ["Button.<onClick>k__BackingField"] = (Func<Component, object>)(c =>
        {
            var b = (UnityEngine.UI.Button)c;
            if (b.name == "BtnLogout") b.onClick.AddListener(b.GetComponent<SimpleQuit>().LogOut);
            if (LoginCalls.TryGetValue(b.name, out var call)) b.onClick.AddListener(() => b.transform.parent.gameObject.SendMessage(call, SendMessageOptions.RequireReceiver));
            return b.onClick;
        }),
    };

    // The login scene's buttons call their panel's method (persistent listeners), by the button's name.
    static readonly Dictionary<string, string> LoginCalls = new Dictionary<string, string> { ["LoginButton"] = "OnClickLogin", ["registerButton"] = "OnClickRegister", ["GuestButton"] = "GuestLogin" };
    static Func<Component, object> At<T>(string path) where T : Component => c => c.transform.Find(path).GetComponent<T>();
    static object Field(object o, string name, object value = null)
    {
        var f = o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (value != null) f.SetValue(o, value);
        return f.GetValue(o);
    }
    // A field left empty in the scene: a destroyed object, null to the game, that the start's filling leaves alone.
    static Func<Component, object> Missing(string field) => c =>
    {
        var g = new GameObject(field);
        var x = g.AddComponent(c.GetType().GetField(field).FieldType);
        UnityEngine.Object.DestroyImmediate(g);
        return x;
    };
    static Func<Component, object> Own(string name, string component) => c => Kid(c.transform, name).AddComponent(Class(component));
    // A screen's own footer; its level-up hint starts hidden until UpdateLevelBar shows it.
    static Func<Component, object> Footer(string name) => c =>
    {
        var f = (Component)Own(name, "UIControlFooter")(c);
        var hint = Kid(f.transform, "_lorvelinLevelUpPrompt").AddComponent<UnityEngine.UI.Image>();
        hint.gameObject.SetActive(false);
        Set(f, "_lorvelinLevelUpPrompt", hint);
        // Its own character slot and its power slots 0 and 1.
        Set(f, "_chooseCharacterItem", Own("_chooseCharacterItem", "UIControlPrepareBattleCharacterItem")(f));
        var powers = (Array)Many("_choosePowerItem", 2)(f);
        Field(powers.GetValue(1), "_slotIndex", 1);
        Set(f, "_choosePowerItem", powers);
        return f;
    };
    static object Hide(Component c) { c.gameObject.SetActive(false); return null; }
    static void Icons(GameObject g)
    {
        foreach (var f in new[] { "_imgIconList", "_imgGOList" }) Set(g, g.GetComponent<MonoBehaviour>().GetType().Name, f, Enumerable.Range(1, 3).Select(i => Kid(g.transform, "Icon" + i)).ToList());
    }
    // Sets a field of the named game class on g or under it, where it has that field.
    static void Set(GameObject g, string cls, string field, object v)
    {
        var c = g.GetComponent(cls);
        c?.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(c, v);
        foreach (Transform t in g.transform) Set(t.gameObject, cls, field, v);
    }
    static GameObject Kid(Transform parent, string name) { var g = new GameObject(name); g.transform.SetParent(parent, false); return g; }
    static Func<Component, object> Kids<T>(int n, string name) where T : Component => c => Enumerable.Range(0, n).Select(i => Kid(c.transform, name + i).GetComponent<T>()).ToArray();

    // What prefab files hold beyond the class their name gives, by Resources path.
    public static readonly Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>
    {
        ["Prefabs/symbol"] = g =>
        {
            g.tag = "symbol";
            Kid(g.transform, "icon").AddComponent<SpriteRenderer>();
            Set(g.GetComponent("Symbol"), "comboVFXs", new[] { new GameObject("combo1"), new GameObject("combo2") });
            Set(g.GetComponent("Symbol"), "matchChainAudios", new[] { new AudioClip(), new AudioClip(), new AudioClip() });
            g.AddComponent<SymbolClips>();
        },
        // The result dialogs: three stars, goal slots, reward slots.
        // The win dialog: each drop zone has a shadow and a trail, the opened box a particle effect; a thrown reward is an icon, a card frame and a count on a loft with a trail.
        ["UIDialogPVEWin"] = g =>
        {
            Fill(g, "UIDialogPVEWin", "imgGoalSlots", "imgGoalTicks", "tfIconContainers", "txtRewardCounts", "dropZones", "rankStars", "rankStarVFXs");
            for (int i = 0; i < 3; i++) { var z = g.transform.Find("dropZones" + i); Kid(z, "Shadow").AddComponent<CanvasGroup>(); Kid(z, "Trail").AddComponent<TrailRenderer>(); }
            Set(g.GetComponent("UIDialogPVEWin"), "boxItemPrefab", Resources.Load<GameObject>("PVEWinRewardItem"));
            g.transform.Find("boxOpenVFXObj").gameObject.AddComponent<ParticleSystem>();
        },
        ["PVEWinRewardItem"] = g =>
        {
            var upper = Kid(Kid(g.transform, "Loft").transform, "UpperLayer").transform;
            Kid(upper, "ItemIcon").AddComponent<UnityEngine.UI.Image>();
            Kid(upper, "CardBG").AddComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
            Kid(upper, "Quantity").AddComponent<UnityEngine.UI.Text>();
            Kid(g.transform.Find("Loft"), "item_trail").AddComponent<ParticleSystem>();
        },
        ["UIDialogPVELose"] = g => Fill(g, "UIDialogPVELose", "imgGoalSlots", "imgGoalTicks", "imgGoalCrosses"),
        // The card prefab: a shadow child; its card class (normal or classic) is added by the game.
        ["Prefabs/Card"] = g => { UnityEngine.Object.DestroyImmediate(g.GetComponent("Card")); Kid(g.transform, "shadow"); },
        // A goal's row in the battle: its icon and its count.
        ["Prefabs/LootItem"] = g => { Kid(g.transform, "icon").AddComponent<UnityEngine.UI.Image>(); Kid(g.transform, "count").AddComponent<UnityEngine.UI.Text>(); },
        ["UIControlLevelItem"] = g => Fill(g, "UIControlLevelItem", "_imgStars"),
        // A power's cast effect is a particle system.
        ["VFX_Power_1001"] = Vfx, ["VFX_Power_1005"] = Vfx, ["VFX_Power_2001"] = Vfx, ["VFX_Power_2002"] = Vfx,
        ["Prefabs/UIStoryDisplay"] = g => g.AddComponent<StoryButtons>(),
        ["lorvelinSkillPrefab"] = g => { g.AddComponent(Class("UILorvelinSkillInBattle")); g.AddComponent<SkillButton>(); },
        ["UIControlDuelRecordItem"] = Add("UIControlDuelBattleCell"),
        ["UIControlRankingCell"] = Add("UIControlDuelRankCell"),
        // The duel result dialogs: two skill slots a side (lists here).
        ["UIDialogDuelResult"] = g => Fill(g, "UIDialogDuelResult", "_imgOwnSkills", "_txtOwnSkillLevels", "_gameObjOwnSkillLevels", "_imgRivalSkills", "_txtRivalSkillLevels", "_gameObjRivalSkillLevels"),
        ["UIDialogDuelResult_Draw"] = g => { Add("UIDialogDuelResult")(g); Fill(g, "UIDialogDuelResult", "_imgOwnSkills", "_txtOwnSkillLevels", "_gameObjOwnSkillLevels", "_imgRivalSkills", "_txtRivalSkillLevels", "_gameObjRivalSkillLevels"); },
        ["UIDialogDuelResult_Lose"] = g => { Add("UIDialogDuelResultLose")(g); Fill(g, "UIDialogDuelResultLose", "_imgOwnSkills", "_txtOwnSkillLevels", "_goOwnSkillLevels", "_imgRivalSkills", "_txtRivalSkillLevels", "_gameObjRivalSkillLevels"); },
        ["UIDialogDuelResult_Unknown"] = g => { Add("UIDialogDuelResultUnknown")(g); Fill(g, "UIDialogDuelResultUnknown", "_imgOwnSkills", "_txtOwnSkillLevels", "_gameObjOwnSkillLevels"); },
        ["UIDialogDuelReward"] = g => Add("UIRewardCell")(g.transform.Find("_goRewardCell").gameObject),
        // The daily solo reward dialog's rank sprites, one for each band of the reward table.
        ["UIDialogDailySoloReward"] = g => Set(g, "UIDialogDailySoloReward", "_spRankList", Enumerable.Range(1, 4).Select(i => Resources.Load<Sprite>("_spRankList" + i)).ToList()),
        // The friends screen: its class, and a tab button for each of its three panels (only the first shown).
        ["UISceneFriend"] = g =>
        {
            var scene = Class("UISceneFriends") is Type t ? g.AddComponent(t) : null;
            if (scene == null) return;
            var tab = (Component)Field(scene, "uiControlFriendTab");
            var entries = (System.Collections.IList)Field(tab, "friendTabEntrys");
            foreach (var (panel, i) in new[] { "uiPanelFriends", "uiPanelSearch", "uiPanelMessage" }.Select((p, i) => (p, i)))
            {
                var e = Activator.CreateInstance(entries.GetType().GetGenericArguments()[0]);
                var go = ((Component)Field(scene, panel)).gameObject;
                go.SetActive(i == 0);
                Field(e, "panel", go);
                Field(e, "tabBtn", Kid(tab.transform, "Tab" + panel.Substring(7)).AddComponent<UnityEngine.UI.Button>());
                Field(e, "tabType", Enum.ToObject(e.GetType().GetField("tabType").FieldType, i));
                entries.Add(e);
            }
        },
        // Shop tiles: one icon a box, gem or gold order (1-based).
        ["UIControlBoxItem"] = Icons, ["UIControlGemItem"] = Icons, ["UIControlGoldItem"] = Icons, ["DialogBuyGold"] = Icons, ["DialogBuyBox"] = Icons,
        // A collection card has its own card-count bar.
        ["UIControlCard"] = g => Set(g, "UIControlCard", "_levelBar", Own("_levelBar", "UIControlLevelUpBar")(g.transform)),
        // The level-up dialog's lines for a skill's parameters: a description and a new value each.
        ["UIDialogLevelUp"] = g => Fill(g, "UIDialogLevelUp", "_listLevelUpDescTxt", "_listLevelUpUpdateTxt"),
        // The opened box's lid sprites, three for each box type.
        ["UISceneOpenBox"] = g => { foreach (var f in new[] { "_spListNormalBox", "_spListSilverBox", "_spListGoldBox" }) Set(g, "UIControlBox", f, Enumerable.Range(1, 3).Select(i => Resources.Load<Sprite>(f + i)).ToList());
            foreach (var n in new[] { "_goOpenBoxVFX", "_goLightVFX", "_goContinueOpenVFX" }) g.transform.Find(n)?.gameObject.AddComponent<ParticleSystem>();
            // Card end points: a row of four, and five centred slots for shorter rows.
            var ends = Enumerable.Range(0, 9).Select(i => (RectTransform)Kid(g.transform, "_rtfEnd" + i).transform).ToList();
            Set(g, "UISceneOpenBox", "_rtfFlyEndList", ends.Take(4).ToList()); Set(g, "UISceneOpenBox", "_rtfSpecialEndList", ends.Skip(4).ToList()); Set(g, "UISceneOpenBox", "_rtfAllEndList", ends); },
    };
    static void Vfx(GameObject g) => g.AddComponent<ParticleSystem>();
    static Action<GameObject> Add(string component) => g => { var t = Class(component); if (t != null) g.AddComponent(t); };

    // Game classes are named, not referenced, here.
    static void Set(Component c, string field, object value) => c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, value);
    // Gives each named array field of the component three children of its element type.
    static void Fill(GameObject g, string component, params string[] fields)
    {
        var c = g.GetComponent(component);
        foreach (var n in fields) c.GetType().GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, Many(n, 3)(c));
    }
    // n children for the component's array or list field, of its element type.
    static Func<Component, object> Many(string field, int n) => c =>
    {
        var f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
        var type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
        var items = Array.CreateInstance(type, n);
        for (int i = 0; i < n; i++)
        {
            var kid = Kid(c.transform, f.Name + i);
            items.SetValue(type == typeof(GameObject) ? kid : type == typeof(Transform) ? kid.transform : (object)kid.AddComponent(type), i);
        }
        return f.FieldType.IsArray ? items : Activator.CreateInstance(f.FieldType, items);
    };

    static string Get(GameObject g, string component, string member)
    {
        var c = g.GetComponent(component);
        return (c.GetType().GetField(member)?.GetValue(c) ?? c.GetType().GetProperty(member)?.GetValue(c))?.ToString();
    }

    // The start countdown's animator: its 3-2-1-go clip ends with PlayAudioGo and Stop.
    public class CountdownClip : MonoBehaviour
    {
        float played;
        void OnEnable() => played = 0;
        void Update()
        {
            if (Get(gameObject, "BattleStartCountdown", "isPlaying") == "True" && (played += Time.deltaTime) >= 3) { gameObject.SendMessage("PlayAudioGo", SendMessageOptions.RequireReceiver); gameObject.SendMessage("Stop", SendMessageOptions.RequireReceiver); }
        }
    }

    // A score popup's animator: its clip ends with ShowComboScoreFinish.
    public class ComboScoreClip : MonoBehaviour
    {
        float left;
        void OnEnable() => left = 0.8f;
        void Update() { if (left > 0 && (left -= Time.deltaTime) <= 0) gameObject.SendMessage("ShowComboScoreFinish", SendMessageOptions.RequireReceiver); }
    }

    // The fury effect's looping clip: each loop ends with the FURY_OVER event.
    public class FuryClip : MonoBehaviour
    {
        float played;
        void Update() { if ((played += Time.deltaTime) >= 1) { played = 0; LeanTween.dispatchEvent((int)ELTEvents.FURY_OVER); } }
    }

    // The story panel's buttons as its prefab wires them: a tap on the panel shows the next line, Skip ends the story.
    public class StoryButtons : MonoBehaviour
    {
        void Awake()
        {
            foreach (var (name, call) in new[] { ("Next", "OnClickNext"), ("Skip", "OnSkip") })
                Kid(transform, name).AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => gameObject.SendMessage(call, SendMessageOptions.RequireReceiver));
        }
    }

    // The power button's click calls its UILorvelinSkillInBattle.onClickSkill (the prefab's persistent listener).
    public class SkillButton : MonoBehaviour
    {
        void Awake() => ((UnityEngine.UI.Button)Field(gameObject.GetComponent("UILorvelinSkillInBattle"), "skillButton")).onClick.AddListener(() => gameObject.SendMessage("onClickSkill", SendMessageOptions.RequireReceiver));
    }

    // The symbol prefab's animator: its match/disappear clip ends with FinishEliminate, its wrong-click clip with FinishWrongState.
    public class SymbolClips : MonoBehaviour
    {
        string last;
        float left;
        void Update()
        {
            var state = Get(gameObject, "Symbol", "SymbolState");
            if (state != last) { last = state; left = state == "ELIMINATING" ? 0.5f : state == "WRONGCLICKED" ? 0.3f : 0; }
            if (left > 0 && (left -= Time.deltaTime) <= 0) gameObject.SendMessage(state == "ELIMINATING" ? "FinishEliminate" : "FinishWrongState", SendMessageOptions.RequireReceiver);
        }
    }

    public static void Register()
    {
        foreach (var s in Scenes) { var objs = s.Value; Headless.RegisterScene(s.Key, () => Build(objs)); }
        foreach (var p in Prefabs) Headless.RegisterPrefab(p.Key, p.Value);
    }

    // Builds objects (parents first) with the components whose classes are found; others are skipped.
    public static void Build(IEnumerable<Obj> objs)
    {
        var roots = new Dictionary<string, GameObject>();
        foreach (var o in objs)
        {
            var parts = o.Path.Split('/');
            if (!roots.TryGetValue(parts[0], out var go)) roots[parts[0]] = go = new GameObject(parts[0]);
            foreach (var part in parts.Skip(1))
            {
                var t = go.transform.Find(part);
                if (t == null) { t = new GameObject(part).transform; t.SetParent(go.transform, false); }
                go = t.gameObject;
            }
            if (o.Tag != null) go.tag = o.Tag;
            foreach (var type in o.Components.Select(Class).Where(t => t != null))
            {
                var c = go.AddComponent(type);
                foreach (var v in Values.Where(v => v.Key.StartsWith(type.Name + ".")))
                    type.GetField(v.Key.Substring(type.Name.Length + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?.SetValue(c, v.Value is Func<Component, object> make ? make(c) : v.Value);
            }
        }
    }

    static readonly Assembly[] Assemblies = { typeof(MonoSingleton<>).Assembly, typeof(GameObject).Assembly, typeof(SceneTable).Assembly };
    static Type Class(string name) => Assemblies.SelectMany(a => a.GetTypes())
        .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
}
