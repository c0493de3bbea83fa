/*
 * Hosts the collection and bag screen, with a tab control that switches between the lorvelin and
 * power panels, a back button and a get-more button that opens the shop. The screen takes part in
 * the UIContextManager stack: OnPause and OnResume toggle the lorvelin display through an event
 * and reinitialise whichever panel is active, while back and equip pop this screen. isCollections,
 * which this class never sets, marks browsing from the main menu, and closing in that mode
 * reactivates the main menu. OnSelectDataRefresh lets subscribers react after the bag closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISceneBag : UIViewControlBase {
    [SerializeField]
    private UIControlPlayerInfo _playInfo;
    [SerializeField]
    private Text _TxtTitle;

    public TabControl _tabControl;
    public UIPanelLorvelin _panelLorvelin;
    public UIPanelPower _panelPower;
    [SerializeField]
    private Button _btnBack;
    [SerializeField]
    private Button _btnGetMore;
    [SerializeField]
    private Text _TxtGetMore;
    

    /// <summary>
    /// UIPanelPower.InitPanel reads this to hide the equip button and choose its title.
    /// </summary>
    public bool isCollections;

    public event Callback OnSelectDataRefresh;

    void Start()
    {
        _btnBack.onClick.AddListener(OnClickBack);
        _btnGetMore.onClick.AddListener(OnClickGetMore);
        _tabControl.onTabChanged += OnTabChanged;
        _TxtGetMore.text = LocalizationManager.Get("LOC_COLLECTION_GETMOREDOBBLE");
    }

    void OnEnable()
    {
        // Get More is hidden while the network manager reports offline; OnClickGetMore checks
        // again at click time.
        if(Lorvelin.Net.NetworkManager.instance.offline)
        {
            _btnGetMore.gameObject.SetActive(false);
        }
        else
        {
            _btnGetMore.gameObject.SetActive(true);
        }
        MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.SetActive(true);

        // When the bag opens over the PVE loss dialog, the result menu is hidden; OnDisable shows
        // it again and hides the fixed player info.
        if(MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE))
        {
            UIManagerForBattle.Instance.uiGameResultMenu.gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        if (MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE))
        {
            UIManagerForBattle.Instance.uiGameResultMenu.gameObject.SetActive(true);
            MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.SetActive(false);
        }
    }

    #region UIContextManager:
    public override void OnPause()
    {
        base.OnPause();
        Debug.Log("UISceneBag :: OnPause");
        EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInLorvelinPanel", false);
    }
    public override void OnResume()
    {
        base.OnResume();
        Debug.Log("UISceneBag :: OnResume");
        EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInLorvelinPanel", true);

        // Only the visible panel is reinitialised; UIPanelPower also reinitialises itself from
        // OnEnable when it becomes active.
        if (_panelLorvelin.gameObject.activeSelf)
        {
            _panelLorvelin.InitPanel();
        }
        else
        {
            _panelPower.InitPanel();
        }
    }
    #endregion

    public void MoveToLorvelinCard(LorvelinCharacterProperty characterProperty)
    {
        _panelLorvelin._uiControlCardGallery.MoveToLorvelinCard(characterProperty);
    }

    public void RefreshLorvelinPanel()
    {
        _playInfo.RefreshPlayerInfo(null);
        _panelLorvelin.InitPanel();
    }

    public void RefreshPowerPanel()
    {
        _playInfo.RefreshPlayerInfo(null);
        _panelPower.InitPanel();
    }

    private void OnTabChanged(TabControlEntry.ETab prev, TabControlEntry.ETab current)
    {
        // Sound and analytics fire only on a real tab change.
        if (prev != current)
        {
            AudioManager.Instance.PlaySFX("SFX_Button");

            // The top screen type is set before LogScreen so the log records the new tab.
            MonoSingleton<UIContextManager>.instance.TopScreenType = current == TabControlEntry.ETab.LORVELIN ?
                AnalyticsLogger.EScreenType.COLLECTION_LORVELIN : AnalyticsLogger.EScreenType.COLLECTION_POWER;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BUTTON);
            _TxtGetMore.text = current == TabControlEntry.ETab.LORVELIN ? LocalizationManager.Get("LOC_COLLECTION_GETMOREDOBBLE") : LocalizationManager.Get("LOC_COLLECTION_GETMOREPOWER");
        }
    }

    public void OnClickBack()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");

        MonoSingleton<UIContextManager>.instance.Pop();
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BACK);

        if (MonoSingleton<GameManager>.instance.uiSceneBagVC.isCollections)
        {
            MonoSingleton<GameManager>.instance.uisceneMainMenu.SetActive(true);
        }

        if(OnSelectDataRefresh != null)
        {
            OnSelectDataRefresh();
        }
    }

    /// <summary>
    /// Same close path as OnClickBack with a different sound, and it is also logged as a back
    /// navigation.
    /// </summary>
    public void OnClickEquip()
    {
        AudioManager.Instance.PlaySFX("SFX_EQUIP");

        MonoSingleton<UIContextManager>.instance.Pop();
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BACK);

        if (MonoSingleton<GameManager>.instance.uiSceneBagVC.isCollections)
        {
            MonoSingleton<GameManager>.instance.uisceneMainMenu.SetActive(true);
        }

        if (OnSelectDataRefresh != null)
        {
            OnSelectDataRefresh();
        }
    }

    /// <summary>
    /// At click time the button is disabled if offline. Otherwise the shop is cloned from
    /// GameManager's template, placed at sibling index 6 under the context manager with position
    /// and scale reset, then pushed as the SHOP screen.
    /// </summary>
    void OnClickGetMore()
    {
        if (Lorvelin.Net.NetworkManager.instance.offline)
        {
            _btnGetMore.interactable = false;
        }
        else
        {
            _btnGetMore.interactable = true;
            AudioManager.Instance.PlaySFX("SFX_Button");
            GameObject go = GameObject.Instantiate(MonoSingleton<GameManager>.instance.uisceneShop.gameObject);
            go.name = "UISceneShop";
            go.transform.SetParent(MonoSingleton<UIContextManager>.instance.transform, false);
            go.transform.SetSiblingIndex(6);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            MonoSingleton<UIContextManager>.instance.Push(go, AnalyticsLogger.EScreenType.SHOP);
            MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"), "click_get_more", "sc");
        }
    }
}
