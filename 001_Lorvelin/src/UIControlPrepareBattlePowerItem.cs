/*
 * Shows one power slot on the battle preparation screen. Assigning data shows the power's icon
 * from PowerSpriteSet, or a plus when the slot is empty, and then works out whether a level-up
 * prompt should appear from the player's card inventory. isEnable locks or unlocks the slot, and
 * clicks raise onClickPower with this item. IsPowerLevelUPAble reads back the prompt state, so it
 * reflects the last data assignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlPrepareBattlePowerItem : MonoBehaviour
{
    [SerializeField]
    Button _button;
    [SerializeField]
    Image _icon;
    [SerializeField]
    Image _plus;
    [SerializeField]
    Image _Imglock;
    [SerializeField]
    public Image _powerLevelUpPrompt;

    /// <summary>
    /// Must be assigned before data is set, because the data setter indexes it by the power's icon
    /// name.
    /// </summary>
    [HideInInspector]
    public SpriteSet PowerSpriteSet;

    /// <summary>
    /// Public slot position, read by whoever handles the click.
    /// </summary>
    public int _slotIndex;
    public delegate void OnClickPower(UIControlPrepareBattlePowerItem power);
    public event OnClickPower onClickPower;
    private LorvelinSkillSet _lorvelinSkillSet;
    private bool _isEnable;
    private readonly Vector3 iconPlusDisableRotation = new Vector3(0f, 0f, 45f);

    public LorvelinSkillSet data
    {
        get { return _lorvelinSkillSet; }
        set
        {
            _lorvelinSkillSet = value;
            bool hasData = _lorvelinSkillSet != null;
            _icon.gameObject.SetActive(hasData);
            _plus.gameObject.SetActive(!hasData);

            // sprite
            _icon.sprite = hasData ? PowerSpriteSet[_lorvelinSkillSet.icon] : null;

            _plus.gameObject.transform.eulerAngles = new Vector3(0, 0, 0);

            // The prompt is hidden first and only turned back on by RefreshUpPrompt, so an empty
            // slot never shows it.
            _powerLevelUpPrompt.gameObject.SetActive(false);
            if (hasData) RefreshUpPrompt();
        }
    }

    public bool isEnable
    {
        get { return _isEnable; }
        set
        {
            _isEnable = value;
            _button.interactable = _isEnable;
            _icon.gameObject.SetActive(_isEnable);
            _plus.gameObject.SetActive(!_isEnable);
            _Imglock.gameObject.SetActive(!_isEnable);

            // A locked slot turns the plus icon by 45 degrees about z. The level-up prompt is left
            // as it is.
            _plus.gameObject.transform.eulerAngles = _isEnable ? new Vector3(0, 0, 0) : iconPlusDisableRotation;
        }
    }

    void Awake()
    {
        _button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // sound
        if (onClickPower != null)
        {
            onClickPower(this);
        }
    }

    /// <summary>
    /// Finds the power-up property for the current (id, level) pair, then counts the player's cards
    /// for that property's characterID. For example, at level 3 with 5 cards owned and a
    /// levelUpCard of 4, the prompt is shown. At level 10 or above it is always hidden.
    /// </summary>
    void RefreshUpPrompt()
    {
        Skill_ID_Level skill_id_level = new Skill_ID_Level(_lorvelinSkillSet.id, _lorvelinSkillSet.level);
        LorvelinSkillProperty lorvelinPowerUpProperty;
        MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(skill_id_level, out lorvelinPowerUpProperty);

        InventoryItem inventory = GetPowerCardInventory(lorvelinPowerUpProperty.characterID);
        int UsedCard = inventory == null ? 0 : inventory.count;
        if (_lorvelinSkillSet.level < 10)
        {
            if (UsedCard >= lorvelinPowerUpProperty.levelUpCard)
                _powerLevelUpPrompt.gameObject.SetActive(true);
            else
                _powerLevelUpPrompt.gameObject.SetActive(false);
        }
        else
            _powerLevelUpPrompt.gameObject.SetActive(false);
    }

    InventoryItem GetPowerCardInventory(string powerId)
    {
        InventoryItem inventory = null;
        // Matches inventory items against the power card templates and returns the first whose
        // powerId matches, or null when none does.
        foreach (var item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            PowerCardTemplateInfo powerTemplateInfo;
            GamePlayDataManager.instance.powerCardInfos.TryGetValue(item.id, out powerTemplateInfo);
            if (powerTemplateInfo != null && powerTemplateInfo.powerId == powerId)
            {
                inventory = item;
                break;
            }
        }

        return inventory;
    }


    /// <summary>
    /// True only while the prompt is active, which the data setter decides.
    /// </summary>
    public bool IsPowerLevelUPAble()
    {
        return _powerLevelUpPrompt.gameObject.activeSelf;
    }
}
