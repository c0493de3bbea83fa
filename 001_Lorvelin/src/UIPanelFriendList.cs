/*
 * Builds the friends tab from FriendManager in a fixed chain. Init subscribes to its finish events
 * and shows the loading screen. Refresh rebuilds one cell per friend and starts the gift record
 * fetch. OnFinishGiftRecord sets today's counts and sent ids and starts the gift mail fetch, and
 * OnFinishGiftMailList gives every cell its gift state. _cells and _sentIDs are the shared state
 * that later send, get, delete and agree results update in place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Lorvelin.Net;
using Lorvelin.Net.Channel;

/// <summary>
/// Friends tab: the merged friend list as gift cells, today's gift counts, send/get to all, and a
/// delete mode whose cells remove a friend.
/// </summary>
public class UIPanelFriendList : MonoBehaviour {
    private const string FRIEND_CELL = "UIControlFriendCell";
    /// <summary>
    /// One day in milliseconds (24 × 60 × 60 × 1000), used to compare the day index of two
    /// millisecond stamps.
    /// </summary>
    private const long DAY_MS = 86400000L;

    [SerializeField]
    private RectTransform _rtfContent;
    [SerializeField]
    private Text _txtSendCount;
    [SerializeField]
    private Text _txtReceiveCount;
    [SerializeField]
    private Button _btnSendAll;
    [SerializeField]
    private Button _btnGetAll;
    [SerializeField]
    private Button _btnDelete;

    /// <summary>
    /// Static, so UIPanelFriendSearch can read it; false from Init until the gift mail list has set
    /// every cell's state.
    /// </summary>
    public static bool IsInitEnd = false;
    List<UIControlFriendCell> _cells = new List<UIControlFriendCell>();
    /// <summary>
    /// Friend ids already gifted today; SendState marks their cells SENDED instead of SENDING.
    /// </summary>
    List<string> _sentIDs = new List<string>();
    /// <summary>
    /// Kept across Refresh, so rebuilt cells open in the layout the delete button last chose.
    /// </summary>
    bool _deleteMode = false;

    void Start() {
        _btnSendAll.onClick.AddListener(() => Execute(UIControlFriendCell.EGiftState.SENDING, UIControlFriendCell.ECellBtnType.Send));
        _btnGetAll.onClick.AddListener(() => Execute(UIControlFriendCell.EGiftState.GETTING, UIControlFriendCell.ECellBtnType.Get));
        _btnDelete.onClick.AddListener(() => {
            _deleteMode = !_deleteMode;
            foreach (var cell in _cells) {
                cell.InitLayoutType(_deleteMode ? UIControlFriendCell.ECellLayoutType.DelectFriend : UIControlFriendCell.ECellLayoutType.Gift);
                // Back in the gift layout, assigning the cell's own state runs the GiftState
                // setter again after InitLayoutType has switched the layout.
                if (!_deleteMode) cell.GiftState = cell.GiftState;
            }
        });
    }

    /// <summary>
    /// Each call adds the handlers, and OnDestroy removes them; the loading screen shown here is
    /// hidden in OnFinishGiftMailList.
    /// </summary>
    public void Init() {
        IsInitEnd = false;
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        var fm = MonoSingleton<FriendManager>.instance;
        fm.onFinishGetgiftRecord += OnFinishGiftRecord;
        fm.onFinishGetGiftMailList += OnFinishGiftMailList;
        fm.onFinishSendGift += OnFinishSendGift;
        fm.onFinishGetGift += OnFinishGetGift;
        fm.onFinishDeleteFriend += OnFinishDeleteFriend;
        fm.onFinishAgree += OnFinishAgree;
        Refresh();
    }

    void OnDestroy() {
        var fm = MonoSingleton<FriendManager>.instance;
        fm.onFinishGetgiftRecord -= OnFinishGiftRecord;
        fm.onFinishGetGiftMailList -= OnFinishGiftMailList;
        fm.onFinishSendGift -= OnFinishSendGift;
        fm.onFinishGetGift -= OnFinishGetGift;
        fm.onFinishDeleteFriend -= OnFinishDeleteFriend;
        fm.onFinishAgree -= OnFinishAgree;
    }

    // The list first, then today's records, then the gift mails: each step starts the next.
    void Refresh() {
        MonoSingleton<FriendManager>.instance.GetFriends(friends => {
            // The old cells are destroyed before the new list is built, so a refresh after an
            // agree does not duplicate rows.
            foreach (var cell in _cells) Destroy(cell.gameObject);
            _cells.Clear();
            foreach (Friend friend in friends) {
                GameObject obj = Instantiate(MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(FRIEND_CELL, true, true)) as GameObject;
                obj.transform.SetParent(_rtfContent, false);
                UIControlFriendCell cell = obj.GetComponent<UIControlFriendCell>();
                cell.Init(friend, _deleteMode ? UIControlFriendCell.ECellLayoutType.DelectFriend : UIControlFriendCell.ECellLayoutType.Gift);
                cell.onResult = OnCellResult;
                _cells.Add(cell);
            }
            // The coroutine runs on FriendManager, not on this panel, and its result arrives
            // through OnFinishGiftRecord.
            MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunGetFriendGiftRecord());
        }, null);
    }

    void OnFinishGiftRecord(long timeStamp, int sendCount, int receiveCount, List<string> ids) {
        // Counts and records are of the day of their last change; an older day counts as none.
        bool today = timeStamp / DAY_MS == TimeManager.instance.serverStampMilliseconds / DAY_MS;
        _sentIDs = today ? ids : new List<string>();
        _txtSendCount.text = (today ? sendCount : 0).ToString();
        _txtReceiveCount.text = (today ? receiveCount : 0).ToString();
        MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunGetFriendGiftMailList());
    }

    void OnFinishGiftMailList(List<string> senders) {
        foreach (var cell in _cells) {
            // A friend whose gift mail is waiting is GETTING; any other is SENDED or SENDING,
            // depending on today's sent ids.
            cell.GiftState = senders.Contains(cell.friendInfo.internalId) ? UIControlFriendCell.EGiftState.GETTING : SendState(cell);
            // InitLayoutType runs after the state is set, so in delete mode the delete layout is
            // the last one applied.
            if (_deleteMode) cell.InitLayoutType(UIControlFriendCell.ECellLayoutType.DelectFriend);
        }
        IsInitEnd = true;
        // The loading screen stays until UIPanelFriendSearch has finished as well.
        if (UIPanelFriendSearch.IsInitEnd) {
            MonoSingleton<LoadingManager>.instance.HideLoading();
        }
    }

    UIControlFriendCell.EGiftState SendState(UIControlFriendCell cell) {
        return _sentIDs.Contains(cell.friendInfo.internalId) ? UIControlFriendCell.EGiftState.SENDED : UIControlFriendCell.EGiftState.SENDING;
    }

    // To all: every cell in the given state presses its own button.
    void Execute(UIControlFriendCell.EGiftState state, UIControlFriendCell.ECellBtnType btn) {
        // ToList fixes the set of matching cells before the first press, since results can change
        // cell states while the loop runs.
        foreach (var cell in _cells.Where(s => s.GiftState == state).ToList()) {
            cell.ExecuteBtnOption(btn);
        }
    }

    void OnCellResult(UIControlFriendCell cell, UIControlFriendCell.ECellBtnType btn) {
        // Only Delete needs the panel here; other button types are left to the cell.
        if (btn == UIControlFriendCell.ECellBtnType.Delete) {
            MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunDeleteFriend(cell.friendInfo.internalId));
        }
    }

    void OnFinishSendGift(ErrorCode errorCode, int sendCount, int receiveCount, string id) {
        // A failed send leaves the sent ids, the count and the cell state unchanged.
        if (errorCode != ErrorCode.Success) return;
        // Recording the id keeps the cell SENDED when a later gift pickup or mail refresh
        // recomputes its state through SendState.
        _sentIDs.Add(id);
        _txtSendCount.text = sendCount.ToString();
        _cells.Where(s => s.friendInfo.internalId == id).ToList().ForEach(s => s.GiftState = UIControlFriendCell.EGiftState.SENDED);
    }

    void OnFinishGetGift(ErrorCode errorCode, int sendCount, int receiveCount, string id) {
        if (errorCode != ErrorCode.Success) return;
        _txtReceiveCount.text = receiveCount.ToString();
        // The gift's energy is added on the server: the device takes the server's total and keeps it.
        NetworkManager.instance.SendMessage<IGetEnergyAPI, GetEnergyParameter, GetEnergyResult>(new GetEnergyParameter(), r => {
            UserProfileManager.instance.UpdateEnergy(r.energy);
            UserProfileManager.instance.Save();
        });
        // Once the gift is taken, the cell goes back to SENDED or SENDING, depending on whether
        // this friend was gifted today.
        _cells.Where(s => s.friendInfo.internalId == id).ToList().ForEach(s => s.GiftState = SendState(s));
    }

    void OnFinishDeleteFriend(ErrorCode errorCode, string id) {
        if (errorCode != ErrorCode.Success) return;
        // ToList is needed because removing from _cells while enumerating that same list would
        // throw InvalidOperationException.
        foreach (var cell in _cells.Where(s => s.friendInfo.internalId == id).ToList()) {
            _cells.Remove(cell);
            Destroy(cell.gameObject);
        }
    }

    void OnFinishAgree(ErrorCode errorCode, string id) {
        // An accepted request adds a friend, so the list, today's records and the mail states are
        // all fetched again.
        if (errorCode == ErrorCode.Success) Refresh();
    }
}
