/*
 * Lists friend candidates in the friends screen: either recommended players or one player found by
 * name. Init and the refresh button start FriendManager's recommend coroutine and subscribe
 * OnFinishRefresh, while the search button starts its search coroutine and subscribes
 * OnFinishSearch. Each handler unsubscribes itself on its first call, clears the old cells and
 * builds one UIControlFriendCell per result under _rtfContent. The loading overlay shown by the
 * buttons is hidden when results arrive; after a refresh it is hidden only once the friend-list
 * panel has also finished.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Lorvelin;
using Lorvelin.Net;
using Lorvelin.Net.Channel;

public class UIPanelFriendSearch : MonoBehaviour {

    private const string FRIEND_CELL = "UIControlFriendCell";

    [SerializeField]
    private Button _btnSearch;
    [SerializeField]
    private Button _btnRefresh;

    [SerializeField]
    private InputField _ipfSearchName;

    [SerializeField]
    public RectTransform _rtfContent;

    /// <summary>
    /// Holds only the cells created here; Clear destroys these and leaves other children of
    /// _rtfContent in place.
    /// </summary>
    List<UIControlFriendCell> uiControlFriendCells = new List<UIControlFriendCell>();
    /// <summary>
    /// Static, and read together with UIPanelFriendList.IsInitEnd so that the shared loading
    /// overlay is hidden only after both panels have loaded.
    /// </summary>
    public static bool IsInitEnd = false;

    // Use this for initialization
    void Start () {
        _btnSearch.onClick.AddListener(OnClickSearch);
        _btnRefresh.onClick.AddListener(OnClickRefresh);
    }

    // Update is called once per frame
    void Update () {
		
	}

    // create and setup a cell to display search result
    void CreateFriendCell(Lorvelin.Net.Channel.Friend friendInfo) {
        UnityEngine.Object friendCellPrefab = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(FRIEND_CELL, true, true);
        GameObject obj = Instantiate(friendCellPrefab) as GameObject;
        obj.transform.SetParent(_rtfContent);
        // Each new cell goes to sibling index 1, after the first child, so cells end up in reverse
        // creation order. For example, creating A, B and C gives: first child, C, B, A.
        obj.GetComponent<RectTransform>().SetSiblingIndex(1);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        UIControlFriendCell uiController = obj.GetComponent<UIControlFriendCell>();
        uiController.Init(friendInfo, UIControlFriendCell.ECellLayoutType.AddFriend);
        uiControlFriendCells.Add(uiController);
    }

    public void Init() {
        IsInitEnd = false;
        // The coroutine runs on FriendManager, not on this panel.
        MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunRefreshRecommendFriend());
        MonoSingleton<FriendManager>.instance.onFinishRecommendFriends += OnFinishRefresh;
    }

    void Clear() {
        foreach (UIControlFriendCell uiController in uiControlFriendCells) {
            Destroy(uiController.gameObject);
        }
        uiControlFriendCells.Clear();
    }
            
    // Search Friend
    void OnClickSearch() {
        // play button sound
        AudioManager.Instance.PlaySFX("SFX_Button");

        // Whitespace-only names are rejected with a hint; the search itself still receives the
        // untrimmed text.
        if (_ipfSearchName.text.Trim() != string.Empty) {
            MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunSearchFriend(_ipfSearchName.text));
            MonoSingleton<FriendManager>.instance.onFinishSearch += OnFinishSearch;

            MonoSingleton<LoadingManager>.instance.ShowLoading();
            MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        } else {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NAME_LENGTH"));
        }
    }

    // Refresh recommanded friend
    void OnClickRefresh() {
        // play button sound
        AudioManager.Instance.PlaySFX("SFX_Button");

        MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunRefreshRecommendFriend());
        MonoSingleton<FriendManager>.instance.onFinishRecommendFriends += OnFinishRefresh;

        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
    }

    // Search friend callback
    void OnFinishSearch(bool isSuccessFind, AccountInfo info) {
        // Unsubscribing first makes the handler fire only once per search.
        MonoSingleton<FriendManager>.instance.onFinishSearch -= OnFinishSearch;

        if (!isSuccessFind) {
            MonoSingleton<LoadingManager>.instance.HideLoading();
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_NOTIFICATION1"));
            return;
        }

        Clear();

        _ipfSearchName.text = string.Empty;

        // found friend, display it
        Lorvelin.Net.Channel.Friend friend = new Lorvelin.Net.Channel.Friend();
        friend.name = info.nickName;
        friend.internalId = info.userId;
        // The loading overlay stays up until the player's icon and duel points arrive; only then
        // is the cell built.
        MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo(new Callback<SimplifiedPlayerInfo>((s) => {
            MonoSingleton<LoadingManager>.instance.HideLoading();
            friend.icon = s.iconId;
            friend.name = info.nickName;
            friend.duelPoint = s.duelPoint;
            CreateFriendCell(friend);
        }), info.userId);
    }

    // refresh recommended friend callback
    void OnFinishRefresh(List<SimplifiedPlayerInfo> infos) {
        // Marks this panel done; the overlay hides here only if the friend list has already
        // finished.
        IsInitEnd = true;
        if (UIPanelFriendList.IsInitEnd && IsInitEnd)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
        }
        MonoSingleton<FriendManager>.instance.onFinishRecommendFriends -= OnFinishRefresh;

        // clear ui cells
        Clear();

        foreach (SimplifiedPlayerInfo info in infos) {
            Lorvelin.Net.Channel.Friend friend = new Lorvelin.Net.Channel.Friend();
            friend.internalId = info.id;
            friend.name = info.nickName;
            friend.duelPoint = info.duelPoint;
            friend.icon = info.iconId;
            friend.userid = info.id;
            CreateFriendCell(friend);
        }
    }
}
