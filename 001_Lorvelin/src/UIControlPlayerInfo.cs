/*
 * Keeps a header in step with UserProfile.current: the player's name, level, portrait, gold, gem,
 * energy and duel points. Its add-currency buttons lead to the shop or the buy-energy screen, and
 * a tap on the portrait opens the edit-player screen. Delegate subscriptions to other managers
 * last from Awake to OnDestroy, while EventDispatcher listeners exist only while the component is
 * enabled. Update polls EnergyManager every frame for the recharge countdown. The currType mode
 * decides which energy panel is shown and whether the online energy text is refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System;

using Lorvelin.Net;

public class UIControlPlayerInfo : MonoBehaviour {
	[SerializeField]private Text _txtLevel;
	[SerializeField]private Image _imgPortrait;
	[SerializeField]private Text _txtName;
	[SerializeField]private RectTransform _rtfAchievement;
	[SerializeField]private Text _txtAchievment;
	[SerializeField]private Text _txtGold;
	[SerializeField]private Button _btnAddGold;
	[SerializeField]private Text _txtGem;
	[SerializeField]private Button _btnAddGem;
	[SerializeField]private Text _txtEnergy;
	[SerializeField]private Button _btnAddEnergy;
	[SerializeField]private Text _txtEnergyChargeCountdown;
	[SerializeField]private GameObject _panelEnergyChargeCountdown;

    [Header("Event")]
    [SerializeField] private Text _txtOnlineEnergy;
    public GameObject EnergyPanel;

    public enum EPlayerInfoType
    {
        Normal = 0,
        Event = 1,
        /// <summary>
        /// Count is not a mode; it ends the loop in SwitchToEventPlayerInfo and equals the number
        /// of modes, 2.
        /// </summary>
        Count
    }
    /// <summary>
    /// Changed only through SwitchToEventPlayerInfo; RefreshPlayerInfo reads it to decide whether
    /// to write the online energy text.
    /// </summary>
    EPlayerInfoType currType = EPlayerInfoType.Normal;
    /// <summary>
    /// Indexed by EPlayerInfoType value: element 0 is the Normal panel, element 1 the Event panel.
    /// </summary>
    [SerializeField] List<GameObject> energyTypeList = new List<GameObject>();
    void Awake()
	{
        // These three delegates are removed only in OnDestroy, so they stay attached while the
        // header is disabled and can refresh hidden text.
        MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.onRefreshUserInfo += OnRefreshPlayerInfo;
		UISceneShop.onRefreshUserInfo += OnRefreshPlayerInfo;
		MonoSingleton<OnlineEnergyManager>.instance.onEnergyRefresh += OnRefreshPlayerInfo;
        _btnAddGold.onClick.AddListener(OnClickAddGold);
		_btnAddGem.onClick.AddListener(OnClickAddGem);
		_btnAddEnergy.onClick.AddListener(OnClickAddEnergy);

        // A pointer click on the portrait image goes to OnClickPortrait.
        InputListener.Get(_imgPortrait.gameObject).onPointerClick += OnClickPortrait;
	}

	void OnEnable() 
	{
		//Do not use onDataChange because only chagne want to update here. (ex, user gain gold, but not update onDataChange)
		RefreshPlayerInfo();

        // Each enable returns to Normal mode, so Event mode must be set again after the header is
        // re-enabled.
        SwitchToEventPlayerInfo(EPlayerInfoType.Normal);

        // Each listener registered here is removed with the same handler in OnDisable; keep the
        // two lists paired.
        EventDispatcher.Instance.RegistEventListener("PlayerIconOrNameChanged", OnPlayerIconOrNameChanged);
        EventDispatcher.Instance.RegistEventListener("PlayerEnergyChangedEvent", OnEnergyChanged);
        EventDispatcher.Instance.RegistEventListener("GoldChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RegistEventListener("GemChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RegistEventListener("EnergyChanged", RefreshPlayerInfo);		
        EventDispatcher.Instance.RegistEventListener("DuelPointChanged", RefreshPlayerInfo);
    }

	void OnDisable() 
	{
        EventDispatcher.Instance.RemoveEventListener("PlayerIconOrNameChanged", OnPlayerIconOrNameChanged);
		EventDispatcher.Instance.RemoveEventListener("PlayerEnergyChangedEvent", OnEnergyChanged);
		EventDispatcher.Instance.RemoveEventListener("GoldChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RemoveEventListener("GemChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RemoveEventListener("EnergyChanged", RefreshPlayerInfo);
        EventDispatcher.Instance.RemoveEventListener("DuelPointChanged", RefreshPlayerInfo);
    }
		
	void OnDestroy()
	{
		// A singleton already gone with the scene is not made again here.
		if (MonoSingleton<GameManager>.HasCreatedInstance)
			MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.onRefreshUserInfo -= OnRefreshPlayerInfo;
		UISceneShop.onRefreshUserInfo -= OnRefreshPlayerInfo;
		if (MonoSingleton<OnlineEnergyManager>.HasCreatedInstance)
			MonoSingleton<OnlineEnergyManager>.instance.onEnergyRefresh -= OnRefreshPlayerInfo;
	}

	// Use this for initialization
	void Start () 
	{
        // The duel point block is decided once, at Start; a later tutorial completion needs a call
        // to SetDuelPointUIShown.
        SetDuelPointUIShown(TutorialProgressRecorder.IsTutorialCompleted((int)ETutorialId.AchievementLevel));
    }
	
	// Update is called once per frame
	void Update () 
	{
		// -1 means no recharge is pending; any other value is seconds shown as mm:ss, e.g. 125
		// gives "02:05", and 6000 gives "100:00".
		var DataTimerSec = MonoSingleton<EnergyManager>.instance.GetRechargeCountdown();

		if(DataTimerSec == -1)		//Have no recover Countdown
		{
			_txtEnergyChargeCountdown.text = string.Empty;
			_panelEnergyChargeCountdown.SetActive(false);
		}
		else						//Recover Countdown
		{
			_txtEnergyChargeCountdown.text = (DataTimerSec / 60).ToString("D2") + ":" + (DataTimerSec % 60).ToString("D2");
			_panelEnergyChargeCountdown.SetActive(true);
		}
	}

    /// <summary>
    /// Parameterless adapter so delegates without an EventBase argument can reach
    /// RefreshPlayerInfo.
    /// </summary>
    private void OnRefreshPlayerInfo()
    {
        RefreshPlayerInfo();
    }

    // Update player UI information( Level, Name, Gold ...)
    // (Use event "data change" should be better when UI will be always displayed )
    public void RefreshPlayerInfo(EventBase eb = null)
	{
		
		GameInfo currGameInfo = UserProfile.current.gameInfo;

		_txtName.text = UserProfile.current.userInfo.nickname;
		_txtLevel.text = currGameInfo.level.ToString();
        // The n0 format adds the current culture's group separators and no decimals, e.g. 1234567
        // becomes "1,234,567" in en-US.
        _txtGold.text = string.Format("{0:n0}", currGameInfo.gold);
        _txtGem.text = string.Format("{0:n0}", currGameInfo.gem);

		_txtEnergy.text = currGameInfo.energy.ToString();

        long DataTimerSec = 10;

        if (DataTimerSec == -1)		//Have no recover Countdown
		{
			_txtEnergyChargeCountdown.text = string.Empty;
			_panelEnergyChargeCountdown.SetActive(false);
		}
		else						//Recover Countdown
		{
			_txtEnergyChargeCountdown.text = (DataTimerSec / 60).ToString("D2") + ":" + (DataTimerSec % 60).ToString("D2");
			_panelEnergyChargeCountdown.SetActive(true);
		}

		_txtAchievment.text = string.Format("{0:n0}", currGameInfo.duelpoint);

        // When GetAsset returns null for the icon id, the default portrait is shown instead.
        _imgPortrait.sprite =
            MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId, true, true) ??
            MonoSingleton<UserPortraitManager>.instance.defaultPortrait;


        // In Normal mode the online energy text keeps whatever value it last had.
        if (currType != EPlayerInfoType.Event)
            return;

        _txtOnlineEnergy.text = UserProfile.current.gameInfo.onlineEnergy.ToString();
    }

    /// <summary>
    /// With fewer than two list entries this returns before currType changes. Otherwise, e.g. for
    /// Event, entry 1 is activated and entry 0 deactivated.
    /// </summary>
    public void SwitchToEventPlayerInfo(EPlayerInfoType type)
    {
        if (energyTypeList.Count < 2)
            return;

        currType = type;

        for (EPlayerInfoType ePortraitType = EPlayerInfoType.Normal; ePortraitType < EPlayerInfoType.Count; ++ePortraitType)
        {
            if (ePortraitType == type)
                energyTypeList[(int)ePortraitType].gameObject.SetActive(true);
            else
                energyTypeList[(int)ePortraitType].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Updates only the energy count; the countdown is left to Update.
    /// </summary>
    private void OnEnergyChanged(EventBase eb)
	{
		_txtEnergy.text = UserProfile.current.gameInfo.energy.ToString();
	}

	/// <summary>
	/// Uses the same null fallback for the portrait as RefreshPlayerInfo.
	/// </summary>
	private void OnPlayerIconOrNameChanged(EventBase eb)
	{
		_txtName.text = UserProfile.current.userInfo.nickname;
		_imgPortrait.sprite =
			MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId, true, true) ??
			MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
	}

    public void SetDuelPointUIShown(bool isShown)
    {
        _rtfAchievement.gameObject.SetActive(isShown);
    }

    private void OnClickPortrait(object obj, UnityEngine.EventSystems.PointerEventData eventdata)
    {
        // Pushes the edit dialog onto the UIContextManager stack, then logs the screen change.
        MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiDialogEditPlayerInfo.gameObject, AnalyticsLogger.EScreenType.DIALOG_EDIT_PLAYER);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    private void OnClickAddGold()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");

        // Check && Guide Login
        if (MonoSingleton<NetworkManager>.instance.offline)								//The user use login to upgrade to normal user , but the network now was record offline.
        {

            // While offline, the NetworkManager's OfflineCheck coroutine runs on this component,
            // and the method returns before any shop, analytics or footer action.
            StartCoroutine(MonoSingleton<NetworkManager>.instance.OfflineCheck());
            return;
        }

        // The shop is instantiated only when no SHOP screen is already in the stack, so repeated
        // taps don't add copies; the footer event below is dispatched either way.
        if (!MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.SHOP))
        {
            GameObject uisceneshopGo = GameObject.Instantiate(MonoSingleton<GameManager>.instance.uisceneShop.gameObject);
            uisceneshopGo.name = "UISceneShop";
            uisceneshopGo.transform.SetParent(MonoSingleton<UIContextManager>.instance.transform, false);
            // Sibling index 6 fixes the copy's draw order among the UIContextManager's children,
            // and the next two lines force it to that parent's origin and unit scale.
            uisceneshopGo.transform.SetSiblingIndex(6);
            uisceneshopGo.transform.localPosition = Vector3.zero;
            uisceneshopGo.transform.localScale = Vector3.one;
            MonoSingleton<UIContextManager>.instance.Push(uisceneshopGo, AnalyticsLogger.EScreenType.SHOP);
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_CURRENCY);
            // The final argument, "sc" here and "hc" in OnClickAddGem, is the only difference
            // between the two shop-opening paths.
            MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"),
                "click_currency", "sc");
        }
        Debug.Log("OnClickAddGold");
        EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInFooter", 0);
    }

	private void OnClickAddGem()
	{
        AudioManager.Instance.PlaySFX("SFX_Button");
        // Check && Guide Login
        if (MonoSingleton<NetworkManager>.instance.offline)								//The user use login to upgrade to normal user , but the network now was record offline.
        {

            StartCoroutine(MonoSingleton<NetworkManager>.instance.OfflineCheck());
            return;
        }
        // Same single-shop check as in OnClickAddGold.
        if (!MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.SHOP))
        {
            GameObject uisceneshopGo = GameObject.Instantiate(MonoSingleton<GameManager>.instance.uisceneShop.gameObject);
            uisceneshopGo.name = "UISceneShop";
            uisceneshopGo.transform.SetParent(MonoSingleton<UIContextManager>.instance.transform, false);
            uisceneshopGo.transform.SetSiblingIndex(6);
            uisceneshopGo.transform.localPosition = Vector3.zero;
            uisceneshopGo.transform.localScale = Vector3.one;
            MonoSingleton<UIContextManager>.instance.Push(uisceneshopGo, AnalyticsLogger.EScreenType.SHOP);
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_CURRENCY);
            MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"),
                "click_currency", "hc");
        }
        Debug.Log("OnClickAddGem");
        EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInFooter", 0);
    }
	
	private void OnClickAddEnergy()
	{
        AudioManager.Instance.PlaySFX("SFX_Button");

		// Check && Guide Login
		if (MonoSingleton<NetworkManager>.instance.offline)					//The user use login to upgrade to normal user , but the network now was record offline.
		{

			StartCoroutine (MonoSingleton<NetworkManager>.instance.OfflineCheck());
			return;
		}

		// Unlike the shop, the buy-energy dialog is pushed without checking the stack first.
		MonoSingleton<UIContextManager>.instance.Push(MonoSingleton<GameManager>.instance.uiDialogBuyEnergyVC.gameObject, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_CURRENCY);    
        Debug.Log("OnClickAddEnergy");
        // This click sends a different event than the gold and gem buttons, with false as its
        // argument.
        EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInLorvelinPanel", false);
    }
}
