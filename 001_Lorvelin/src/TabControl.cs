using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the panel of the selected tab and hides the others; onTabChanged(previous, current) is
/// raised on every change, also when the same tab is chosen again.
/// </summary>
public class TabControl : MonoBehaviour
{
    [SerializeField] private List<TabControlEntry> tabs = new List<TabControlEntry>();

    public event Action<TabControlEntry.ETab, TabControlEntry.ETab> onTabChanged;

    private TabControlEntry.ETab current;
    private readonly Dictionary<Transform, Vector3> startPositions = new Dictionary<Transform, Vector3>();

    void Awake()
    {
        foreach (TabControlEntry entry in tabs)
        {
            TabControlEntry.ETab type = entry.tabType;
            entry.TabBtn.onClick.AddListener(() => ChangeTab(type, true));
            startPositions[entry.TabBtn.transform] = entry.TabBtn.transform.localPosition;
            startPositions[entry.Panel.transform] = entry.Panel.transform.localPosition;
        }
    }

    /// <summary>
    /// showTabButtons lets the player switch tabs; without it only the chosen panel is offered.
    /// </summary>
    public void ChangeTab(TabControlEntry.ETab tab, bool showTabButtons)
    {
        foreach (TabControlEntry entry in tabs)
        {
            entry.Panel.SetActive(entry.tabType == tab);
            entry.TabBtn.gameObject.SetActive(showTabButtons);
        }
        TabControlEntry.ETab previous = current;
        current = tab;
        if (onTabChanged != null)
            onTabChanged(previous, tab);
    }

    public void ResetTabBtnPos()
    {
        foreach (TabControlEntry entry in tabs)
            entry.TabBtn.transform.localPosition = startPositions[entry.TabBtn.transform];
    }

    public void ResetPanelBtnPos()
    {
        foreach (TabControlEntry entry in tabs)
            entry.Panel.transform.localPosition = startPositions[entry.Panel.transform];
    }
}
