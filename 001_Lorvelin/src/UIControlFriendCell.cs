/*
 * Drives one row of a friends list, showing a friend's portrait, name, duel points and source
 * marks, plus a set of action buttons picked by a layout type. Init fills in the visuals and then
 * calls InitLayoutType, which hides every action button and shows only those for the layout. The
 * GiftState setter can then narrow the gift buttons down to one. A click goes through
 * OnClickBtnOption, which usually starts a FriendManager coroutine, subscribes a one-shot
 * completion handler, notifies onResult and shows the loading overlay. Each completion handler
 * unsubscribes itself; all but the delete handler also hide the overlay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Lorvelin.Net.Channel;

public class UIControlFriendCell : MonoBehaviour {
    /// <summary>
    /// Applied by SwitchToGiftState. GETTING shows only the get button. SENDING shows an enabled
    /// send button. SENDED and SEND_DIABLE both show a disabled send button.
    /// </summary>
    public enum EGiftState {
        GETTING = 0,
        SENDING,
        SENDED,
        SEND_DIABLE
    }

    /// <summary>
    /// Chooses which buttons InitLayoutType reveals. None leaves every action button hidden.
    /// </summary>
    public enum ECellLayoutType {
        None = 0,
        Gift,
        SelectCheck,
        DelectFriend,
        AddFriend,
        Notify,
    }
    /// <summary>
    /// The action passed to OnClickBtnOption and reported through onResult. Check has no effect
    /// there, because the check button toggles IsSelect directly.
    /// </summary>
    public enum ECellBtnType {
        None = 0,
        Send,
        Get,
        Check,
        Delete,
        Add,
        Agree,
        Refuse,
    }

    [SerializeField]
    private Image _imgPortrait = null;

    [SerializeField]
    private Text _txtName = null;

    [SerializeField]
    private Text _txtDuelPoint = null;

    [SerializeField]
    private Button _btnSendGift = null;

    [SerializeField]
    private Button _btnGetGift = null;

    [SerializeField]
    private Button _btnDelete = null;

    [SerializeField]
    private Button _btnAdd = null;

    [SerializeField]
    private Button _btnAgree = null;

    [SerializeField]
    private Button _btnRefuse = null;

    [SerializeField]
    private Button _btnCheck = null;

    [SerializeField]
    private GameObject _goCheckMark = null;

    [SerializeField]
    private GameObject _goFacebookMark = null;

    [SerializeField]
    private GameObject _goWelvinorMark = null;

    /// <summary>
    /// Raised with this cell and the action as soon as the action begins, not when the server
    /// replies. For Delete, nothing but the subscription happens before it. It may be null.
    /// </summary>
    public Callback<UIControlFriendCell, ECellBtnType> onResult;

    /// <summary>
    /// The SENDED default is only a field value, and the setter is not run for it. Button
    /// visibility stays as Awake or InitLayoutType left it until GiftState is assigned.
    /// </summary>
    private EGiftState _giftState = EGiftState.SENDED;
    public EGiftState GiftState {
        get { return this._giftState; }
        set {
            this._giftState = value;
            this.SwitchToGiftState(_giftState);
        }
    }

    private bool _isSelect = false;
    /// <summary>
    /// Shows or hides the check mark to match the value. The check button flips it on each click.
    /// </summary>
    public bool IsSelect {
        get { return this._isSelect; }
        set {
            this._isSelect = value;
            this._goCheckMark.SetActive(this._isSelect);
        }
    }

    /// <summary>
    /// Set by Init. Send, Get, Add, Agree and Refuse read its internalId, so Init must run before
    /// any of those actions.
    /// </summary>
    public Friend friendInfo;

    /// <summary>
    /// Hides every action button, so none shows before a layout is applied.
    /// </summary>
    void Awake() {
        this._btnSendGift.gameObject.SetActive(false);
        this._btnGetGift.gameObject.SetActive(false);
        this._btnCheck.gameObject.SetActive(false);
        this._btnDelete.gameObject.SetActive(false);
        this._btnAdd.gameObject.SetActive(false);
        this._btnAgree.gameObject.SetActive(false);
        this._btnRefuse.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the check button bypasses OnClickBtnOption. Selecting a cell therefore never raises
    /// onResult.
    /// </summary>
    void Start() {
        this._btnSendGift.onClick.AddListener(() => {
            OnClickBtnOption(ECellBtnType.Send);
        });

        this._btnGetGift.onClick.AddListener(() => {
            OnClickBtnOption(ECellBtnType.Get);
        });

        this._btnCheck.onClick.AddListener(() => {
            this.IsSelect = !this._isSelect;
        });

        this._btnDelete.onClick.AddListener(() => {
            OnClickBtnOption(ECellBtnType.Delete);
        });

        this._btnAdd.onClick.AddListener(() => {
            OnClickBtnOption(ECellBtnType.Add);
        });

        this._btnAgree.onClick.AddListener(() => {
            OnClickBtnOption(ECellBtnType.Agree);
        });

        this._btnRefuse.onClick.AddListener(() => {
            OnClickBtnOption(ECellBtnType.Refuse);
        });
    }

    /// <summary>
    /// Both gift buttons are hidden first, so a value outside the four cases leaves both hidden.
    /// </summary>
    private void SwitchToGiftState(EGiftState state) {
        this._btnSendGift.gameObject.SetActive(false);
        this._btnGetGift.gameObject.SetActive(false);
        switch (state) {
            case EGiftState.GETTING: {
                    this._btnSendGift.gameObject.SetActive(false);
                    this._btnGetGift.gameObject.SetActive(true);
                    this._btnGetGift.interactable = true;
                }
                break;
            case EGiftState.SENDING: {
                    this._btnSendGift.gameObject.SetActive(true);
                    this._btnSendGift.interactable = true;
                    this._btnGetGift.gameObject.SetActive(false);
                }
                break;
            case EGiftState.SENDED: {
                    this._btnSendGift.gameObject.SetActive(true);
                    this._btnSendGift.interactable = false;
                    this._btnGetGift.gameObject.SetActive(false);
                }
                break;
            case EGiftState.SEND_DIABLE: {
                    this._btnSendGift.gameObject.SetActive(true);
                    this._btnSendGift.interactable = false;
                    this._btnGetGift.gameObject.SetActive(false);
                }
                break;
            default: break;
        }
    }

    public void Init(Friend friend, ECellLayoutType type) {
        this.friendInfo = friend;

        // The sprite is looked up by friend.icon. If the lookup returns null, the shared default
        // portrait is used instead.
        Sprite friendHeadSprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(friend.icon);
        if (friendHeadSprite != null) {
            this._imgPortrait.sprite = friendHeadSprite;
        } else {
            this._imgPortrait.sprite = MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
        }

        this._txtName.text = friend.name;
        this._txtDuelPoint.text = friend.duelPoint.ToString();

        // EfriendSouce is tested as bit flags. Each mark is shown when its bit is set, so a friend
        // from both sources shows both marks.
        this._goFacebookMark.SetActive(!((friend.EfriendSouce & EFriendSource.FaceBook) == 0));

        this._goWelvinorMark.SetActive(!((friend.EfriendSouce & EFriendSource.WelviNor) == 0));

        // This runs last and resets button visibility. Any GiftState assigned before Init is
        // overridden, so set GiftState after Init.
        this.InitLayoutType(type);
    }

    /// <summary>
    /// The Gift layout shows both the send and get buttons; assigning GiftState afterwards reduces
    /// this to one. Only the AddFriend case resets interactable. Other buttons keep whatever
    /// interactable value an earlier completion handler or gift state left on them.
    /// </summary>
    public void InitLayoutType(ECellLayoutType type) {
        this._btnSendGift.gameObject.SetActive(false);
        this._btnGetGift.gameObject.SetActive(false);
        this._btnCheck.gameObject.SetActive(false);
        this._btnDelete.gameObject.SetActive(false);
        this._btnAdd.gameObject.SetActive(false);
        this._btnAgree.gameObject.SetActive(false);
        this._btnRefuse.gameObject.SetActive(false);

        switch (type) {
            case ECellLayoutType.None: {
                }
                break;
            case ECellLayoutType.Gift: {
                    this._btnSendGift.gameObject.SetActive(true);
                    this._btnGetGift.gameObject.SetActive(true);
                }                
                break;
            case ECellLayoutType.SelectCheck: {
                    this._btnCheck.gameObject.SetActive(true);
                }
                break;
            case ECellLayoutType.DelectFriend: {
                    this._btnDelete.gameObject.SetActive(true);
                }
                break;
            // OnFinishAddFriend disables the add button on success. Re-enabling it here lets a
            // reused cell be pressed again.
            case ECellLayoutType.AddFriend: {
                    this._btnAdd.gameObject.SetActive(true);
                    this._btnAdd.interactable = true;
                }
                break;
            case ECellLayoutType.Notify: {
                    this._btnAgree.gameObject.SetActive(true);
                    this._btnRefuse.gameObject.SetActive(true);
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// Runs the same path as a button click for the given action. With Check it does nothing,
    /// unlike the check button.
    /// </summary>
    public void ExecuteBtnOption(ECellBtnType type) {
        this.OnClickBtnOption(type);
    }

    private void OnClickBtnOption(ECellBtnType type) {
        switch (type) {
            case ECellBtnType.None: {
                }
                break;
            // The handler is added on each click and removed by OnFinishSendGift, so each
            // subscription answers one completion event. The loading overlay shown here is hidden
            // by that handler.
            case ECellBtnType.Send: {
                    MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunSendGift(this.friendInfo.internalId));
                    MonoSingleton<FriendManager>.instance.onFinishSendGift += this.OnFinishSendGift;
                    if (this.onResult != null) {
                        this.onResult(this, ECellBtnType.Send);
                    }
                    MonoSingleton<LoadingManager>.instance.ShowLoading();
                    MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));

                }
                break;
            // Same pattern as Send, paired with OnFinishGetGift.
            case ECellBtnType.Get: {
                    MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunGetGift(this.friendInfo.internalId));
                    MonoSingleton<FriendManager>.instance.onFinishGetGift += this.OnFinishGetGift;
                    if (this.onResult != null) {
                        this.onResult(this, ECellBtnType.Get);
                    }
                    MonoSingleton<LoadingManager>.instance.ShowLoading();
                    MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
                }
                break;
            case ECellBtnType.Check: {
                    
                }
                break;
            // No request is started and no overlay is shown here. OnFinishDeleteFriend runs only
            // if some other code makes FriendManager raise onFinishDeleteFriend.
            case ECellBtnType.Delete: {
                    MonoSingleton<FriendManager>.instance.onFinishDeleteFriend += this.OnFinishDeleteFriend;

                    if (this.onResult != null) {
                        this.onResult(this, ECellBtnType.Delete);
                    }
                }
                break;
            // Same pattern as Send. OnFinishAddFriend also shows a hint for the result.
            case ECellBtnType.Add: {
                    MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunAddFriend(this.friendInfo.internalId));
                    MonoSingleton<FriendManager>.instance.onFinishAddFriend += this.OnFinishAddFriend;

                    if (this.onResult != null) {
                        this.onResult(this, ECellBtnType.Add);
                    }
                    MonoSingleton<LoadingManager>.instance.ShowLoading();
                    MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
                }
                break;
            // Agree and Refuse follow the same pattern. Their handlers only unsubscribe and hide
            // the overlay.
            case ECellBtnType.Agree: {
                    MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunAgreeRequest(this.friendInfo.internalId));
                    MonoSingleton<FriendManager>.instance.onFinishAgree += this.OnFinishAgreeRequest;
                    if (this.onResult != null) {
                        this.onResult(this, ECellBtnType.Agree);
                    }
                    MonoSingleton<LoadingManager>.instance.ShowLoading();
                    MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
                }
                break;
            case ECellBtnType.Refuse: {
                    MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunRefuseRequest(this.friendInfo.internalId));
                    MonoSingleton<FriendManager>.instance.onFinishRefuse += this.OnFinishRefuseRequest;

                    if (this.onResult != null) {
                        this.onResult(this, ECellBtnType.Refuse);
                    }
                    MonoSingleton<LoadingManager>.instance.ShowLoading();
                    MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// The counts and ID are not used. On failure the send button stays interactable. GiftState is
    /// not changed even on success.
    /// </summary>
    private void OnFinishSendGift(Lorvelin.Net.ErrorCode errorCode, Int32 sendCount, Int32 ReceiveCount, string ID) {
        MonoSingleton<FriendManager>.instance.onFinishSendGift -= this.OnFinishSendGift;
        MonoSingleton<LoadingManager>.instance.HideLoading();

        if (errorCode == Lorvelin.Net.ErrorCode.Success) {
            this._btnSendGift.interactable = false;
        }
    }

    /// <summary>
    /// Like OnFinishSendGift, but on success it disables the get button.
    /// </summary>
    private void OnFinishGetGift(Lorvelin.Net.ErrorCode errorCode, Int32 sendCount, Int32 ReceiveCount, string ID) {
        MonoSingleton<FriendManager>.instance.onFinishGetGift -= this.OnFinishGetGift;
        MonoSingleton<LoadingManager>.instance.HideLoading();

        if (errorCode == Lorvelin.Net.ErrorCode.Success) {
            this._btnGetGift.interactable = false;
        }
    }

    /// <summary>
    /// Only unsubscribes. It leaves the cell and the overlay untouched whatever the error code is.
    /// </summary>
    private void OnFinishDeleteFriend(Lorvelin.Net.ErrorCode errorCode, string id) {
        MonoSingleton<FriendManager>.instance.onFinishDeleteFriend -= this.OnFinishDeleteFriend;

    }

    /// <summary>
    /// Success shows a hint and disables the add button. Three specific error codes each show their
    /// own hint. Any other code shows nothing and leaves the button enabled.
    /// </summary>
    private void OnFinishAddFriend(Lorvelin.Net.ErrorCode errorCode, string id) {
        MonoSingleton<FriendManager>.instance.onFinishAddFriend -= this.OnFinishAddFriend;
        MonoSingleton<LoadingManager>.instance.HideLoading();

        if (errorCode == Lorvelin.Net.ErrorCode.Success) {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_NOTIFICATION2"), 2, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f);
            this._btnAdd.interactable = false;
        } else if (errorCode == Lorvelin.Net.ErrorCode.SendRequestFriendAlreadyExit) {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_DELETEERROR3"), 2, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f);
        } else if (errorCode == Lorvelin.Net.ErrorCode.SentRequsetFriendToOwn) {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_DELETEERROR4"), 2, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f);
        } else if (errorCode == Lorvelin.Net.ErrorCode.AlreadyRequestMakeFriend) {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_DELETEERROR5"), 2, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f);
        }
    }

    /// <summary>
    /// The error code is not inspected, so success and failure look the same here.
    /// </summary>
    private void OnFinishAgreeRequest(Lorvelin.Net.ErrorCode errorCode, string PlayfabID) {
        MonoSingleton<FriendManager>.instance.onFinishAgree -= this.OnFinishAgreeRequest;

        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    /// <summary>
    /// The error code is not inspected, so success and failure look the same here.
    /// </summary>
    private void OnFinishRefuseRequest(Lorvelin.Net.ErrorCode errorCode, string PlayfabID) {
        MonoSingleton<FriendManager>.instance.onFinishRefuse -= this.OnFinishRefuseRequest;

        MonoSingleton<LoadingManager>.instance.HideLoading();
    }
}
