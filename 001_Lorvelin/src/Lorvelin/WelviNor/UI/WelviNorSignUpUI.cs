/*
 * Drives the sign-up panel, which collects an email, a username and a password. Awake wires Cancel
 * and Sign Up: Sign Up hands the three field values to onClickSignUp without checking them, while
 * Cancel returns to the login panel of the shared WelviNorUI root. The username, email, password
 * and status setters replace null with an empty string, and the loading property shows or hides a
 * spinner overlay, resetting its fill to full. The spinner and Tab helpers are written the same
 * way as on the login panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace Lorvelin.WelviNor.UI
{
    public class WelviNorSignUpUI : MonoBehaviour
    {
        public System.Action<WelviNorSignUpUI> onClickCancel;
        public System.Action<WelviNorSignUpUI, string, string, string> onClickSignUp;

        [Header("UI"), SerializeField]
        Button _btnCanel;
        [SerializeField]
        Button _btnSignUp;
        [SerializeField]
        InputField _iptEmail;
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
        /// Looks up the RectTransform on first use and caches it.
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
            set { _iptUsername.text = value ?? string.Empty; } 
        }

		public string email { 
            get { return _iptEmail.text; } 
            // Null becomes an empty string, so this setter never writes null into the field.
            set { _iptEmail.text = value ?? string.Empty; } 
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
            // The getter reads the overlay's active flag; either way the setter resets the fill
            // and the step.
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
            
            _btnCanel.onClick.AddListener(OnClickCancelInternal);
            _btnSignUp.onClick.AddListener(OnClickSignUpInternal);
        }

        private void Update() {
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
        /// At 0.8 per second, one sweep between empty and full takes 1.25 seconds.
        /// </summary>
        private float _circleSpeed = .8f;
        void ShowLoading()
        {
            _rtfLoading.gameObject.SetActive(true);
            // Fill starts at 1 in step 0, so the first update clamps at once and starts emptying
            // clockwise.
            _circlefillStep = 0;
            _imgCircle.fillAmount = 1;
        }

        void HideLoading()
        {
            _rtfLoading.gameObject.SetActive(false);
            _circlefillStep = 0;
            _imgCircle.fillAmount = 1;
        }
       

        void UpdateLoading()
        {
            if( !_rtfLoading.gameObject.activeSelf )
                return;

            var step = this._circlefillStep;
            float fillAmount = _imgCircle.fillAmount;

            // Example at deltaTime 0.025: each frame moves the fill by 0.02, so from 0.99 it
            // reaches 1.01, clamps to 1, and step 1 begins.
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
                // Only active child input fields are collected, in hierarchy order, which sets the
                // Tab order.
                InputField[] all = transform.GetComponentsInChildren<InputField>();
                if( all != null && all.Length > 0 )
                {
                    int index = Array.FindIndex(all, (o) => {
                        return o == selected;
                    });
                    // No selection or a non-field selection sends focus to the first field;
                    // otherwise it moves one on and wraps, so with three fields Tab from index 2
                    // goes to 0.
                    if( index < 0 || index >= all.Length)
                    {
                        index = 0;
                    }
                    else{
                        index = (index + 1) % all.Length;
                    }

                    // The pointer click activates the field for typing, and the selection call
                    // keeps the EventSystem in step with it.
                    all[index].OnPointerClick(new PointerEventData(EventSystem.current));
                    EventSystem.current.SetSelectedGameObject(all[index].gameObject, new BaseEventData(EventSystem.current));
                }
            }
        }

        #endregion


        #region event listener
        /// <summary>
        /// Cancel goes back to the login panel with its status text cleared and its spinner
        /// stopped. It reaches that panel through WelviNorUI.Find, which can create the root if
        /// none is active.
        /// </summary>
        private void OnClickCancelInternal()
        {
            Hide();

            var temp = WelviNorUI.Find();
            temp.uiSignUp.Hide();

            temp.uiLogin.status = string.Empty;
            temp.uiLogin.loading = false;
            temp.uiLogin.Show();
        }

        private void OnClickSignUpInternal()
        {
            var email = _iptEmail.text;
            var username = _iptUsername.text;
            var pwd = _iptPassword.text;

            if( onClickSignUp != null )
            {
                // The order is email, username, password, unlike the login panel's username,
                // password, empty string, so handlers must not swap them.
                onClickSignUp(this, email, username, pwd);
            }
        }
        #endregion
    }
}
