using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIDialogLogin : MonoBehaviour {

	/// <summary>
	/// Raised when the close button is pressed, just before the dialog hides itself.
	/// </summary>
	public System.Action<UIDialogLogin> onClickClose;
	/// <summary>
	/// Receives the dialog, the username, the password and a third string, which the login button
	/// path here always passes as empty.
	/// </summary>
	public System.Action<UIDialogLogin, string, string, string> onClickLogin;

	[Header("UI")]
	[SerializeField]
	private Button _btnClose;
	[SerializeField]
	private Button _btnLogin;

	[SerializeField]
	private InputField _iptUsername;
	[SerializeField]
	private InputField _iptPassword;

	[SerializeField]
	private Text _txtStatus;

	[Header("Loading")]
	[SerializeField]
	private RectTransform _rtfLoading;
	[SerializeField]
	private Image _imgCircleBg;
	[SerializeField]
	private Image _imgCircle;


	//=========================================================
	// Public Method
	//=========================================================
	public RectTransform rectTransform {
		get {
			// The RectTransform is looked up on first access and cached in _rectTransform for
			// later calls.
			if (_rectTransform == null) {
				_rectTransform = this.gameObject.GetComponent<RectTransform> ();
			}
			return _rectTransform;
		}
	}

	public string username {
		get {
			return this._iptUsername.text;
		}
		set { 
			// A null value is stored as an empty string, so the field never holds null text.
			this._iptUsername.text = value != null ? value : System.String.Empty; 
		}
	}

	public string password {
		get {
			return this._iptPassword.text;
		}
		set { 
			this._iptPassword.text = value != null ? value : System.String.Empty; 
		}
	}

	public string status {
		get {
			return this._txtStatus.text;
		}
		set {
			this._txtStatus.text = value != null ? value : System.String.Empty; 
		}
	}

	/// <summary>
	/// Reads whether the loading overlay is active; setting it also resets the circle animation to
	/// its start state.
	/// </summary>
	public bool loading {
		get {
			return _rtfLoading.gameObject.activeSelf;
		}
		set {
			if (value) {
				this.ShowLoading ();
			} else {
				this.HideLoading ();
			}
		}
	}

	void Awake() {
		// Wires both buttons once, so the callbacks fire only through the internal handlers below.
		this._btnLogin.onClick.AddListener (this.OnClickLoginInternal);
		this._btnClose.onClick.AddListener (this.OnClickCloseInternal);
	}

	void Update() {
		// Tab handling runs before the animation step and is skipped while loading is shown.
		this.CheckInputTab ();
		this.UpdateLoading ();
	}
		
	public void Show() {
		this.gameObject.SetActive (true);
	}

	public void Hide() {
		this.gameObject.SetActive (false);
	}

	//=========================================================
	// Methods
	//=========================================================
	void ShowLoading() {
		this._rtfLoading.gameObject.SetActive (true);

		this._circlefillStep = 0;
		this._imgCircle.fillAmount = 1;
	}

	void HideLoading() {
		this._rtfLoading.gameObject.SetActive (false);

		this._circlefillStep = 0;
		this._imgCircle.fillAmount = 1;
	}

	/// <summary>
	/// Moves the circle fill back and forth between 0 and 1 at _circleSpeed per second, so one
	/// sweep at 0.8 takes 1.25 seconds, and flips the fill direction at each end.
	/// </summary>
	void UpdateLoading() {
		if (this._rtfLoading.gameObject.activeSelf == false) {
			return;
		}
		
		float fillAmount = this._imgCircle.fillAmount;
		// ShowLoading starts at fill 1 in this step, so the first frame clamps at 1 and switches
		// straight to emptying.
		if (this._circlefillStep == 0) {
			fillAmount = fillAmount + (Time.deltaTime * _circleSpeed);
			if (fillAmount > 1) {
				fillAmount = 1;
				this._circlefillStep = 1;

				this._imgCircle.fillClockwise = true;
			}

			this._imgCircle.fillAmount = fillAmount;
		} else {
			fillAmount = fillAmount - (Time.deltaTime * _circleSpeed);
			if (fillAmount < 0) {
				fillAmount = 0;
				this._circlefillStep = 0;

				this._imgCircle.fillClockwise  = false;
			}

			this._imgCircle.fillAmount = fillAmount;
		}
	}

	/// <summary>
	/// Moves focus to the next InputField under this dialog when Tab is pressed: with two fields
	/// and the second selected, the index becomes (1+1)%2 = 0, and with nothing selected FindIndex
	/// gives -1, so it also picks 0.
	/// </summary>
	void CheckInputTab() {
		if (this._rtfLoading.gameObject.activeSelf == true) {
			return ;
		}

		if (Input.GetKeyDown (KeyCode.Tab)) {
			GameObject currentObject = EventSystem.current.currentSelectedGameObject;
			Selectable selected = currentObject != null ? currentObject.GetComponent<Selectable>() : null;
			InputField[] iptFields = this.transform.GetComponentsInChildren<InputField> ();
			if (iptFields != null && iptFields.Length > 0) {
				int index = System.Array.FindIndex<InputField> (iptFields, (o) => {
					return o == selected;
				});
				if (index < 0 || index >= iptFields.Length) {
					index = 0;
				} else {
					index = (index + 1) % iptFields.Length;
				}
				// The simulated click activates the field for typing before it becomes the
				// EventSystem selection.
				iptFields[index].OnPointerClick (new PointerEventData(EventSystem.current));
				EventSystem.current.SetSelectedGameObject(iptFields[index].gameObject, new BaseEventData(EventSystem.current));
			}
		}
	}

	void OnClickLoginInternal() {
		string username = this._iptUsername.text;
		string password = this._iptPassword.text;

		if (this.onClickLogin != null) {
			this.onClickLogin (this, username, password, System.String.Empty);
		}
	}

	void OnClickCloseInternal() {
		if (this.onClickClose != null) {
			// The callback runs while the dialog is still active; Hide follows it.
			this.onClickClose (this);
		}
		Hide ();
	}

	//=========================================================
	// Values
	//=========================================================
	RectTransform _rectTransform;

	/// <summary>
	/// 0 means the circle is filling, 1 means it is emptying.
	/// </summary>
	int _circlefillStep;
	float _circleSpeed = 0.8f;
}
