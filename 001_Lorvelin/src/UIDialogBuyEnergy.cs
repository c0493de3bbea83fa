/*
 * Dialog that lets the player turn gems into energy or earn energy by watching a rewarded video.
 * Start reads the three amounts from GameConfig and fills the labels, and OnEnable decides whether
 * the video option is offered. The gem path runs from click to confirm sub-dialog, server
 * purchase, local profile update and fly-in effect, then energy sync and ticket consumption. The
 * video path runs from ad to fly-in effect, and the energy is added when the effect lands. Both
 * paths raise onRefreshUserInfo so listeners can redraw the player's totals.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Lorvelin.Net;
using System;

public class UIDialogBuyEnergy : UIViewControlBase
{
    [SerializeField]
    private Text _txtEnergyGemBuyNum;

    [SerializeField]
    private Text _txtEnergyVideoAddNum;

    [SerializeField]
    private Text _txtGemCost;

    [SerializeField]
    private Text _txtBuyTips;

    [SerializeField]
    private Button _btnClose;

    [SerializeField]
    private Button _btnGemBuy;

    [SerializeField]
    private Button _btnVideo;

    [SerializeField]
    private Button _btnConfirmBuy;

    [SerializeField]
    private Button _btnConfirmGoShop;

    [SerializeField]
    private GameObject _gemEnoughDialog;

    [SerializeField]
    private GameObject _gemNotEnoughDialog;

    [SerializeField]
    private RectTransform _rtfEnergyVFXEnd;

    [SerializeField]
    private GameObject _energyAddVFX;

    [SerializeField]
    private RectTransform _rtfLayoutCostGem;

    [SerializeField]
    private RectTransform _rtfLayoutVideo;

    /// <summary>
    /// Raised after a gem-buy click and whenever either fly-in effect lands, so whatever shows the
    /// player's gem and energy totals can redraw them.
    /// </summary>
    public event Callback onRefreshUserInfo;

    /// <summary>
    /// These three fields hold the energy granted per gem purchase, the gem price of that purchase,
    /// and the energy granted per watched video. All three are filled from GameConfig in Start and
    /// are not changed afterwards.
    /// </summary>
    private int _energyGemBuyNum;

    private int _gemCostNum;

    private int _energyVideoAddNum;

    /// <summary>
    /// Hides the dialog instance held by GameManager while another screen covers it. OnResume shows
    /// it again, which re-runs OnEnable and re-checks the video option.
    /// </summary>
    public override void OnPause()
    {
        base.OnPause();

        MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.gameObject.SetActive(false);
        Debug.Log("OnPause----");

    }

    public override void OnResume()
    {
        base.OnResume();

        MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.gameObject.SetActive(true);
        Debug.Log("OnResume----");
    }

    /// <summary>
    /// Listeners are added here, not in OnEnable, so showing the dialog again does not stack
    /// duplicate handlers. RefreshView must run after the three config reads, or the labels show
    /// the fields' starting values.
    /// </summary>
    void Start()
    {
        _btnGemBuy.onClick.AddListener(OnClickUseGemBuy);
        _btnVideo.onClick.AddListener(OnClickWatchVideo);
        _btnConfirmBuy.onClick.AddListener(OnClickConfirmBuy);
        _btnConfirmGoShop.onClick.AddListener(OnClickConfirmGoShop);
        _btnClose.onClick.AddListener(OnClickClose);

        GameConfig.TryGetValue<int>("EnergyRecoverByGem", ref _energyGemBuyNum);
        GameConfig.TryGetValue<int>("GemCostForEnergy", ref _gemCostNum);
        GameConfig.TryGetValue<int>("EnergyRecoverByVideo", ref _energyVideoAddNum);

        RefreshView();
    }

    /// <summary>
    /// Runs on every activation, including the first one before Start and each OnResume, so the
    /// video row reflects the current network and ad state. Both conditions must hold, or the row
    /// is hidden and the button disabled. This is also the only place the button is re-enabled
    /// after OnClickWatchVideo.
    /// </summary>
    private void OnEnable()
    {

        Debugger.Log("UIDialogBuyEnergy::OnEnable");
        var online = !MonoSingleton<NetworkManager>.instance.offline;
        var adAvailable = MonoSingleton<FyberManager>.instance.IsRewardedAdAvailable();
        Debugger.Log("OnEnable online = " + online + " adAvailable " + adAvailable);
        _rtfLayoutVideo.gameObject.SetActive(online && adAvailable);
        _btnVideo.interactable = online && adAvailable;
    }

    void Update()
    {

    }

    private void RefreshView()
    {
        _txtEnergyGemBuyNum.text = _energyGemBuyNum.ToString();
        _txtEnergyVideoAddNum.text = _energyVideoAddNum.ToString();
        _txtGemCost.text = _gemCostNum.ToString();
        // The localized pattern receives the gem-bought energy as argument 0 and the gem cost as
        // argument 1. For a price of 20 energy for 10 gems, those are 20 and 10.
        _txtBuyTips.text = string.Format(LocalizationManager.Get("LOC_BUYENERGY_GEM"), _energyGemBuyNum, _gemCostNum);
    }

    /// <summary>
    /// Creates the effect under the UI context root rather than under this dialog, at unit scale
    /// and inactive, so the coroutine can place it before it becomes visible.
    /// </summary>
    private GameObject GenerateVFX()
    {
        var vfxObj = Instantiate(_energyAddVFX);
        vfxObj.name = "EnergyVFX";

        vfxObj.transform.SetParent(MonoSingleton<UIContextManager>.instance.gameObject.transform);

        vfxObj.transform.localScale = Vector3.one;
        vfxObj.SetActive(false);

        return vfxObj;
    }

    /// <summary>
    /// Positions the effect while it is still hidden, waits for the end of the frame, then shows it
    /// and tweens it over one second toward the end marker. The completion callback receives the
    /// effect object so it can destroy it. GemAddEnergyVFX does the same but finishes in
    /// OnGemBuyVFXEnd.
    /// </summary>
    IEnumerator VideoAddEnergyVFX(GameObject go, Vector3 startPosition)
    {
        go.transform.position = startPosition;

        yield return new WaitForEndOfFrame();

        go.SetActive(true);

        Renderer[] aryRenderer = go.GetComponentsInChildren<Renderer>();
        foreach (Renderer render in aryRenderer)
        {
            // Every child renderer is moved to the PVE sorting layer at order 1, so the effect's
            // non-UI renderers sort on that layer.
            render.sortingLayerName = "PVE";
            render.sortingOrder = 1;
        }

        var ltdec = LeanTween.moveLocal(go, _rtfEnergyVFXEnd.anchoredPosition, 1f).setOnComplete(OnVideoBuyVFXEnd, go);
    }

    IEnumerator GemAddEnergyVFX(GameObject go, Vector3 startPosition)
    {
        go.transform.position = startPosition;

        yield return new WaitForEndOfFrame();

        go.SetActive(true);

        Renderer[] aryRenderer = go.GetComponentsInChildren<Renderer>();
        foreach (Renderer render in aryRenderer)
        {
            render.sortingLayerName = "PVE";
            render.sortingOrder = 1;
        }

        var ltdec = LeanTween.moveLocal(go, _rtfEnergyVFXEnd.anchoredPosition, 1f).setOnComplete(OnGemBuyVFXEnd, go);
    }

    /// <summary>
    /// Runs the gem purchase with the loading overlay shown. A server error ends it with the
    /// overlay hidden and nothing changed locally. On success, the local totals are changed and
    /// saved, and the effect starts without being awaited. The energy sync and ticket consumption
    /// then run one after the other; their errors are only logged, and the overlay is hidden at the
    /// end either way.
    /// </summary>
    IEnumerator StartNetPurchaseGem()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));

        var peParam = new PurchaseEnergyParameter();
        var peAsync = MonoSingleton<NetworkManager>.instance.SendMessage<IPurchaseEnergyAPI, PurchaseEnergyParameter, PurchaseEnergyResult>(peParam);
        yield return StartCoroutine(peAsync);

        if (peAsync.hasError)
        {
            Debug.Log($"<color=red>Purchase Energy failed!</color>");
            MonoSingleton<LoadingManager>.instance.HideLoading();
            yield break;
        }

        // Example: 5 energy and 30 gems, with a price of 20 energy for 10 gems, become 25 energy
        // and 20 gems before the save.
        UserProfile.current.gameInfo.energy += _energyGemBuyNum;
        UserProfile.current.gameInfo.gem -= _gemCostNum;
        UserProfileManager.instance.Save();

        StartCoroutine(GemAddEnergyVFX(GenerateVFX(), _txtEnergyGemBuyNum.transform.position));

        // StartSyncEnergy reads the energy total when it sends, so it must follow the local update
        // above.
        yield return StartCoroutine(StartSyncEnergy());
        yield return StartCoroutine(StartNetComsumeTicket());

        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    /// <summary>
    /// Sends the ticket-consumption request; the outcome is only logged and nothing is undone on
    /// failure.
    /// </summary>
    IEnumerator StartNetComsumeTicket()
    {
        var ctParam = new ConsumeTicketParameter();
        var ctAsync = MonoSingleton<NetworkManager>.instance.SendMessage<IConsumeTicketAPI, ConsumeTicketParameter, ConsumeTicketResult>(ctParam);
        yield return StartCoroutine(ctAsync);

        if (ctAsync.hasError)
        {
            Debug.Log($"<color=red>comsume ticket failed!</color>");
            yield break;
        }

        Debug.Log($"<color=green>comsume ticket success!</color>");
    }

    /// <summary>
    /// Sends the player's whole current energy total, not just the amount added.
    /// </summary>
    IEnumerator StartSyncEnergy()
    {
        var sdParam = new SyncDataParameter();
        sdParam.energy = UserProfile.current.gameInfo.energy;
        var sdAsync = MonoSingleton<NetworkManager>.instance.SendMessage<ISyncDataAPI, SyncDataParameter, SyncDataResult>(sdParam);
        yield return StartCoroutine(sdAsync);

        if (sdAsync.hasError)
        {
            Debug.Log($"<color=red>sync energy failed!</color>");
            yield break;
        }

        Debug.Log($"<color=green>sync energy success!</color>");
    }

    #region Function
    /// <summary>
    /// Pops this dialog first so that TopScreenType reports the screen underneath. The panel event
    /// is raised only when that screen is the collection screen.
    /// </summary>
    private void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIContextManager>.instance.Pop();

        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);

        if (MonoSingleton<UIContextManager>.instance.TopScreenType == AnalyticsLogger.EScreenType.COLLECTION_LORVELIN)
        {
            EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInLorvelinPanel", true);
        }
    }

    /// <summary>
    /// Only the gem check happens here; no gems are spent. With a cost of 10, 9 gems open the
    /// not-enough dialog and exactly 10 open the confirm dialog.
    /// </summary>
    private void OnClickUseGemBuy()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        if (UserProfile.current.gameInfo.gem < _gemCostNum)
        {
            _gemNotEnoughDialog.SetActive(true);
        }
        else
        {
            _gemEnoughDialog.SetActive(true);
        }

        if (onRefreshUserInfo != null)
        {
            onRefreshUserInfo();
        }
    }

    /// <summary>
    /// Assigning the two callbacks replaces any handlers the ad manager held before. The video
    /// button stays disabled until OnEnable runs again, so repeated taps cannot start a second ad.
    /// </summary>
    private void OnClickWatchVideo()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        MonoSingleton<FyberManager>.instance.OnRewardAcquired = OnAdsFinished;
        MonoSingleton<FyberManager>.instance.OnRewardFailed = OnAdsFailed;

        Debugger.Log("UIDialogBuyEnergy::OnClickWatchVideo");
        AudioManager.Instance.StopBGM();
        _btnVideo.interactable = false;
        MonoSingleton<FyberManager>.instance.ShowRewardedVedio();
    }

    /// <summary>
    /// No energy is granted here; it is added in OnVideoBuyVFXEnd once the effect reaches the end
    /// marker.
    /// </summary>
    void OnAdsFinished()
    {
        StartCoroutine(VideoAddEnergyVFX(GenerateVFX(), _txtEnergyVideoAddNum.transform.position));
        AudioManager.Instance.PlayBGM("BGM_MainMenu");
    }

    void OnAdsFailed()
    {
        AudioManager.Instance.PlayBGM("BGM_MainMenu");
    }

    /// <summary>
    /// Gems are taken only inside StartNetPurchaseGem after the server accepts the request. This
    /// click only closes the sub-dialog and starts that coroutine.
    /// </summary>
    private void OnClickConfirmBuy()
    {
        AudioManager.Instance.PlaySFX("SFX_SPEND");
        _gemEnoughDialog.SetActive(false);
        StartCoroutine(StartNetPurchaseGem());
    }

    /// <summary>
    /// If no shop screen is on the stack, a shop is built from GameManager's template, placed at
    /// sibling index 6 under the UI context root and pushed. Otherwise this dialog is only popped
    /// and logged as closed.
    /// </summary>
    private void OnClickConfirmGoShop()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        _gemNotEnoughDialog.SetActive(false);
        if (!MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.SHOP))
        {
            EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInFooter", 0);
            GameObject uiScen = Instantiate(MonoSingleton<GameManager>.instance.uisceneShop.gameObject);
            uiScen.name = "UISceneShop";

            // Passing false keeps the template's local values instead of its world pose; position
            // and scale are then set to zero and one explicitly.
            uiScen.transform.SetParent(MonoSingleton<UIContextManager>.instance.transform, false);
            uiScen.transform.SetSiblingIndex(6);

            uiScen.transform.localPosition = Vector3.zero;
            uiScen.transform.localScale = Vector3.one;
            MonoSingleton<UIContextManager>.instance.Push(uiScen, AnalyticsLogger.EScreenType.SHOP);

            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
            MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"), "click_currency", "hc");
        }
        else
        {
            MonoSingleton<UIContextManager>.instance.Pop();
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
        }
    }

    /// <summary>
    /// Destroys the effect 0.2 s later, adds the video energy to the profile, pops this dialog and
    /// notifies listeners, in that order.
    /// </summary>
    private void OnVideoBuyVFXEnd(object go)
    {
        Destroy((GameObject)go, 0.2f);

        UserProfile.current.gameInfo.energy += _energyVideoAddNum;
        MonoSingleton<UIContextManager>.instance.Pop();
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.WATCH_VIDEO_COMPLETE);

        if (onRefreshUserInfo != null)
        {
            onRefreshUserInfo();
        }
    }

    /// <summary>
    /// Energy and gems were already applied in StartNetPurchaseGem. This step only destroys the
    /// effect, logs analytics, notifies listeners and raises the panel event, and the dialog stays
    /// open.
    /// </summary>
    private void OnGemBuyVFXEnd(object go)
    {
        Destroy((GameObject)go, 0.2f);

        Debug.Log($"<color=green>energy buy: {_energyGemBuyNum}</color>");
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.PURCHASE_COMPLETE);

        // Analytics FlowType
        string flowType = "gem_to_energy_"+ UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
        // flowType joins the account id and the time parts without padding: id 42 at 9:05:07.030
        // gives gem_to_energy_42_95730. The same value links the gem-spend entry and the
        // energy-gain entry below.
        MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", false, AnalyticsLogger.EContext.SHOP, "gem_inventory", "consume", "not_applicable", string.Empty, "gem", string.Empty, "gem", _gemCostNum, flowType);
        MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.SHOP, "shop", "player_energy", "not_applicable", string.Empty, "energy", string.Empty, "energy", _energyGemBuyNum, flowType);

        if (onRefreshUserInfo != null)
        {
            onRefreshUserInfo();
        }

        EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInLorvelinPanel", true);

    }

    /// <summary>
    /// Plays the same back sound as OnClickClose without closing anything.
    /// </summary>
    public void OnPlayButtonSFX()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
    }

    #endregion
}
