/*
 * Drives the login panel: Awake wires the close, login and sign-up buttons, and Update moves focus
 * on Tab and animates the loading spinner every frame. Login hands both field values, plus an
 * empty third string, to onClickLogin without checking them. Close calls onClickClose and then
 * hides the panel; sign-up hides it and asks the WelviNorSDK singleton to start sign-up with null
 * arguments. While the spinner overlay is active, Tab is ignored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace Lorvelin.WelviNor.UI
{
    public class WelviNorLoginUI : MonoBehaviour
    {
        public System.Action<WelviNorLoginUI> onClickClose;
        public System.Action<WelviNorLoginUI, string, string, string> onClickLogin;

        [Header("UI"), SerializeField]
        Button _btnClose;
        [SerializeField]
        Button _btnLogin;
        [SerializeField]
        Button _btnSignUp;
        [SerializeField]
        InputField _iptUsername;
        [SerializeField]
        InputField _iptPassword;
        [SerializeField]
        Text _txtStatus;

        [Header("Loading"), SerializeField] 
        RectTransform _rtfLoading;
        [SerializeField]
        Image _imgCircleBg;
        [SerializeField]
        Image _imgCircle;

        RectTransform _rectTransform;
        /// <summary>
        /// Looks up the RectTransform on first use and caches it for later calls.
        /// </summary>
        public RectTransform rectTransform
        {
            get{
                if( _rectTransform == null ){
                    _rectTransform = gameObject.GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }

		public string username { 
            get { return _iptUsername.text; } 
            // Null is stored as an empty string, here and in the password and status setters.
            set { _iptUsername.text = value ?? string.Empty; } 
        }

		public string password { 
            get { return _iptPassword.text; } 
            set { _iptPassword.text = value ?? string.Empty; } 
        }

		public string status { 
            get { return _txtStatus.text; } 
            set { _txtStatus.text = value ?? string.Empty; } 
        }

		public bool loading { 
            get { return _rtfLoading.gameObject.activeSelf; } 
            set
            {
                if( value )
                {
                    ShowLoading();
                }
                else{
                    HideLoading();
                }
            }
        }

        private void Awake() {

            _btnLogin.onClick.AddListener(OnClickLoginInternal);
            _btnClose.onClick.AddListener(OnClickCloseInternal);
            _btnSignUp.onClick.AddListener(OnClickSignUpInternal);
        }

        private void Update() {
            CheckInputTab();
            UpdateLoading();
        }

        #region UI Methods
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private int _circlefillStep;
        /// <summary>
        /// Fill change per second; at 0.8 a full sweep between 0 and 1 takes 1.25 seconds, about 75
        /// frames at 60 fps.
        /// </summary>
        private float _circleSpeed = .8f;
        void ShowLoading()
        {
            _rtfLoading.gameObject.SetActive(true);
            _circlefillStep = 0;
            // Starting at full fill in step 0 means the first update overshoots 1, clamps, and
            // turns to emptying clockwise.
            _imgCircle.fillAmount = 1;
        }

        void HideLoading()
        {
            _rtfLoading.gameObject.SetActive(false);
            _circlefillStep = 0;
            _imgCircle.fillAmount = 1;
        }
       

        /// <summary>
        /// Ping-pongs the radial fill: step 0 grows it until it passes 1, step 1 shrinks it until
        /// it drops below 0, and each turn clamps the value and flips fillClockwise.
        /// </summary>
        void UpdateLoading()
        {
            if( !_rtfLoading.gameObject.activeSelf )
                return;

            var step = this._circlefillStep;
            float fillAmount = _imgCircle.fillAmount;

            if( step == 0 )
            {
                fillAmount += _circleSpeed * Time.deltaTime;
                if( fillAmount > 1 ){
                    fillAmount = 1;
                    step = 1;
                    _imgCircle.fillClockwise = true;
                }

                _circlefillStep = step;
                _imgCircle.fillAmount = fillAmount;

                return;
            }

            fillAmount -= _circleSpeed * Time.deltaTime;
            if( fillAmount < 0 ){
                fillAmount = 0;
                step = 0;
                _imgCircle.fillClockwise = false;
            }

            _circlefillStep = step;
            _imgCircle.fillAmount = fillAmount;
        }

        private void CheckInputTab()
        {
            if( _rtfLoading.gameObject.activeSelf )
                return;

            if( Input.GetKeyDown(KeyCode.Tab) )
            {
                GameObject current = EventSystem.current.currentSelectedGameObject;
                Selectable selected = current != null ? current.GetComponent<Selectable>() : null;
                // Only active child input fields are collected, in hierarchy order, and that order
                // is the Tab order.
                InputField[] all = transform.GetComponentsInChildren<InputField>();
                if( all != null && all.Length > 0 )
                {
                    int index = Array.FindIndex(all, (o) => {
                        return o == selected;
                    });
                    // When nothing or a non-field control is selected, focus goes to the first
                    // field; otherwise it moves one on and wraps, so with two fields Tab from
                    // index 1 returns to index 0.
                    if( index < 0 || index >= all.Length)
                    {
                        index = 0;
                    }
                    else{
                        index = (index + 1) % all.Length;
                    }

                    // The pointer click activates the field for typing, and setting the selected
                    // object keeps the EventSystem's selection in step with it.
                    all[index].OnPointerClick(new PointerEventData(EventSystem.current));
                    EventSystem.current.SetSelectedGameObject(all[index].gameObject, new BaseEventData(EventSystem.current));
                }
            }
        }

        #endregion

        #region event listener
        private void OnClickLoginInternal()
        {
            var userName = _iptUsername.text;
            var pwd = _iptPassword.text;

            if( onClickLogin != null )
            {
                // The third argument is always empty here; the sign-up panel uses the same
                // delegate shape for email, username and password.
                onClickLogin(this, userName, pwd, string.Empty);
            }
       }

        private void OnClickCloseInternal()
        {
            if( onClickClose != null )
            {
                onClickClose(this);
            }

            // Hides after the callback, so the handler still sees the panel active.
            Hide();
        }

        private void OnClickSignUpInternal()
        {
            Hide();

            MonoSingleton<WelviNorSDK>.instance.SignUp(null, null, null);
        }
        #endregion
    }
}
