/*
 * Shows the character in one selected slot, or a plus marker when the slot is empty, and forwards
 * clicks to onSelectedCharacterClick. Assigning data stores a new LorvelinCharacterSet built from
 * the value instead of the value itself. Assigning null empties the slot, hides the icon and
 * disables the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlSelectedCharacterEquip : MonoBehaviour
{
    public delegate void OnSelectedCharacterClick(UIControlSelectedCharacterEquip character);

    [SerializeField] private Button _button;
    [SerializeField] private Image _icon;
    [SerializeField] private Text _name;

    [SerializeField] private Image _imgPlus;
    
    [HideInInspector] public SpriteSet characterSpriteSet;

    private bool _hasData;
    private LorvelinCharacterSet _data;

    public event OnSelectedCharacterClick onSelectedCharacterClick;

    public LorvelinCharacterSet data
    {
        get { return _data; }
        set
        {
            _data = (value != null) ? new LorvelinCharacterSet(value) : null;

            _hasData = _data != null;
            _button.interactable = _hasData;
            // Reads through the data getter, which returns the new set built above.
            _icon.sprite = _hasData ? characterSpriteSet[data.icon] : null;
            _icon.gameObject.SetActive(_hasData);
            _imgPlus.gameObject.SetActive(!_hasData);
            
            _name.text = _hasData ? data.name : null;
        }
    }

    private void Awake()
    {
        _button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {

        //声音
        AudioManager.Instance.PlaySFX("SFX_Button");

        if (onSelectedCharacterClick != null)
        {
            onSelectedCharacterClick(this);
        }
    }
}
