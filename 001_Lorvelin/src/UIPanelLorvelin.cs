/*
 * Runs a Unity panel that shows one character picked from a card gallery: its name, a 3D model or
 * a greyed icon, its card progress, skill text, and the level-up and equip buttons. Awake hooks
 * the gallery's selection callback and a dispatcher event that shows or hides the model. InitPanel
 * then reloads config, fills the gallery and redraws the last pick. A level-up runs
 * OnLevelUpClick, then the LorvelinLevelUp coroutine, then OnLevelUpSuccess, then
 * OnLevelUpComplete. Equip rewrites the equip flags and saves. UpdateLorvelinInfo sets
 * _currentLorvelinProperty and _currentSkillProperty, which every handler reads.
 */
using Lorvelin.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPanelLorvelin : MonoBehaviour
{
    [SerializeField]
    UISceneBag _uiSceneBag;
    [SerializeField]
    Text _txtTitle;

    [Header("Left:")]
    [SerializeField]
    Text _txtLorvelinName;

    [SerializeField]
    Image _imgLorvelin;

    [SerializeField]
    GameObject _lorvelinContainer;

    [SerializeField]
    UIControlLevelUpBar _levelBar;

    [SerializeField]
    GameObject _goLorvelinLevel;
    [SerializeField]
    private Text _txtLevel;
    [SerializeField]
    Image _LevelUpPrompt;

    [Header("Right:")]
    [SerializeField]
    Text _skillName;
    [SerializeField]
    Text _skillDesc;

    /// <summary>
    /// Text slots for the skill's parameter names, filled by index from powerParameterNames, so the
    /// list needs at least as many slots as the longest name array of any skill.
    /// </summary>
    [SerializeField]
    List<Text> _listLevelUpTxt;

    [SerializeField]
    Button _btnLevelUp;
    [SerializeField]
    Text _txtLevelUpCost;
    [SerializeField]
    Text _txtLevelUp;

    /// <summary>
    /// Shown instead of _btnLevelUp when cards are short or the character is locked; it calls the
    /// same OnLevelUpClick, so a click still reaches the check that explains the failure.
    /// </summary>
    [SerializeField]
    Button _btnLevelUpDisable;
    [SerializeField]
    Text _txtLevelUpCostDisable;
    [SerializeField]
    Text _txtLevelUpDisable;

    /// <summary>
    /// Marker shown in place of the level-up buttons once the character is at level 10.
    /// </summary>
    [SerializeField]
    GameObject _btnLevelUpMax;

    [SerializeField]
    Button _btnEquip;
    [SerializeField]
    Text _txtBtnEquip;

    [Header("Bottom:")]

    [SerializeField]
    public UIControlCardGallery _uiControlCardGallery;
    
    Dictionary<string, LorvelinCharacterProperty> _lorvelinCharacterDictionary;
    LorvelinCharacterProperty _currentLorvelinProperty = null;

    LorvelinSkillProperty _currentSkillProperty = null;
    LorvelinSkillProperty _nextSkillProperty = null;

    /// <summary>
    /// Loaded once in Awake and indexed by icon name plus "_disable" to get the sprite for a
    /// character that is not activated.
    /// </summary>
    SpriteSet _characterSpriteSet = null;

    /// <summary>
    /// The model shown in _lorvelinContainer; UpdateLorvelinInfo destroys the previous one before
    /// creating the next, so at most one exists at a time.
    /// </summary>
    private GameObject _currLorvelinCharacter;
    /// <summary>
    /// Placeholder shown in the skill and cost texts of a character that is not activated.
    /// </summary>
    private readonly string NOACTIVITE = "???";

    void Awake()
    {
        // After this, each selection in the gallery redraws the panel through UpdateLorvelinInfo.
        _uiControlCardGallery.OnUpdateLorvelin += UpdateLorvelinInfo;

        _characterSpriteSet = Resources.Load<SpriteSet>("CharacterSmallIcon");
        _btnLevelUp.onClick.AddListener(OnLevelUpClick);
        _btnLevelUpDisable.onClick.AddListener(OnLevelUpClick);

        _btnEquip.onClick.AddListener(OnEquipClick);

        // The event payload toggles the model; OnDestroy removes this same listener so the
        // dispatcher does not keep calling a destroyed panel.
        EventDispatcher.Instance.RegistEventListener("DisplayLorvelinInLorvelinPanel", UpdateLorvelinCharacterDisplay);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveEventListener("DisplayLorvelinInLorvelinPanel", UpdateLorvelinCharacterDisplay);
    }

    public void InitPanel()
    {
        MonoSingleton<LorvelinDataManager>.instance.UpdateConfig();
        // In collection mode the equip button is hidden and the title switches to the collections
        // text.
        _btnEquip.gameObject.SetActive(!_uiSceneBag.isCollections);
        if (_uiSceneBag.isCollections)
        {
            _txtTitle.text = LocalizationManager.Get("LOC_MAINMENU_COLLECTIONS");

        }
        else
        {
            _txtTitle.text = LocalizationManager.Get("LOC_SELECT_LORVELIN");
        }

        _lorvelinCharacterDictionary = MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary;
        // The gallery is initialised before cards are generated, and receives this panel along
        // with the character dictionary.
        _uiControlCardGallery.Init("UIControlCard");
        _uiControlCardGallery.GenerateLorvelinCards(_lorvelinCharacterDictionary, this);

        // Redraws the last selected character when the panel is opened again, so values changed
        // since then, such as level or card count, are shown.
        if(_currentLorvelinProperty !=null)
        {
            UpdateLorvelinInfo(_currentLorvelinProperty);
        }
        
    }

    /// <summary>
    /// Copies the pairs to a list, sorts them so activated characters (true) come before locked
    /// ones, then clears and refills the dictionary. The new order shows only through the
    /// dictionary's enumeration. List.Sort is not stable, so characters with the same flag may
    /// change their relative order.
    /// </summary>
    void DictionarySort(Dictionary<string, LorvelinCharacterProperty> lorvelinCharacterDictionary)
    {
        List<KeyValuePair<string, LorvelinCharacterProperty>> myList = new List<KeyValuePair<string, LorvelinCharacterProperty>>(lorvelinCharacterDictionary);
        myList.Sort((KeyValuePair<string, LorvelinCharacterProperty> s1, KeyValuePair<string, LorvelinCharacterProperty> s2) => s2.Value.isActivated.CompareTo(s1.Value.isActivated));
        lorvelinCharacterDictionary.Clear();
        foreach (KeyValuePair<string, LorvelinCharacterProperty> pair in myList)
        {
            lorvelinCharacterDictionary.Add(pair.Key, pair.Value);
        }
        Debug.Log("DictionarySort complete");
    }

    /// <summary>
    /// Redraws the whole panel for one character. The activated branch builds the model, skill text
    /// and buttons. The locked branch shows the greyed icon, fills the skill and cost texts with
    /// the placeholder and turns every button off.
    /// </summary>
    void UpdateLorvelinInfo(LorvelinCharacterProperty characterProperty)
    {
        _currentLorvelinProperty = characterProperty;

        if (characterProperty.isActivated == true)
        {
            _txtLorvelinName.text = LocalizationManager.Get(characterProperty.name);
            _imgLorvelin.gameObject.SetActive(false);
            _lorvelinContainer.gameObject.SetActive(true);

            if (_currLorvelinCharacter != null)
            {
                Destroy(_currLorvelinCharacter);
            }
            // Loads the prefab from the artAsset resource path and places it at the container's
            // origin. The scale is reset to 1 on x and y while the sign of z is kept, so a prefab
            // scaled (2, 2, -3) ends up at (1, 1, -1).
            GameObject currCardPrefab = Resources.Load(characterProperty.artAsset) as GameObject;
            _currLorvelinCharacter = Instantiate(currCardPrefab);
            _currLorvelinCharacter.transform.SetParent(_lorvelinContainer.transform);
            _currLorvelinCharacter.transform.localPosition = Vector3.zero;
            _currLorvelinCharacter.transform.localScale = new Vector3(1f, 1f, Mathf.Sign(_currLorvelinCharacter.transform.localScale.z));

            InventoryItem inventory = GetLorvelinCardInventory(characterProperty.id);
            LorvelinSkillProperty characterSkill = MonoSingleton<LorvelinDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);
            // No matching card item counts as zero cards.
            int cardCount = inventory == null? 0: inventory.count;

            // The bar compares owned cards with the card cost of the current level, for example 3
            // of 5.
            _levelBar.InitBar(cardCount, characterSkill.levelUpCard);

            // Level 10 is the cap. Below it, the prompt appears once cards reach the cost: 5 owned
            // against a cost of 5 shows it, 4 does not.
            if (characterProperty.level < 10)
            {
                _goLorvelinLevel.SetActive(true);
                _LevelUpPrompt.gameObject.SetActive(cardCount >= characterSkill.levelUpCard);
            }
            else
            {
                _goLorvelinLevel.SetActive(false);
                _LevelUpPrompt.gameObject.SetActive(false);
            }

            _txtLevel.text = characterProperty.level.ToString();

            _currentSkillProperty = MonoSingleton<LorvelinDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);

            _skillName.text = LocalizationManager.Get(_currentSkillProperty.name);
            _skillDesc.text = LocalizationManager.Get(_currentSkillProperty.description);

            // Every slot is cleared first, so slots beyond this skill's name count do not keep
            // text from the character shown before.
            foreach (Text pTxt in _listLevelUpTxt)
            {
                pTxt.text = string.Empty;
            }
            for (int i =0; i< _currentSkillProperty.powerParameterNames.Length;i++)
            {                
                _listLevelUpTxt[i].text = LocalizationManager.Get(_currentSkillProperty.powerParameterNames[i]);
            }
            
            _btnEquip.interactable = true;
            if(characterProperty.level < 10)
            {
                _btnLevelUpMax.SetActive(false);
                _btnLevelUpDisable.interactable = _btnLevelUp.interactable = true;
                // Chooses which of the two level-up buttons is visible and fills in the gold cost.
                UpdateLevelUpBtn();
            }
            else
            {
                _btnLevelUpMax.SetActive(true);
                _btnLevelUpDisable.interactable = _btnLevelUp.interactable = false;
            }

            //Active Btn Equip
            if(MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleEquiped.Count >0)
            {
                // Only the first entry of the equipped list is compared, so the button reads
                // "equipped" only when this character is that first entry.
                var lorvelinInBattle = MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleEquiped[0];
                if (lorvelinInBattle.lorvelinID== characterProperty.id)
                {
                    _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIPPED");
                }
                else
                {
                    _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
                }
                 
            }
            else
            {
                _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
            }
            
        }
        else
        {
            _txtLorvelinName.text = LocalizationManager.Get(characterProperty.name);
            // For a character that is not activated, the sprite key is its icon name plus
            // "_disable".
            _imgLorvelin.sprite = _characterSpriteSet[characterProperty.icon + "_disable"];
            _imgLorvelin.gameObject.SetActive(true);
            _lorvelinContainer.gameObject.SetActive(false);

            InventoryItem inventory = GetLorvelinCardInventory(characterProperty.id);
            LorvelinSkillProperty characterSkill = MonoSingleton<LorvelinDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);
            int cardCount = inventory == null ? 0 : inventory.count;

            _levelBar.InitBar(cardCount, characterSkill.levelUpCard);

            _txtLevel.text = characterProperty.level.ToString();

            _skillName.text = NOACTIVITE;
            _skillDesc.text = NOACTIVITE;

            foreach (Text pTxt in _listLevelUpTxt)
            {
                pTxt.text = string.Empty;
            }

            // A locked character always shows the disabled level-up variant with the placeholder
            // cost, and equip and both level-up buttons are not interactable.
            _btnLevelUp.gameObject.SetActive(false);
            _btnLevelUpDisable.gameObject.SetActive(true);
            _txtLevelUpCost.text = _txtLevelUpCostDisable.text = NOACTIVITE;

            _btnEquip.interactable = _btnLevelUpDisable.interactable = _btnLevelUp.interactable = false;

            _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIP");
        }
    }

    /// <summary>
    /// Both cost texts show the gold cost. The active button is shown only when the card count
    /// reaches the cost. Gold does not hide it: with a cost of 500 and 300 gold held, the button
    /// stays usable and the cost turns red, so a click leads to the gold error dialog.
    /// </summary>
    void UpdateLevelUpBtn()
    {

        _txtLevelUpCost.text = _txtLevelUpCostDisable.text = _currentSkillProperty.levelUpGold.ToString();

        InventoryItem inventory = GetLorvelinCardInventory(_currentLorvelinProperty.id);

        if (inventory != null && inventory.count >= _currentSkillProperty.levelUpCard )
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
    void OnLevelUpClick()
    {
        
        // Level 10 is the cap, matching the < 10 checks in UpdateLorvelinInfo. At level 10 the
        // level-up buttons are already non-interactable, so this is a second guard.
        if(_currentSkillProperty.level == 10)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_DOBMAX"),2f, 1, GlobalUIHint.EHintTextPos.CENTER,0.5f,1.5f, false);
            return;
        }
        // The card check runs before the gold check, so with both short the dialog reports missing
        // cards.
        InventoryItem inventory = GetLorvelinCardInventory(_currentLorvelinProperty.id);

        if (inventory != null && inventory.count >= _currentSkillProperty.levelUpCard)
        {

            if (UserProfile.current.gameInfo.gold >= _currentSkillProperty.levelUpGold)
            {
                Debug.Log("Available for LevelUp");

                StartCoroutine(LorvelinLevelUp(_currentLorvelinProperty.id));
            }
            else
            {
                // The error dialog is parented to the shared dialog container without keeping its
                // world position, so it takes the container's layout, and is made the container's
                // first child.
                var dialog = Resources.Load<GameObject>("DialogLevelUpError");
                var dialogLevelUpError = Instantiate(dialog).GetComponent<DialogLevelUpError>();
                dialogLevelUpError.GetComponent<RectTransform>().SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
                dialogLevelUpError.GetComponent<RectTransform>().SetAsFirstSibling();
                dialogLevelUpError.gameObject.SetActive(true);
                dialogLevelUpError.InitUI(DialogLevelUpError.BuyErrorType.GoldNotEnough, _currentSkillProperty.levelUpGold, string.Empty);
                if (_currLorvelinCharacter != null) {
                    // The 3D character is hidden while a dialog is open, because it is
                    // instantiated outside the dialog's UI hierarchy and could otherwise be drawn
                    // over the dialog. It is shown again by OnLevelUpComplete or the
                    // "DisplayLorvelinInLorvelinPanel" event.
                    _currLorvelinCharacter.gameObject.SetActive(false);
                }
            }

        }
        else
        {
            var dialog = Resources.Load<GameObject>("DialogLevelUpError");
            var dialogLevelUpError = Instantiate(dialog).GetComponent<DialogLevelUpError>();
            dialogLevelUpError.GetComponent<RectTransform>().SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
            dialogLevelUpError.GetComponent<RectTransform>().SetAsFirstSibling();
            dialogLevelUpError.gameObject.SetActive(true);
            // The card shortfall variant receives the card cost and the character's name key
            // instead of a gold amount.
            dialogLevelUpError.InitUI(DialogLevelUpError.BuyErrorType.LorvelinNotEnough, _currentSkillProperty.levelUpCard, _currentLorvelinProperty.name);
            if (_currLorvelinCharacter != null) {
                _currLorvelinCharacter.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Deducts and saves the gold, locks gallery movement, sends the level-up request and waits for
    /// it. On error it refunds and unlocks. On success it raises the local level, applies the items
    /// and inventory from the reply, saves, and opens the success dialog.
    /// </summary>
    IEnumerator LorvelinLevelUp( string lorvelinId)
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");

        // Gold is deducted and saved locally before the server call. The error branch below
        // restores it, so a failed request does not leave the gold spent.
        UserProfileManager.instance.gold -= _currentSkillProperty.levelUpGold;
        UserProfileManager.instance.Save();
        // Stops gallery movement during the request. It is unlocked in the error branch below, or
        // by OnLevelUpComplete after success.
        _uiControlCardGallery._isAvailableForMove = false;

        LorvelinLevelUpParameter param = new LorvelinLevelUpParameter();
        param.lorvelinId = lorvelinId;

        var result = MonoSingleton<NetworkManager>.instance.SendMessage<ILorvelinLevelUpAPI,LorvelinLevelUpParameter,LorvelinLevelUpResult>(param);

        // Nesting the request enumerator in StartCoroutine pauses this coroutine until the request
        // finishes, so hasError and result are read only after the reply.
        yield return StartCoroutine(result);

        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red>power level up failed!</color>"));
            UserProfileManager.instance.gold += _currentSkillProperty.levelUpGold;
            UserProfileManager.instance.Save();
            MonoSingleton<LoadingManager>.instance.HideLoading();
            _uiControlCardGallery._isAvailableForMove = true;
            yield break;
        }
        else
        {
            Debug.Log(string.Format("<color=green>power level up success</color>"));

            LorvelinInfo lorvelinInfo = null;
            if (UserProfile.current.gameInfo.lorvelinInfos.TryGetValue(lorvelinId, out lorvelinInfo))
            {
                // The local level is raised by one here because it is not taken from the reply. If
                // the id is missing from lorvelinInfos, no level changes even though the server call
                // succeeded.
                lorvelinInfo.level += 1;
            }
            
            // Items and inventory are taken from the reply, so card counts shown afterwards are
            // the server's figures.
            UserProfileManager.instance.UpdateItems(result.result.items);
            UserProfileManager.instance.UpdateInventory(result.result.inventoryItems);
            UserProfileManager.instance.Save();

            MonoSingleton<LoadingManager>.instance.HideLoading();
            OnLevelUpSuccess();
        }
    }

    /// <summary>
    /// Opens the level-up dialog and hides the model while it is open. _currentSkillProperty still
    /// holds the row read before the level-up, because UpdateLorvelinInfo only runs again in
    /// OnLevelUpComplete.
    /// </summary>
    void OnLevelUpSuccess()
    {
        var dialog = Resources.Load<GameObject>("UIDialogLevelUp");
        var dialogLevelUp = Instantiate(dialog).GetComponent<UIDialogLevelUp>();
        dialogLevelUp.GetComponent<RectTransform>().SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform, false);
        dialogLevelUp.OnLevelUpComplete += OnLevelUpComplete;
        dialogLevelUp.SetLorvelinData(_currentLorvelinProperty, _currentSkillProperty, _imgLorvelin.sprite, _currentLorvelinProperty.artAsset);

        if (_currLorvelinCharacter != null)
        {
            _currLorvelinCharacter.gameObject.SetActive(false);
        }

        // The dialog is recorded as the top screen, and the move from the collection screen to the
        // upgrade dialog is logged as a button click.
        MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_LORVELIN_UPGRADE;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.COLLECTION_LORVELIN, AnalyticsLogger.EScreenType.DIALOG_LORVELIN_UPGRADE, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    /// <summary>
    /// Called by the level-up dialog when it finishes. It unlocks the gallery, shows the model,
    /// redraws with the new values and refreshes the bag panel.
    /// </summary>
    void OnLevelUpComplete()
    {
        _uiControlCardGallery._isAvailableForMove = true;
        if (_currLorvelinCharacter != null)
        {
            _currLorvelinCharacter.gameObject.SetActive(true);
        }

        UpdateLorvelinInfo(_currentLorvelinProperty);
        LorvelinInfo lorvelinInfo = null;
        // lorvelinInfo stays null if the id is absent, and the loop below then dereferences it. The
        // id must already be in lorvelinInfos, which is true after a successful LorvelinLevelUp.
        UserProfile.current.gameInfo.lorvelinInfos.TryGetValue(_currentLorvelinProperty.id, out lorvelinInfo);
        // Among power-up rows of this character, only the row at the new level is marked equipped.
        // Going from level 3 to 4 sets the level 4 row true and the level 3 row false.
        foreach (var entity in MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.Values)
        {
            if (lorvelinInfo.id == entity.characterID)
            {
                entity.isEquiped = (lorvelinInfo.level == entity.level) ? true : false;
            }
        }
        _uiSceneBag.RefreshLorvelinPanel();
    }

    /// <summary>
    /// Convert.ToBoolean turns the payload into the visibility flag; a boolean false or a numeric 0
    /// hides the model.
    /// </summary>
    void UpdateLorvelinCharacterDisplay(EventBase eb)
    {
        bool isEnable = Convert.ToBoolean(eb.eventValue);
        if(_currLorvelinCharacter != null)
        {
            _currLorvelinCharacter.SetActive(isEnable);
        }
    }

    /// <summary>
    /// Marks the current character as the only equipped one, and its power-up row at its current
    /// level as the only equipped "Lorvelin" row. It then rebuilds the in-battle list, saves,
    /// relabels the button and notifies the bag.
    /// </summary>
    void OnEquipClick()
    {

        foreach (var entity in MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.Values)
        {
            // Every character's flag is rewritten, so equipping one clears the flag on every other
            // character.
            entity.isEquiped = (entity.id == _currentLorvelinProperty.id) ? true : false;                        
        }

        foreach (var entity in MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.Values)
        {
            // Only power-up entries whose characterID contains "Lorvelin" are touched. Other entries
            // keep their equip state.
            if (entity.characterID.Contains("Lorvelin"))
            {
                if (entity.characterID == _currentLorvelinProperty.id && entity.level == _currentLorvelinProperty.level)
                {
                    entity.isEquiped = true;
                }
                else
                {
                    entity.isEquiped = false;
                }
            }
        }
        // lorvelinInBattleEquiped is rebuilt from the flags set above, so those flags must be set
        // before this call. UpdateLorvelinInfo reads element 0 of it to label the equip button.
        MonoSingleton<LorvelinInBattle>.instance.lorvelinInBattleEquiped = MonoSingleton<LorvelinDataManager>.instance.GetEquiped();
        MonoSingleton<LorvelinInBattle>.instance.SaveEquip();
        UserProfileManager.instance.Save();

        _txtBtnEquip.text = LocalizationManager.Get("LOC_EQUIPPED");

        _uiSceneBag.OnClickEquip();
    }
    
    /// <summary>
    /// Scans the player's inventory and returns the first item whose card template points at the
    /// given character, or null when none does. Items with no card template are skipped.
    /// </summary>
    InventoryItem GetLorvelinCardInventory(string lorvelinId)
    {
        InventoryItem inventory = null;
        foreach (var item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            LorvelinCardTemplateInfo template;
            GamePlayDataManager.instance.lorvelinCardInfos.TryGetValue(item.id, out template);
            if (template != null && template.lorvelinId == lorvelinId)
            {
                inventory = item;
                break;
            }
        }
        return inventory;
    }
}
