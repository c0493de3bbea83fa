/*
 * Shows one character slot on the battle preparation screen. Assigning data swaps the spawned
 * character model under the container and shows either the model with its shadow or the plus icon,
 * while isEnable locks or unlocks the slot. Both setters change the plus icon and the shadow, so
 * whichever is set last decides what they show. Button clicks go to OnClick, which plays a sound
 * and raises onClickCharacter with this item.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Character item.
/// </summary>
public class UIControlPrepareBattleCharacterItem : MonoBehaviour
{
    [SerializeField]
    Button _btnChose;
    [SerializeField]
    public Image _plus;
    [SerializeField]
    Image _imgLock;
    [SerializeField]
    GameObject _GOcharacterContainer;
    [SerializeField]
    Image _imgShadow;
    [SerializeField]
    Text _txtName;

    [HideInInspector]
    public GameObject _currLorvelinCharacter;

    /// <summary>
    /// The character currently assigned to the slot, or null when the slot is empty.
    /// </summary>
    private LorvelinCharacterSet _data;
    private bool _isEnable;
    /// <summary>
    /// Subscribers receive the clicked item itself, so they can read its data.
    /// </summary>
    public delegate void OnClickCharacter(UIControlPrepareBattleCharacterItem power);
    public event OnClickCharacter onClickCharacter;
    /// <summary>
    /// Rotates the plus icon 45 degrees about z while the slot is locked.
    /// </summary>
    private readonly Vector3 iconPlusDisableRotation = new Vector3(0f, 0f, 45f);

    public LorvelinCharacterSet data
    {
        get { return _data; }
        set
        {
            _data = value;
            var hasData = _data != null;
            // Removes the previous model first, so the container holds at most one character after
            // each assignment.
            if (_currLorvelinCharacter != null)
            {
                Destroy(_currLorvelinCharacter);
            }
            if (hasData)
            {
                // The model is loaded from Resources by the path in artAsset and then parented
                // under the container.
                _currLorvelinCharacter = (Instantiate(Resources.Load(_data.artAsset)) as GameObject);
                _currLorvelinCharacter.transform.parent = _GOcharacterContainer.transform;
                _currLorvelinCharacter.transform.localPosition = Vector3.zero;
                // Resets the x and y scale to 1 but keeps the sign of z, so a model mirrored on z
                // stays mirrored.
                _currLorvelinCharacter.transform.localScale = new Vector3(1, 1, Mathf.Sign(_currLorvelinCharacter.transform.localScale.z));
                _imgShadow.gameObject.SetActive(true);
            }
            else
            {
                _imgShadow.gameObject.SetActive(false);
            }
            _plus.gameObject.SetActive(!hasData);

            // Clears any 45-degree lock rotation left by isEnable = false.
            _plus.gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
            if (hasData)
            {
                _txtName.text = _data.name;
                 
                InventoryItem _inventory = GetLorvelinCardInventory(_data.id);
                
                LorvelinSkillProperty _lorvelinSkillProperty= MonoSingleton<LorvelinDataManager>.instance.GetSkillProperty(_data.powerUpID, _data.level);
                
                int UsedCard = _inventory == null ? 0 : _inventory.count;
            }
        }
    }

    public bool isEnable
    {
        get { return _isEnable; }
        set
        {
            _isEnable = value;
            _btnChose.interactable = _isEnable;
            // A locked slot shows no model, so the spawned character is destroyed here.
            if (!_isEnable)
            {
                Destroy(_currLorvelinCharacter);
            }
            _plus.gameObject.SetActive(!_isEnable);
            _imgLock.gameObject.SetActive(!_isEnable);
            _imgShadow.gameObject.SetActive(_isEnable);

            // Enabled slots show the plus upright, and locked slots show it turned by 45 degrees.
            _plus.gameObject.transform.eulerAngles = _isEnable ? new Vector3(0, 0, 0) : iconPlusDisableRotation;
        }
    }

    void Awake()
    {
        _btnChose.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // sound
        if (onClickCharacter != null)
        {
            onClickCharacter(this);
        }
    }

    /// Returns null when no inventory item matches.
    InventoryItem GetLorvelinCardInventory(string lorvelinId)
    {
        InventoryItem inventory = null;
        // Looks up each inventory item's id among the character card templates and returns the
        // first whose lorvelinId matches, following the dictionary's enumeration order.
        foreach (var item in UserProfile.current.gameInfo.inventoryItems.Values)
        {
            LorvelinCardTemplateInfo lorvelinTemplateInfo;
            GamePlayDataManager.instance.lorvelinCardInfos.TryGetValue(item.id, out lorvelinTemplateInfo);
            if (lorvelinTemplateInfo != null && lorvelinTemplateInfo.lorvelinId == lorvelinId)
            {
                inventory = item;
                break;
            }
        }

        return inventory;
    }
}
