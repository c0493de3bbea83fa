/*
 * Controller for the main menu screen. Awake wires each button once. Every OnEnable refreshes the
 * duel and event hint badges, dims locked buttons, and spawns the big lorvelin character, handing
 * it to the background click handler; OnDisable destroys it. Update flashes a randomly chosen
 * button every few seconds. Click handlers check PVE progress locks (stage 1016 gates duel, 1031
 * gates events) and the offline state, then hide this screen, open the target through GameManager
 * and UIContextManager, and log the navigation to AnalyticsLogger.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISceneMainMenu : MonoBehaviour
{
    [SerializeField] RectTransform _rtfBackground;
    [SerializeField] RectTransform _imgBackground;
    [SerializeField] RectTransform _rtfTop;
    [SerializeField] RectTransform _rtfCenter;
    [SerializeField] Button _btnStory;
    [SerializeField] Button _btnDuel;
    [SerializeField] Button _btnEvents;
    [SerializeField] Button _btnCollections;
    [SerializeField] Button _btnShop;
    [SerializeField] RectTransform _rtfBottom;
    [SerializeField] Button _btnAchievment;
    [SerializeField] Button _btnMail;
    [SerializeField] Button _btnSettings;
    [SerializeField] Button _btnCredits;
    [SerializeField] Button _btnFriend;

    [SerializeField] GameObject _imgDuelTip;
    [SerializeField] GameObject _imgEventTip;
    [SerializeField]
    private GameObject _BigLorvelin;
    [SerializeField]
    private GameObject _BigLorvelinContainer;
    [SerializeField]
    private UISceneMainMenuBgClick _uiSceneMainMenuBgClick;

    /// <summary>
    /// Update indexes this array from 0 to 4, so it needs at least five entries. Entries 1 and 2
    /// follow the duel and events unlock rules.
    /// </summary>
    [UnityEngine.SerializeField]
    private Animator[] buttonFlashAnimators;

    /// <summary>
    /// Sized in Awake from the screen size at that moment: 20% of the width and 5% of the height,
    /// at the top-left corner.
    /// </summary>
    private Rect _rectLogout = new Rect();

    private GameObject lorvelinCharacter = null;

    private UIBigLorvelinController uiBigLorvelinController = null;

    /// <summary>
    /// Compared with unscaled time, so the flashing continues while Time.timeScale is zero.
    /// </summary>
    private float nextFlashTime = 0;
    private int lastFlashIndex = -1;

    #region Unity Methods

    void Awake()
    {
        Debug.Log("Awake MainMenu");

        _rectLogout.Set(0, 0, Screen.width * 0.2f, Screen.height * 0.05f);

        // Listeners are added in Awake rather than OnEnable, so showing and hiding the menu does
        // not stack duplicate handlers.
        _btnStory.onClick.AddListener(OnClickStory);
        _btnDuel.onClick.AddListener(OnClickDuel);
        _btnEvents.onClick.AddListener(OnClickEvents);
        _btnCollections.onClick.AddListener(OnClickCollections);
        _btnShop.onClick.AddListener(OnClickShop);
        _btnAchievment.onClick.AddListener(OnClickAchievment);
        _btnMail.onClick.AddListener(OnClickMail);
        _btnSettings.onClick.AddListener(OnClickSettings);
        _btnCredits.onClick.AddListener(OnClickCredits);
        _btnFriend.onClick.AddListener(onClickFriends);
    }

    void OnGUI()
    {
        if (!Debugger.ShowDebug)
        {
            return;
        }

        if (GUI.Button(_rectLogout, "Logout"))
        {
            Lorvelin.Net.Channel.ChannelSDK.current.Logout(OnLogout);
        }
        // The second debug button sits directly below the logout button, with the same size.
        if (GUI.Button(new Rect(_rectLogout.xMin, _rectLogout.yMax, _rectLogout.width, _rectLogout.height), "GetFriends"))
        {
            Lorvelin.Net.Channel.ChannelSDK.current.GetFriendList(OnFriendList, OnFriendError);
        }
    }

    /// <summary>
    /// Joins all friends into one log message. The "{{\n}}" format writes a literal "{", a newline
    /// and "}" between entries, but not after the last one.
    /// </summary>
    void OnFriendList(System.Collections.Generic.List<Lorvelin.Net.Channel.Friend> friends)
    {
        Debugger.Log("[Message] OnFriendList");
        var w = new System.Text.StringBuilder();
        for (int i = 0; i < friends.Count; ++i)
        {
            var friend = friends[i];
            w.AppendFormat("internalId: {0} userid: {1} name: {2}", friend.internalId, friend.userid, friend.name);
            if (i < friends.Count - 1)
            {
                w.AppendFormat("{{\n}}");
            }
        }
        Debugger.Log(w.ToString());
    }
    void OnFriendError(Lorvelin.Net.Channel.Error error)
    {
        Debugger.Log("[Message] OnFriendError");
        Debugger.Log(string.Format("[Error] Get friend failed with error {0}", error.message));
    }
    void OnLogout()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        StartCoroutine(GotoLevelLogin());
    }

    System.Collections.IEnumerator GotoLevelLogin()
    {
        // Loads LoginScene asynchronously after the loading overlay is shown.
        yield return Application.LoadLevelAsync("LoginScene");
    }

    void OnEnable()
    {
        bool hasPVPNotification = false;

        // The duel badge shows if any stored PVP battle has this account as defender, the duel
        // tutorial is active, or some battles are unread.
        foreach (var pvpBattle in UserProfile.current.gameInfo.pvpBattleInfos)
        {
            if (pvpBattle.Value.defenderId == UserProfile.current.account.id)
            {
                hasPVPNotification = true;
                break;
            }
        }

        _imgDuelTip.SetActive(hasPVPNotification || TutorialActions.isDuelTutorial || PVPDataRecorder.HasReadedAllBattle() == false);

        // The flag is reused for the event badge, which shows when an unpicked mail titled
        // "DailySoloRewards" exists.
        hasPVPNotification = false;
        foreach (var mail in UserProfile.current.gameInfo.mailInfos.Values)
        {
            if (mail.title == "DailySoloRewards" && mail.picked == false)
            {
                hasPVPNotification = true;
                break;
            }
        }

        _imgEventTip.SetActive(hasPVPNotification);

        // A missing progress entry counts as locked. Locked buttons fade to 0.7 alpha over 0.25
        // seconds and otherwise return to full opacity.
        LeanTween.alphaCanvas(_btnDuel.GetComponent<CanvasGroup>(), (!UserProfile.current.gameInfo.pveProgressInfos.ContainsKey(1016) ||
            UserProfile.current.gameInfo.pveProgressInfos[1016].locked) ? 0.7f : 1f, 0.25f);
        LeanTween.alphaCanvas(_btnEvents.GetComponent<CanvasGroup>(), (!UserProfile.current.gameInfo.pveProgressInfos.ContainsKey(1031) ||
            UserProfile.current.gameInfo.pveProgressInfos[1031].locked) ? 0.7f : 1f, 0.25f);

        // A fresh character is created on each enable and destroyed in OnDisable, so only one
        // exists at a time. The container's scale and position are reset every time.
        if (_BigLorvelin != null)
        {
            lorvelinCharacter = GameObject.Instantiate(_BigLorvelin);
            lorvelinCharacter.transform.SetParent(_BigLorvelinContainer.transform);
            lorvelinCharacter.transform.localPosition = Vector3.zero;

            RectTransform imgRect = _BigLorvelinContainer.GetComponent<RectTransform>();
            imgRect.localScale = new Vector3(150, 150, 1f);
            imgRect.localPosition = new Vector3(120, -278, 0);

            uiBigLorvelinController = lorvelinCharacter.GetComponent<UIBigLorvelinController>();
            // Assigned even when the component is missing; the click handler then does nothing.
            _uiSceneMainMenuBgClick.bigLorvelin = uiBigLorvelinController;
            if (uiBigLorvelinController != null)
            {
                uiBigLorvelinController.AlwaysAwake(true);
            }
        }

        // Forces a full garbage collection every time the menu is shown.
        System.GC.Collect();
    }

    void OnDisable()
    {
        if (lorvelinCharacter != null)
        {
            Destroy(lorvelinCharacter);
        }
    }

    public void ForceShowDuelHint()
    {
        _imgDuelTip.SetActive(true);
    }

    /// <summary>
    /// Runs once, after the first OnEnable. Duel and events are clickable only for authenticated
    /// accounts, apart from the lock dimming.
    /// </summary>
    void Start()
    {
        _btnStory.interactable = true;
        _btnDuel.interactable = UserProfile.current.account.authenticated;
        _btnEvents.interactable = UserProfile.current.account.authenticated;

        AudioManager.Instance.PlayBGM("BGM_MainMenu", 1.0f);
    }

    void Update()
    {
        if (Time.unscaledTime > nextFlashTime)
        {
            // Every 4 to 6 unscaled seconds, one button flashes. Options 0, 3 and 4 are always
            // present. Options 1 and 2 are added only when their stage is unlocked and the game is
            // online, and their flash objects are hidden otherwise.
            var selector = new RandomSelector<int>();

            selector.AddOption(0);

            if (UserProfile.current.gameInfo.pveProgressInfos.ContainsKey(1016) == false ||
                UserProfile.current.gameInfo.pveProgressInfos[1016].locked == true ||
                Lorvelin.Net.NetworkManager.instance.offline == true)
            {
                buttonFlashAnimators[1].gameObject.SetActive(false);
            }
            else
            {
                selector.AddOption(1);
                buttonFlashAnimators[1].gameObject.SetActive(true);
            }

            if (UserProfile.current.gameInfo.pveProgressInfos.ContainsKey(1031) == false ||
                UserProfile.current.gameInfo.pveProgressInfos[1031].locked == true ||
                Lorvelin.Net.NetworkManager.instance.offline == true)
            {
                buttonFlashAnimators[2].gameObject.SetActive(false);
            }
            else
            {
                selector.AddOption(2);
                buttonFlashAnimators[2].gameObject.SetActive(true);
            }
            selector.AddOption(3);
            selector.AddOption(4);

            // The weight of the previous pick is set to zero before the next choice is drawn.
            selector.SetOptionWeight(lastFlashIndex, 0);
            lastFlashIndex = selector.RandomSelect();
            buttonFlashAnimators[lastFlashIndex].SetTrigger("Flash");

            nextFlashTime = Time.unscaledTime + Random.Range(4f, 6f);
        }
    }
    #endregion

    #region Button Event Listener

    private void OnClickAddGold()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        Debug.Log("OnClickAddGold");
    }

    private void OnClickAddGem()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        Debug.Log("OnClickAddGem");
    }

    private void OnClickAddEnergy()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.gameObject.SetActive(true);
        Debug.Log("OnClickAddEnergy");
    }

    /// <summary>
    /// Hides this menu and the battle session. The static level-page flag is set before Push, so it
    /// is already in place when the story screen opens.
    /// </summary>
    private void OnClickStory()
    {
        Debug.Log("OnClickStory");

        AudioManager.Instance.PlaySFX("SFX_Button");

        gameObject.SetActive(false);
        MonoSingleton<GameManager>.instance.battleSession.SetActive(false);
        UIControlLevelPage._isGoToLatestLevel = true;
        MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uisceneStory, AnalyticsLogger.EScreenType.STORY);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.STORY, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    private void OnClickDuel()
    {
        // The lock check comes before the offline check, so a locked duel shows the lock hint even
        // when offline.
        if (!UserProfile.current.gameInfo.pveProgressInfos.ContainsKey(1016) ||
            UserProfile.current.gameInfo.pveProgressInfos[1016].locked)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_TUTORIAL_LOCKMSG_DUEL"), 2f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f, false);
            return;
        }

        if (Lorvelin.Net.NetworkManager.instance.offline)
        {
            StartCoroutine(Lorvelin.Net.NetworkManager.instance.OfflineCheck());
            return;
        }

        Debug.Log("OnClickDuel");

        AudioManager.Instance.PlaySFX("SFX_Button");

        // PVE data is reloaded before the duel screen is shown. This screen is activated directly
        // and only its screen type is recorded, not pushed.
        PVEDataManager.instance.LoadXml();
        gameObject.SetActive(false);
        MonoSingleton<GameManager>.instance.uisceneDuel.gameObject.SetActive(true);
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DUEL;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.DUEL, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    private void OnClickEvents()
    {
        // Same order as duel: the lock hint first, then the offline check, then the push.
        if (!UserProfile.current.gameInfo.pveProgressInfos.ContainsKey(1031) ||
            UserProfile.current.gameInfo.pveProgressInfos[1031].locked)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_TUTORIAL_LOCKMSG_EVENT"), 2f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f, false);
            return;
        }

        if (Lorvelin.Net.NetworkManager.instance.offline)
        {
            StartCoroutine(Lorvelin.Net.NetworkManager.instance.OfflineCheck());
            return;
        }

        AudioManager.Instance.PlaySFX("SFX_Button");

        gameObject.SetActive(false);
        Debug.Log("OnClickEvents");
        MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uisceneEventMainVC.gameObject, AnalyticsLogger.EScreenType.EVENT);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.EVENT, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    private void OnClickCollections()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        Debug.Log("OnClickCollections");

        gameObject.SetActive(false);

        MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiSceneBagVC.gameObject, AnalyticsLogger.EScreenType.COLLECTION_LORVELIN);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.COLLECTION_LORVELIN, AnalyticsLogger.ENavActionType.CLICK_BUTTON);

        // The bag is set to collection mode and the lorvelin tab before the panel starts.
        MonoSingleton<GameManager>.instance.uiSceneBagVC.isCollections = true;
        MonoSingleton<GameManager>.instance.uiSceneBagVC._tabControl.ChangeTab(TabControlEntry.ETab.LORVELIN, true);
        MonoSingleton<GameManager>.instance.uiSceneBagVC._tabControl.ResetTabBtnPos();

        // With a lorvelin equipped, the gallery scrolls to the first equipped one's card.
        // TryGetValue leaves the property null for an unknown id, and that null is still passed
        // on. Otherwise the gallery moves to index 1.
        if (MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleEquiped.Count > 0)
        {
            var lorvelinInBattleSet = MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleEquiped[0];
            Debug.Log("============lorvelinInBattleSet.lorvelinID=" + lorvelinInBattleSet.lorvelinID);
            LorvelinCharacterProperty tempLorvelinProperty;
            MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue(lorvelinInBattleSet.lorvelinID, out tempLorvelinProperty);
            MonoSingleton<GameManager>.instance.uiSceneBagVC._panelLorvelin.InitPanel();
            MonoSingleton<GameManager>.instance.uiSceneBagVC.MoveToLorvelinCard(tempLorvelinProperty);
        }
        else
        {
            MonoSingleton<GameManager>.instance.uiSceneBagVC._panelLorvelin.InitPanel();
            MonoSingleton<GameManager>.instance.uiSceneBagVC._panelLorvelin._uiControlCardGallery.MoveToCardByIndex(1, true);
        }
    }

    /// <summary>
    /// Offline players get the offline check instead of the shop.
    /// </summary>
    private void OnClickShop()
    {
        if (Lorvelin.Net.NetworkManager.instance.offline)
        {
            StartCoroutine(Lorvelin.Net.NetworkManager.instance.OfflineCheck());
            return;
        }

        AudioManager.Instance.PlaySFX("SFX_Button");

        // A new copy of the shop template is created on each click. It is placed under
        // UIContextManager at sibling index 6, without keeping its world position, before being
        // pushed.
        GameObject go = GameObject.Instantiate(MonoSingleton<GameManager>.instance.uisceneShop.gameObject);
        go.name = "UISceneShop";
        go.transform.SetParent(MonoSingleton<UIContextManager>.instance.transform, false);
        go.transform.SetSiblingIndex(6);

        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        MonoSingleton<UIContextManager>.instance.Push(go, AnalyticsLogger.EScreenType.SHOP);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"), "click_shop", "sc");

        Debug.Log("OnClickShop");
    }

    /// <summary>
    /// Plays the button sound and logs; it opens nothing.
    /// </summary>
    private void OnClickAchievment()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        Debug.Log("OnClickAchievment");
    }

    /// <summary>
    /// Plays the button sound and logs; it opens nothing.
    /// </summary>
    private void OnClickMail()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        Debug.Log("OnClickMail");
    }

    private void OnClickSettings()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        Debug.Log("OnClickSettings");

        // The reset-progress dialog is made the first sibling in the dialog container. UGUI draws
        // children in hierarchy order, so it renders behind the other dialogs there.
        GameObject go = Resources.Load<GameObject>("Prefabs/UIDialogResetProgress");
        UIDialogResetProgress uiDialogUIDialogResetProgress = GameObject.Instantiate(go).GetComponent<UIDialogResetProgress>();
        uiDialogUIDialogResetProgress.GetComponent<RectTransform>().SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
        uiDialogUIDialogResetProgress.GetComponent<RectTransform>().SetAsFirstSibling();
        uiDialogUIDialogResetProgress.gameObject.SetActive(true);
    }

    private void OnClickCredits()
    {
        // Unlike the other buttons, this plays no sound. The credits dialog is made the last
        // sibling, so it draws above the other dialogs.
        UIDialogCredits dialog = Resources.Load<UIDialogCredits>("Prefabs/UIDialogCredits");
        UIDialogCredits uiDialogCredits = GameObject.Instantiate(dialog);
        uiDialogCredits.transform.SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
        uiDialogCredits.transform.SetAsLastSibling();
        uiDialogCredits.transform.localPosition = Vector3.zero;
        uiDialogCredits.transform.localScale = Vector3.one;
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.CREDITS;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.CREDITS, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    void onClickFriends()
    {
        // Hides the menu through GameManager's reference. It then loads the friends scene prefab
        // from Resources and places it at sibling index 1 under UIContextManager.
        MonoSingleton<GameManager>.instance.uisceneMainMenu.SetActive(false);
        GameObject uiSceneFriend = Resources.Load<GameObject>("UISceneFriend");

        UISceneFriends component = GameObject.Instantiate(uiSceneFriend).GetComponent<UISceneFriends>();
        component.GetComponent<RectTransform>().SetParent(MonoSingleton<UIContextManager>.instance.gameObject.transform, false);
        component.GetComponent<RectTransform>().SetSiblingIndex(1);
        component.transform.localPosition = Vector3.zero;
        component.gameObject.SetActive(true);

        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.FRIEND;
    }
    #endregion
}
