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
            O("Canvas/UISceneLogin", "UISceneLogin"),
        }).ToArray(),
        ["MainScenes"] = Common.Concat(new[]
        {
            O("GameManager", "GameManager"),
            O("LorvelinDataManager", "LorvelinDataManager"),
            O("EnergyManager", "EnergyManager"),
            O("UIContextManager", "UIContextManager"),
            O("TutorialManager", "TutorialManager"),
            O("LorvelinInBattle", "LorvelinInBattle"),
            O("GlobalUIHint", "GlobalUIHint"),
            O("LoadingManager", "LoadingManager"),
            O("BattleSession", "BattleManager"),
            O("BattleSession/CardContainer"),
            O("BattleSession/LorvelinCharacterBattleContainer", "UILorvelinCharacterInBattle"),
            O("UIManager", "Canvas", "UIManagerForBattle"),
            O("UIManager/UISceneMainMenu", "UISceneMainMenu"),
            O("UIManager/UISceneStory", "UISceneStory"),
            O("UIManager/UISceneDuel", "UISceneDuel"),
            O("UIManager/UIControlPlayerInfo", "UIControlPlayerInfo"),
            O("UIManager/DialogContainer"),
            O("UIManager/DialogContainer/UIDialogLoginReward", "UIDialogLoginReward"),
            O("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowL"),
            O("UIManager/TutorialPanel/TutorialCanvasGroup/TutorialFG/ArrowR"),
        }).ToArray(),
    };

    // Inspector values by "Class.field", set on each such component of a scene before its Awake;
    // a Func<Component, object> value is called to make the value (e.g. an array of built children).
    public static readonly Dictionary<string, object> Values = new Dictionary<string, object>
    {
        // Main menu buttons whose flash animators Update picks by index (0..4).
        ["UISceneMainMenu.buttonFlashAnimators"] = Kids<Animator>(5, "ButtonFlash"),
        // The seven day slots: each reward list's parent holds Day, ImgTitle and SunShineMask.
        ["UIDialogLoginReward.rewardLists"] = (Func<Component, object>)(c => Enumerable.Range(1, 7).Select(i =>
        {
            var day = Kid(c.transform, "Day" + i);
            foreach (var n in new[] { "Day", "ImgTitle", "SunShineMask" }) Kid(day.transform, n);
            return Kid(day.transform, "Rewards").transform;
        }).ToArray()),
    };

    static object Field(object o, string name, object value = null)
    {
        var f = o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (value != null) f.SetValue(o, value);
        return f.GetValue(o);
    }
    static GameObject Kid(Transform parent, string name) { var g = new GameObject(name); g.transform.SetParent(parent, false); return g; }
    static Func<Component, object> Kids<T>(int n, string name) where T : Component => c => Enumerable.Range(0, n).Select(i => Kid(c.transform, name + i).GetComponent<T>()).ToArray();

    // What prefab files hold beyond the class their name gives, by Resources path.
    public static readonly Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>
    {
        ["Prefabs/symbol"] = g => g.tag = "symbol",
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
    };

    public static void Register()
    {
        foreach (var s in Scenes) { var objs = s.Value; Headless.RegisterScene(s.Key, () => Build(objs)); }
        foreach (var p in Prefabs) Headless.RegisterPrefab(p.Key, p.Value);
    }

    // Builds objects (parents first) with the components whose classes are in the build; others are skipped.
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

    static readonly Assembly[] Assemblies = { typeof(MonoSingleton<>).Assembly, typeof(GameObject).Assembly };
    static Type Class(string name) => Assemblies.SelectMany(a => a.GetTypes())
        .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
}
