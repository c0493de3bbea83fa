/*
 * Hosts the friends screen: it wires the back button, initialises its friends, search and message
 * panels, and follows FriendManager's friend-request events. Start subscribes three handlers, and
 * OnDestroy removes the same three. Pending request ids are kept in _requestIDs, and the prompt
 * and message tab stay enabled only while that list is non-empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Lorvelin.Net;

public class UISceneFriends : MonoBehaviour {
    public UIControlFriendTab uiControlFriendTab;

    [SerializeField]
    UIPanelFriendList uiPanelFriends;
    [SerializeField]
    UIPanelFriendSearch uiPanelSearch;
    [SerializeField]
    UIPanelFriendMessage uiPanelMessage;

    [SerializeField]
    GameObject _goPrompt;
    [SerializeField]
    Button _btnBack;

    List<string> _requestIDs = new List<string>();

	// Use this for initialization
	void Start () {
        // Going back shows the main menu, resets the analytics screen type and destroys this
        // screen, which runs OnDestroy.
        _btnBack.onClick.AddListener(delegate () {
            MonoSingleton<GameManager>.instance.uisceneMainMenu.SetActive(true);
            MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
            Destroy(gameObject);
        });

        Init();
        MonoSingleton<FriendManager>.instance.onFinishGetRequest += OnFinishGetRequest;
        MonoSingleton<FriendManager>.instance.onFinishAgree += OnFinishAgreeFriend;
        MonoSingleton<FriendManager>.instance.onFinishRefuse += OnFinishRefuseFriend;
    }

    void OnDestroy() {
        MonoSingleton<FriendManager>.instance.onFinishGetRequest -= OnFinishGetRequest;
        MonoSingleton<FriendManager>.instance.onFinishAgree -= OnFinishAgreeFriend;
        MonoSingleton<FriendManager>.instance.onFinishRefuse -= OnFinishRefuseFriend;
    }

    void Init() {
        uiControlFriendTab.onTabChanged = OnTabChange;
        uiControlFriendTab.ChangeToTab(FriendTabEntry.ETab.FRIENDS);

        uiPanelFriends.Init();
        uiPanelSearch.Init();

        uiPanelMessage.Init();
    }

    /// <summary>
    /// Shows the request prompt and enables the message tab together, or hides and disables both.
    /// </summary>
    void SetRequestPrompt(bool IsEnterable) {
        _goPrompt.SetActive(IsEnterable);

        FriendTabEntry messageTabEntry = uiControlFriendTab.friendTabEntrys.Find(s => s.tabType == FriendTabEntry.ETab.MESSAGE);
        if (messageTabEntry != null) {
            messageTabEntry.TabBtn.interactable = IsEnterable;
        }
    }

    void OnTabChange(FriendTabEntry.ETab selectedEntry) {
        AudioManager.Instance.PlaySFX("SFX_Button");
    }

    void OnFinishGetRequest(List<string> ids) {
        if (ids != null) {
            // Stores the list object itself, so later removals here also change the list that was
            // handed over. A null list keeps the old ids but still turns the prompt off.
            _requestIDs = ids;
        }

        bool IsEnterable = ids != null && ids.Count > 0;

        SetRequestPrompt(IsEnterable);
    }

    /// <summary>
    /// After a successful accept, the id leaves the pending list and the prompt is re-evaluated;
    /// failures change nothing. For example, with two pending requests, accepting one keeps the
    /// message tab enabled and accepting the second disables it.
    /// </summary>
    void OnFinishAgreeFriend(ErrorCode errorCode, string PlayfabID) {
        if (errorCode == ErrorCode.Success) {
            if (_requestIDs.Contains(PlayfabID)) {
                _requestIDs.Remove(PlayfabID);
            }

            bool IsEnterable = _requestIDs != null && _requestIDs.Count > 0;
            SetRequestPrompt(IsEnterable);
        }
    }

    /// <summary>
    /// Does the same bookkeeping as accepting, for a refused request.
    /// </summary>
    void OnFinishRefuseFriend(ErrorCode errorCode, string PlayfabID) {
        if (errorCode == ErrorCode.Success) {
            if (_requestIDs.Contains(PlayfabID)) {
                _requestIDs.Remove(PlayfabID);
            }

            bool IsEnterable = _requestIDs != null && _requestIDs.Count > 0;
            SetRequestPrompt(IsEnterable);
        }
    }
}
