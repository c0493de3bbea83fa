/*
 * Drives one reward-box button. The state setter swaps the sprite and sets whether the button can
 * be clicked, and only CAN_OPEN turns on the pulsing, rotating glow that Update plays each frame.
 * A click reaches OnClickBox with _boxID only while the box can be opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlBoxBtn : MonoBehaviour {

    [SerializeField]
    private Button _btnBox;
    [SerializeField]
    private Image _imgBox;
    [SerializeField]
    private Sprite _imgDisable;
    [SerializeField]
    private Sprite _imgCanOpen;
    [SerializeField]
    private Sprite _imgOpened;
    [SerializeField]
    private GameObject _goGrow;
    [SerializeField]
    private Text _txtBoxNum;

    private bool _isDisplayCanOpenAnim;

    public Callback<string> OnClickBox;

    public enum EBoxState {
        DISABLE,
        CAN_OPEN,
        OPENED,
    }

    public string _boxID;

    private EBoxState _boxState;
    public EBoxState state {
        get { return _boxState; }
        // Each assignment resets the box scale to 1, so a pulse stopped mid-way does not leave the
        // image enlarged.
        set {
            _boxState = value;
            _imgBox.transform.localScale = Vector3.one;
            switch (_boxState) {
                case EBoxState.DISABLE:
                    _imgBox.sprite = _imgDisable;
                    _btnBox.interactable = false;
                    _isDisplayCanOpenAnim = false;
                    break;
                case EBoxState.CAN_OPEN:
                    _imgBox.sprite = _imgCanOpen;
                    _btnBox.interactable = true;
                    _isDisplayCanOpenAnim = true;
                    break;
                case EBoxState.OPENED:
                    _imgBox.sprite = _imgOpened;
                    _btnBox.interactable = false;
                    _isDisplayCanOpenAnim = false;
                    break;
            }
        }
    }


    private void Awake() {
        // Registered once here; besides the interactable flag, OnBoxClick also checks the state
        // before raising the event.
        _btnBox.onClick.AddListener(OnBoxClick);
    }

    private void Update() {
        if (_isDisplayCanOpenAnim) {
            _goGrow.SetActive(true);     
            // The glow turns 70 degrees per second while shown.
            _goGrow.transform.Rotate(0.0f, 0.0f, Time.deltaTime * 70.0f, Space.Self);
            // The scale bounces between about 1.0 and 1.2 at one unit per second. Starting from
            // 1.0 with _scaleRatio 1, it passes 1.2 after about 0.2 s, then the sign flips and it
            // shrinks back below 1.0.
            if(_imgBox.transform.localScale.x < 1.0f) {
                _scaleRatio = 1;
            }
            if(_imgBox.transform.localScale.x > 1.2) {
                _scaleRatio = -1;
            }

            float scale = _scaleRatio * Time.deltaTime;
            _imgBox.transform.localScale = new Vector3(_imgBox.transform.localScale.x + scale, _imgBox.transform.localScale.y + scale, 1.0f);
        } else {
            if (_goGrow.activeSelf) {
                _goGrow.SetActive(false);
            }
        }
    }

    private int _starCount;
    public int StarCount {      
        get { return _starCount; }
        set {
            _starCount = value;
            _txtBoxNum.text = _starCount.ToString();             
        }
    }

    private int _scaleRatio = 1;


    private void OnBoxClick() {
        Debug.Log("OnBoxClick");
        if(OnClickBox != null) {
            // The event fires only for a CAN_OPEN box. Stopping the animation leaves state
            // unchanged, so the sprite and button stay as they are until the owner sets a new
            // state.
            if(state == EBoxState.CAN_OPEN) {
                OnClickBox(_boxID);
                _isDisplayCanOpenAnim = false;
            }
        }
    }

}
