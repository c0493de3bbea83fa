/*
 * Tab bar where each entry pairs a button with a panel. Selecting an entry hides the previous
 * panel, shows its own and reports the tab type through onTabChanged. ChangeToTab selects a tab by
 * type from code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlFriendTab : MonoBehaviour {
    [SerializeField]
    public List<FriendTabEntry> friendTabEntrys;
    public Callback<FriendTabEntry.ETab> onTabChanged;
    /// <summary>
    /// Null until the first selection. This class never hides panels at start, so the initial
    /// visibility comes from the scene.
    /// </summary>
    private FriendTabEntry preTabEntry;

    void Start() {
        foreach (FriendTabEntry entry in friendTabEntrys) {
            AddButtonListener(entry);
        }
    }

    void AddButtonListener(FriendTabEntry entry) {
        entry.TabBtn.onClick.AddListener(() => { SelectTab(entry); });
    }

    void SelectTab(FriendTabEntry selectedEntry) {
        if(preTabEntry != null) {
            preTabEntry.Panel.SetActive(false);
        }
        preTabEntry = selectedEntry;
        selectedEntry.Panel.SetActive(true);

        if(onTabChanged != null) {
            this.onTabChanged(selectedEntry.tabType);
        }
    }

    /// <summary>
    /// Every entry with a matching type is selected in list order. With duplicates, the last one
    /// stays visible and onTabChanged fires once per match. No match does nothing.
    /// </summary>
    public void ChangeToTab(FriendTabEntry.ETab entryTab) {
        foreach(FriendTabEntry entry in friendTabEntrys) {
            if(entry.tabType == entryTab) {
                SelectTab(entry);
            }
        }
    }
}

/// <summary>
/// Serializable so the entries can be edited in the Inspector.
/// </summary>
[Serializable]
public class FriendTabEntry {
    public enum ETab {
        FRIENDS = 0,
        SEARCH,
        MESSAGE
    }

    [SerializeField]
    GameObject panel;
    public GameObject Panel {
        get { return this.panel; }
    }

    [SerializeField]
    Button tabBtn;
    public Button TabBtn {
        get { return this.tabBtn; }
    }

    public ETab tabType;
}
