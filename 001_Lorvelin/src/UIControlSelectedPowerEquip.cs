/*
 * Shows the power in one selected slot, or a plus marker when the slot is empty, and forwards
 * clicks to onSelectedPowerClick. Assigning data stores a new LorvelinSkillSet built from the
 * value. Assigning null empties the slot, hides the icon and disables the button, so an empty slot
 * can't be clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlSelectedPowerEquip : MonoBehaviour
{
    public delegate void OnSelectedPowerClick(UIControlSelectedPowerEquip power);

    [SerializeField] private Button _button;
    [SerializeField] private Image _icon;
    [SerializeField] private Text _name;

    [SerializeField]
    private Image _imgPlus;

    [HideInInspector] public SpriteSet powerSpriteSet;

    private bool _hasData;
    private LorvelinSkillSet _data;

    public event OnSelectedPowerClick onSelectedPowerClick;

    public LorvelinSkillSet data
    {
        get { return _data; }
        set
        {
            _data = (value != null) ? new LorvelinSkillSet(value) : null;

            _hasData = _data != null;
            _button.interactable = _hasData;
            // Reads through the data getter, which returns the new set built above.
            _icon.sprite = _hasData ? powerSpriteSet[data.icon] : null;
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
        
        if (onSelectedPowerClick != null)
        {
            onSelectedPowerClick(this);
        }
    }
}
