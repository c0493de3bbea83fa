/*
 * Shows the details of one power picked from a card gallery and lets the player level it up or
 * equip it. The gallery's OnUpdatePower event feeds UpdatePowerInfo, which looks up the skill row
 * for the power's upgrade id and current level and fills the name, icon, card progress, level,
 * description, parameter labels, level-up cost and equip label. A level-up click checks cards,
 * then gold, then runs PowerLevelUp, which spends the gold, sends the request, applies the
 * returned items and opens a result dialog whose completion redraws this panel and the parent bag.
 * _currentSkillProperty and _currentPowerProperty hold the selection that every click handler
 * reads, so UpdatePowerInfo has to have run before either button can act.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPanelPower : MonoBehaviour {
    [SerializeField]
    private UISceneBag _uiSceneBag;
    [SerializeField]
    private Text _txtTitle;

    /*Left*/
    [SerializeField]
    [Header("Left:")]
    private Text _txtPowerName;
    [SerializeField]
    private Image _imgPower;
    [SerializeField]
    private UIControlLevelUpBar _levelBar;
    [SerializeField]
    private GameObject _goLorvelinLevel;
    [SerializeField]
    private Text _txtLevel;
    [SerializeField]
    private Image _LevelUpPrompt;

    /*Right*/
    [SerializeField]
    [Header("Right:")]
    private Text _skillDesc;
    [SerializeField]
    private List<Text> _listLevelUpTxt;
    [SerializeField]
    private Button _btnLevelUp;
    [SerializeField]
    private Text _txtLevelUpCost;
    [SerializeField]
    private Button _btnLevelUpDisable;
    [SerializeField]
    private Text _txtLevelUpCostDisable;
    [SerializeField]
    private GameObject _btnLevelUpMax;
    [SerializeField]
    private Button _btnEquip;
    [SerializeField]
    private Text _txtBtnEquip;

    /*Bottom*/
    [SerializeField]
    [Header("Bottom:")]
    public UIControlCardGallery _uiControlCardGallery;

    /// <summary>
    /// Slot that the equip button targets; OnEquipClick compares it with the slot values in
    /// skillIdSlotDic.
    /// </summary>
    public int _currentSlotIndex = 1;

    public LorvelinSkillSet _currentSkillSet;
    private LorvelinPowerProperty _currentPowerProperty;
    private LorvelinSkillProperty _currentSkillProperty;
    private LorvelinSkillProperty _nextSkillProperty;

    private SpriteSet _powerSpriteSet;
    /// <summary>
    /// Placeholder shown in the description and both cost texts while a power is locked.
    /// </summary>
    private readonly string NOACTIVITE = "???";

    private void Awake()
    {
        // Subscribing in Awake, which runs once per object, keeps the handler from being added
        // again each time the panel is re-enabled.
        _uiControlCardGallery.OnUpdatePower += UpdatePowerInfo;
        // Loaded once and indexed by icon name in UpdatePowerInfo.
        _powerSpriteSet = Resources.Load<SpriteSet>("PowerIcon");
        _btnLevelUp.onClick.AddListener(OnLevelUpClick);
        // Both level-up buttons share one handler, so the disabled-looking button still reaches
        // OnLevelUpClick and opens the dialog that explains what is missing.
        _btnLevelUpDisable.onClick.AddListener(OnLevelUpClick);
        _btnEquip.onClick.AddListener(OnEquipClick);
    }

    private void OnEnable()
    {
        // Rebuilding on every enable picks up card counts and levels that changed while the panel
        // was hidden.
        InitPanel();
    }

    public void InitPanel()
    {
        // The config is refreshed before the gallery reads lorvelinPowerDictionaryForCollection
        // below.
        MonoSingleton<LorvelinDataManager>.instance.UpdateConfig();

        // In collections mode the panel is browse-only: the equip button is hidden and the title
        // changes.
        _btnEquip.gameObject.SetActive(!_uiSceneBag.isCollections);
        if(_uiSceneBag.isCollections)
        {
            _txtTitle.text = LocalizationManager.Get("LOC_MAINMENU_COLLECTIONS");
        }
        else
        {
            _txtTitle.text = LocalizationManager.Get("LOC_SELECT_POWER");
        }

        _uiControlCardGallery.Init("UIControlCard");
        _uiControlCardGallery.GeneratePowerCards(MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionaryForCollection, this);
        // Re-enables gallery scrolling, which PowerLevelUp turns off while a request is pending.
        _uiControlCardGallery._isAvailableForMove = true;
    }

    /// <summary>
    /// view the selected power
    /// </summary>
    /// <param name="powerProperty"></param>
    private void UpdatePowerInfo(LorvelinPowerProperty powerProperty)
    {
        _currentPowerProperty = powerProperty;

        // Skill rows are keyed by upgrade id plus level, so each level has its own row; a power at
        // level 3 reads row (powerUpID, 3), and that row's levelUpCard and levelUpGold are the
        // cost shown for the next level-up.
        Skill_ID_Level skillkey = new Skill_ID_Level(powerProperty.powerUpID, powerProperty.level);
        LorvelinSkillProperty skillProperty;
        MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(skillkey, out skillProperty);
        _currentSkillProperty = skillProperty;

        //active
        if (_currentSkillProperty.isActivated)
        {
            _txtPowerName.text = LocalizationManager.Get(skillProperty.name);
            _imgPower.sprite = _powerSpriteSet[skillProperty.icon];

            InventoryItem card = GetPowerCardInventory(skillProperty.characterID);
            // Having no matching card in the inventory counts as zero cards.
            int cardNum = card == null ? 0 : card.count;
            _levelBar.InitBar(cardNum, skillProperty.levelUpCard);
            // Level 10 is treated as the cap. Below it the prompt shows once cards suffice, e.g. 5
            // cards against a levelUpCard of 4; at 10 the level group and the prompt are hidden.
            if (skillProperty.level < 10)
            {
                _goLorvelinLevel.SetActive(true);
                _LevelUpPrompt.gameObject.SetActive(cardNum >= skillProperty.levelUpCard);
            }
            else
            {
                _goLorvelinLevel.SetActive(false);
                _LevelUpPrompt.gameObject.SetActive(false);
            }

            _txtLevel.text = skillProperty.level.ToString();
            _skillDesc.text = LocalizationManager.Get(skillProperty.description);

            // All labels are cleared first because a power may have fewer parameter names than
            // labels; with 4 labels and 2 names, labels 2 and 3 stay blank. powerParameterNames
            // must not be longer than _listLevelUpTxt.
            foreach (Text txt in _listLevelUpTxt)
            {
                txt.text = string.Empty;
            }
            for (int i = 0; i < _currentSkillProperty.powerParameterNames.Length; i++)
            {
                _listLevelUpTxt[i].text = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
            }

            _btnEquip.interactable = true;
            if (skillProperty.level < 10)
            {
                _btnLevelUpMax.SetActive(false);
                // Both buttons are made clickable here; UpdateLevelUpBtn decides which one is
                // visible.
                _btnLevelUpDisable.interactable = _btnLevelUp.interactable = true;
                UpdateLevelUpBtn();
            }
            else
            {
                _btnLevelUpMax.SetActive(true);
                _btnLevelUpDisable.interactable = _btnLevelUp.interactable = false;
            }

            // Only the first in-battle set is checked; when that list is empty the equip label
            // keeps whatever text it had before.
            if (MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleEquiped.Count > 0)
            {
                LorvelinInBattleSet set = MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleEquiped[0];
                // skillIdSlotDic maps skill id to slot, so the key's presence means the skill is
                // equipped in some slot.
                if (set.skillIdSlotDic.ContainsKey(skillProperty.id))
                {
                    _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIPPED");
                }
                else
                {
                    _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
                }
            }
        }
        else //lock
        {
            _txtPowerName.text = LocalizationManager.Get(skillProperty.name);
            // Locked powers show the shared disabled icon instead of their own.
            _imgPower.sprite = _powerSpriteSet["common_power_icon_disable"];
            InventoryItem card = GetPowerCardInventory(skillProperty.characterID);
            int cardNum = card == null ? 0 : card.count;
            _levelBar.InitBar(cardNum, skillProperty.levelUpCard);
            _LevelUpPrompt.gameObject.SetActive(false);

            _txtLevel.text = skillProperty.level.ToString();
            _skillDesc.text = NOACTIVITE;

            foreach (Text txt in _listLevelUpTxt)
            {
                txt.text = string.Empty;
            }

            _txtLevelUpCost.text = _txtLevelUpCostDisable.text = NOACTIVITE;

            _btnEquip.interactable = _btnLevelUpDisable.interactable = _btnLevelUp.interactable = false;

            // A locked power always shows the disabled-looking button, and that button is not
            // interactable, so no click reaches OnLevelUpClick.
            _btnLevelUp.gameObject.SetActive(false);
            _btnLevelUpDisable.gameObject.SetActive(true);
            _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
        }
    }

    /// <summary>
    /// Shows the real level-up button only when the card requirement is met. A gold shortfall does
    /// not hide it and only turns the cost red: with levelUpGold 500 and 300 gold, the button shows
    /// a red cost and a click opens the gold-not-enough dialog.
    /// </summary>
    private void UpdateLevelUpBtn()
    {
        _txtLevelUpCost.text = _txtLevelUpCostDisable.text = _currentSkillProperty.levelUpGold.ToString();

        InventoryItem card = GetPowerCardInventory(_currentSkillProperty.characterID);
        if (card != null && card.count >= _currentSkillProperty.levelUpCard)
        {
            _btnLevelUp.gameObject.SetActive(true);
            _btnLevelUpDisable.gameObject.SetActive(false);

            if (UserProfile.current.gameInfo.gold >= _currentSkillProperty.levelUpGold)
            {
                _txtLevelUpCost.color = Color.white;
            }
            else
            {
                _txtLevelUpCost.color = Color.red;
            }
        }
        else
        {
            _btnLevelUp.gameObject.SetActive(false);
            _btnLevelUpDisable.gameObject.SetActive(true);
        }
    }

    #region LevelUp:
    private void OnLevelUpClick()
    {
        // Matches the cap used in UpdatePowerInfo; at level 10 a click only shows a two-second
        // hint.
        if(_currentSkillProperty.level == 10)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_POWERMAX"), 2.0f);
            return;
        }

        InventoryItem card = GetPowerCardInventory(_currentSkillProperty.characterID);
        // Cards are checked before gold, so a player short of both sees the card error.
        if (card != null && card.count >= _currentSkillProperty.levelUpCard)
        {
            if (UserProfile.current.gameInfo.gold >= _currentSkillProperty.levelUpGold)
            {
                StartCoroutine(PowerLevelUp(_currentSkillProperty.characterID));
            }
            else
            {
                GameObject dialog = Resources.Load<GameObject>("DialogLevelUpError");
                // A fresh dialog is instantiated from the resource on each click and parented to
                // the shared dialog container without keeping world position; as first sibling it
                // draws beneath the container's later children.
                DialogLevelUpError component = GameObject.Instantiate(dialog).GetComponent<DialogLevelUpError>();
                component.GetComponent<RectTransform>().SetParent(
                    MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
                component.GetComponent<RectTransform>().SetAsFirstSibling();
                component.gameObject.SetActive(true);
                component.InitUI(DialogLevelUpError.BuyErrorType.GoldNotEnough, _currentSkillProperty.levelUpGold, string.Empty);
            }
        }
        else
        {
            //Power not enough dialog
            GameObject dialog = Resources.Load<GameObject>("DialogLevelUpError");
            DialogLevelUpError component = GameObject.Instantiate(dialog).GetComponent<DialogLevelUpError>();
            component.GetComponent<RectTransform>().SetParent(
                MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
            component.GetComponent<RectTransform>().SetAsFirstSibling();
            component.gameObject.SetActive(true);
            // The card-shortage dialog receives the required card count and the skill's name key.
            component.InitUI(DialogLevelUpError.BuyErrorType.PowerNotEnough, _currentSkillProperty.levelUpCard, _currentSkillProperty.name);
        }
    }

    /// <summary>
    /// Gold is taken and saved locally before the request. On failure that gold is put back and
    /// saved before the method returns.
    /// </summary>
    private IEnumerator PowerLevelUp(string powerId)
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");
        UserProfileManager.instance.gold -= _currentSkillProperty.levelUpGold;
        UserProfileManager.instance.Save();

        // Locking the gallery keeps the selection from changing while this coroutine still reads
        // _currentSkillProperty, so the refund below subtracts and adds back the same amount.
        _uiControlCardGallery._isAvailableForMove = false;

		Lorvelin.Net.PowerLevelUpParameter param = new Lorvelin.Net.PowerLevelUpParameter();
		param.powerId = powerId;
        Lorvelin.Net.AsyncResult<Lorvelin.Net.PowerLevelUpParameter, Lorvelin.Net.PowerLevelUpResult, Lorvelin.Net.NetError> result = MonoSingleton<Lorvelin.Net.NetworkManager>.instance.SendMessage<Lorvelin.Net.IPowerLevelUpAPI, Lorvelin.Net.PowerLevelUpParameter, Lorvelin.Net.PowerLevelUpResult>(param);
        // Yielding on the nested coroutine waits until the request has finished before hasError is
        // read.
        yield return StartCoroutine(result);
        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red>power level up failed!</color>"));
            UserProfileManager.instance.gold += _currentSkillProperty.levelUpGold;
            UserProfileManager.instance.Save();
            MonoSingleton<LoadingManager>.instance.HideLoading();
            _uiControlCardGallery._isAvailableForMove = true;
            // On failure only the log records it; loading is hidden, the gallery unlocked and no
            // dialog is shown.
            yield break;
        }

        Debug.Log(string.Format("<color=green>power level up success</color>"));

        // set
        PowerInfo info = null;
        if (UserProfile.current.gameInfo.powerInfos.TryGetValue(powerId, out info))
        {
            // The local level goes up by one only when the power already has an entry; the new
            // level is not read from the result.
            ++info.level;
        }

        // update user profile
        UserProfileManager.instance.UpdateItems(result.result.items);
        UserProfileManager.instance.UpdateInventory(result.result.inventoryItems);
        UserProfileManager.instance.Save();

        MonoSingleton<LoadingManager>.instance.HideLoading();

        // The gallery stays locked here; OnLevelUpComplete unlocks it once the dialog finishes.
        OnLevelUpSuccess();
    }

    void OnLevelUpSuccess()
    {
        // The dialog gets the skill row that was current at level-up time, the power and its
        // sprite; its OnLevelUpComplete event leads back to this panel.
        GameObject d = Resources.Load<GameObject>("UIDialogLevelUp");
        UIDialogLevelUp dialog = GameObject.Instantiate(d).GetComponent<UIDialogLevelUp>();
        dialog.GetComponent<RectTransform>().SetParent(
            MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
        dialog.OnLevelUpComplete += OnLevelUpComplete;
        dialog.SetPowerData(_currentSkillProperty, _currentPowerProperty, _imgPower.sprite);

        // Records the dialog as the top screen and logs it as a move from the power collection.
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_POWER_UPGRADE;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.COLLECTION_POWER,
            AnalyticsLogger.EScreenType.DIALOG_POWER_UPGRADE,
            AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    void OnLevelUpComplete()
    {

        _uiControlCardGallery._isAvailableForMove = true;
        UpdatePowerInfo(_currentPowerProperty);

        PowerInfo powerInfo = null;
        UserProfile.current.gameInfo.powerInfos.TryGetValue(_currentPowerProperty.id, out powerInfo);
        // Among all skill rows of this power, matched by characterID, only the row at the stored
        // level is flagged equipped; after going from 3 to 4, row 4 becomes true and row 3 false.
        foreach (LorvelinSkillProperty p in MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.Values)
        {
            if (_currentPowerProperty.id == p.characterID)
            {
                if (powerInfo.level == p.level)
                {
                    p.isEquiped = true;
                }
                else
                {
                    p.isEquiped = false;
                }
            }
        }
        
        // Refreshed after the flags change so the config reflects the new rows.
        MonoSingleton<LorvelinDataManager>.instance.UpdateConfig();

        // The parent refresh calls InitPanel again, which rebuilds the gallery.
        _uiSceneBag.RefreshPowerPanel();
    }

    #endregion

    #region Equip:
    private void OnEquipClick()
    {
        if(!_currentSkillProperty.isActivated)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint("Please select active power to equip!", 2.0f);
            return;
        }

        //update lorvelin
        if (MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleEquiped.Count > 0)
        {
            LorvelinInBattleSet inBattleSet = MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleEquiped[0];

            // hasPower stays true when the target slot is empty. Otherwise the loop records the
            // skill occupying _currentSlotIndex, the last match winning; with {12→1, 30→2} and
            // slot 1, skillId is 12 and originalSlot 1.
            bool hasPower = true;
            int skillId = 0;
            int originalSlot = 0;
            foreach(KeyValuePair<int, int> skillIdSlotDic in inBattleSet.skillIdSlotDic)
            {
                if(_currentSlotIndex == skillIdSlotDic.Value)
                {
                    hasPower = false;
                    skillId = skillIdSlotDic.Key;
                    originalSlot = skillIdSlotDic.Value;
                }
            }

            // Empty slot: the row for the current id and level is flagged equipped in that slot.
            if(hasPower)
            {
                foreach (LorvelinSkillProperty p in MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.Values)
                {
                    if (p.id == _currentSkillProperty.id && p.level == _currentSkillProperty.level)
                    {
                        p.isEquiped = true;
                        p.equipedSlot = _currentSlotIndex;

                    }
                }
            }
            else
            {
                // Occupied slot: every level row of the displaced skill is unflagged, then the
                // current row takes the same slot. If both are the same id, the unflag comes first
                // in each pass, so the matching level row ends up equipped.
                foreach (LorvelinSkillProperty p in MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.Values)
                {
                    if (p.id == skillId)
                    {
                        p.isEquiped = false;
                    }
                    if (p.id == _currentSkillProperty.id && p.level == _currentSkillProperty.level)
                    {
                        p.isEquiped = true;
                        p.equipedSlot = originalSlot;
                    }
                }
            }
            Debug.Log("Equip date complete");
        }
        else
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_EQUIPDOBFIRST"), 2.0f);
        }
        // The equipped list is rebuilt from the row flags and saved; this runs even when no
        // in-battle set existed.
        MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleEquiped = MonoSingleton<LorvelinDataManager>.instance.GetEquiped();
        MonoSingleton<LorvelinInBattle>.instance.SaveEquip();
        UserProfileManager.instance.Save();
        // The label is set to equipped without checking the branch taken, and the parent then
        // closes the bag.
        _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIPPED");

        _uiSceneBag.OnClickEquip();
    }

    #endregion

    /// <summary>
    /// Scans the inventory linearly, mapping each item id to a power card template and skipping
    /// items without one; it returns the first item whose template's powerId matches, or null.
    /// Callers pass a skill's characterID as powerId.
    /// </summary>
    InventoryItem GetPowerCardInventory(string powerId)
    {
        InventoryItem card = null;
        foreach (InventoryItem inventory in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            PowerCardTemplateInfo power;
            GamePlayDataManager.instance.powerCardInfos.TryGetValue(inventory.id, out power);
            if (power != null)
            {
                if (power.powerId == powerId)
                {
                    card = inventory;
                    break;
                }
            }
        }

        return card;
    }
}
