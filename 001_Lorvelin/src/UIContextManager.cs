using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen stack over the main menu. Push shows a screen and pauses the one below it; Pop hides
/// the top screen and resumes the one below. TopScreenType is the screen the player sees.
/// </summary>
public class UIContextManager : MonoSingleton<UIContextManager>
{
    private readonly List<KeyValuePair<GameObject, AnalyticsLogger.EScreenType>> stack = new List<KeyValuePair<GameObject, AnalyticsLogger.EScreenType>>();

    public AnalyticsLogger.EScreenType TopScreenType { get; set; } = AnalyticsLogger.EScreenType.MAIN_MENU;

    public void Push(GameObject screen, AnalyticsLogger.EScreenType type)
    {
        if (stack.Count > 0)
            View(stack[stack.Count - 1].Key, v => v.OnPause());
        stack.Add(new KeyValuePair<GameObject, AnalyticsLogger.EScreenType>(screen, type));
        screen.SetActive(true);
        TopScreenType = type;
    }

    public void Pop()
    {
        if (stack.Count == 0)
            return;
        GameObject top = stack[stack.Count - 1].Key;
        stack.RemoveAt(stack.Count - 1);
        if (top != null)
            top.SetActive(false);
        TopScreenType = stack.Count > 0 ? stack[stack.Count - 1].Value : AnalyticsLogger.EScreenType.MAIN_MENU;
        if (stack.Count > 0)
            View(stack[stack.Count - 1].Key, v => v.OnResume());
    }

    public void PopAll()
    {
        foreach (var s in stack)
            if (s.Key != null)
                s.Key.SetActive(false);
        stack.Clear();
        TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
    }

    public bool HasScreenInStack(AnalyticsLogger.EScreenType type)
    {
        return stack.Exists(s => s.Value == type);
    }

    private static void View(GameObject screen, System.Action<UIViewControlBase> call)
    {
        UIViewControlBase view = screen != null ? screen.GetComponent<UIViewControlBase>() : null;
        if (view != null)
            call(view);
    }
}
