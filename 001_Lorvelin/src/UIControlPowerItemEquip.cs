/*
 * Shows one LorvelinSkillSet as a selectable power tile and passes clicks to onPowerClick
 * subscribers. Assigning data fills icon, name and description, then loads isEquiped and
 * equipedSlot from the set. Setting either property afterwards writes straight back into that same
 * set, so other holders of the set see the change. Only isEquiped changes the look, with full
 * alpha when equipped and half alpha when not.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// List tile for picking a power; isEquiped and equipedSlot write straight into the shared
/// LorvelinSkillSet.
/// </summary>
public class UIControlPowerItemEquip : MonoBehaviour
{
    public delegate void OnPowerClick(UIControlPowerItemEquip power);

    [SerializeField] private Button _button;
    [SerializeField] private Image _buttonImage;
    [SerializeField] private Image _iconBackground;
    [SerializeField] private Image _icon;
    [SerializeField] private Text _name;
    [SerializeField] private Text _description;

    [HideInInspector] public SpriteSet powerSpriteSet;

    private LorvelinSkillSet _data;
    private readonly Color _equipedColor = new Color(1f, 1f, 1f, 1f);
    private int _equipedSlot;
    private bool _isEquiped;

    private readonly Color _unequipedColor = new Color(1f, 1f, 1f, 0.5f);

    private bool _interactable;

    public event OnPowerClick onPowerClick;

    public LorvelinSkillSet data
    {
        get { return _data; }
        set
        {
            _data = value;

            bool hasData = _data != null;
            // powerSpriteSet must be assigned before data, since it is indexed with the set's icon
            // key.
            _icon.sprite = hasData ? powerSpriteSet[_data.icon] : null;
            _name.text = hasData ? _data.name : null;
            _description.text = hasData ? _data.description : null;

            isEquiped = hasData ? _data.isEquiped : false;
            // -1 is the slot stored when there is no data.
            equipedSlot = hasData ? _data.equipedSlot : -1;
        }
    }

    public bool isEquiped
    {
        get { return _isEquiped; }
        set
        {
            _isEquiped = value;
            if (_data == null)
            {
                return;
            }
            _data.isEquiped = _isEquiped;
            _buttonImage.color = _isEquiped ? _equipedColor : _unequipedColor;
        }
    }

    public int equipedSlot
    {
        get { return _equipedSlot; }
        set
        {
            _equipedSlot = value;
            // With no data the slot is kept only on the tile.
            if (_data == null)
            {
                return;
            }
            // Unlike isEquiped, the slot changes no visual.
            _data.equipedSlot = _equipedSlot;
        }
    }

    public bool interactable
    {
        get { return _interactable; }
        set
        {
            _interactable = value;
            // Toggles the button directly; the stored flag is only what was last set.
            _button.interactable = _interactable;
        }
    }

    private void Awake()
    {
        _button.onClick.AddListener(OnClickItem);
    }

    private void OnDestroy()
    {
        // Drops every subscriber so the event holds no listeners once the tile is gone.
        onPowerClick = null;
    }

    public void OnClickItem()
    {

        //声音
        AudioManager.Instance.PlaySFX("SFX_Button");

        if (onPowerClick != null)
        {
            onPowerClick(this);
        }
    }
}
