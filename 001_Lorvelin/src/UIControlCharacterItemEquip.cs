/*
 * Shows one LorvelinCharacterSet as a selectable tile and passes clicks to onCharacterClick
 * subscribers. Assigning data fills the icon, name and description, then copies the set's
 * isEquiped into the tile. Setting isEquiped later writes back to that same set and dims the
 * button to half alpha when unequipped. Awake wires the button once, and OnDestroy drops all
 * subscribers.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// List tile for picking a character; writing isEquiped writes straight into the shared
/// LorvelinCharacterSet.
/// </summary>
public class UIControlCharacterItemEquip : MonoBehaviour
{
    public delegate void OnCharacterClick(UIControlCharacterItemEquip character);

    [SerializeField] private Button _button;
    [SerializeField] private Image _buttonImage;
    [SerializeField] private Image _iconBackground;
    [SerializeField] private Image _icon;
    [SerializeField] private Text _name;
    [SerializeField] private Text _description;

    [HideInInspector] public SpriteSet characterSpriteSet;

    private LorvelinCharacterSet _data;
    private readonly Color _equipedColor = new Color(1f, 1f, 1f, 1f);
    private bool _isEquiped;

    private readonly Color _unequipedColor = new Color(1f, 1f, 1f, 0.5f);

    private bool _disable;

    public event OnCharacterClick onCharacterClick;

    public LorvelinCharacterSet data
    {
        get { return _data; }
        set
        {
            _data = value;

            bool hasData = _data != null;
            // characterSpriteSet must be assigned before data, since it is indexed with the set's
            // icon key.
            _icon.sprite = hasData ? characterSpriteSet[_data.icon] : null;
            _name.text = hasData ? _data.name : null;
            _description.text = hasData ? _data.description : null;

            // Going through the property rather than the field also refreshes the button colour.
            isEquiped = hasData ? _data.isEquiped : false;
        }
    }

    public bool isEquiped
    {
        get { return _isEquiped; }
        set
        {
            _isEquiped = value;
            // With no data the flag is still stored, but neither a set nor the colour is touched.
            if (_data == null)
            {
                return;
            }
            _data.isEquiped = _isEquiped;
            _buttonImage.color = _isEquiped ? _equipedColor : _unequipedColor;
        }
    }

    public bool disable
    {
        get { return _disable; }
        set
        {
            _disable = value;
            _button.interactable = _disable;
        }
    }

    private void Awake()
    {
        _button.onClick.AddListener(OnClickItem);
    }

    private void OnDestroy()
    {
        // Drops every subscriber so the event holds no listeners once the tile is gone.
        onCharacterClick = null;
    }

    public void OnClickItem()
    {
        //声音
        AudioManager.Instance.PlaySFX("SFX_Button");

        if (onCharacterClick != null)
        {
            onCharacterClick(this);
        }
    }
}
