/*
 * The OK button is wired in Awake to the close handler, which hides this panel, calls
 * onClickClose, then finds the shared root through WelviNorUI.Find, stops its sign-up spinner,
 * hides the LoadingManager overlay and destroys the root. The loading property and spinner helpers
 * mirror those of the login panel: setting loading shows or hides an overlay and resets its fill,
 * and UpdateLoading ping-pongs the fill between 0 and 1 at 0.8 per second.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace Lorvelin.WelviNor.UI
{
    /// <summary>
    /// Confirmation panel. Its OK button closes this panel and then tears down the whole shared
    /// WelviNorUI root.
    /// </summary>
    public class WelviNorSignUpConfirmUI : MonoBehaviour
    {
        public System.Action<WelviNorSignUpConfirmUI> onClickClose;
        public System.Action<WelviNorSignUpConfirmUI, string, string, string> onClickLogin;

        [Header("UI"), SerializeField]
        Button _btnOK;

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

		public bool loading { 
            // The getter reads the overlay's active flag; the setter resets the spinner to full
            // fill in step 0 in either direction.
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
            
           _btnOK.onClick.AddListener(OnClickCloseInternal);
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

            // Step 0 fills until past 1, then clamps and switches to emptying clockwise; step 1
            // empties until below 0, then clamps and switches back.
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
                // Fields come from active children in hierarchy order; an unselected or non-field
                // control sends focus to the first one, otherwise it moves one on and wraps to 0.
                InputField[] all = transform.GetComponentsInChildren<InputField>();
                if( all != null && all.Length > 0 )
                {
                    int index = Array.FindIndex(all, (o) => {
                        return o == selected;
                    });
                    if( index < 0 || index >= all.Length)
                    {
                        index = 0;
                    }
                    else{
                        index = (index + 1) % all.Length;
                    }

                    all[index].OnPointerClick(new PointerEventData(EventSystem.current));
                    EventSystem.current.SetSelectedGameObject(all[index].gameObject, new BaseEventData(EventSystem.current));
                }
            }
        }

        #endregion


        #region event listener
        private void OnClickCloseInternal()
        {
            // Hidden before the callback runs, so the handler already sees this panel inactive.
            Hide();

            if( onClickClose != null )
            {
                onClickClose(this);
            }

            // If no root is active, Find instantiates one from the prefab, and that root is then
            // torn down below.
            var temp = WelviNorUI.Find();

            // Turns off the sign-up panel's spinner overlay before the root goes away.
            temp.uiSignUp.loading = false;

            // Destroy takes effect at the end of the frame, so deactivating first hides the root
            // at once and makes Find, which skips inactive objects, ignore it in the meantime.
            temp.gameObject.SetActive(false);

            // Dismisses the LoadingManager singleton's loading overlay as well.
            MonoSingleton<LoadingManager>.instance.HideLoading();

            GameObject.Destroy(temp.gameObject);
        }
        #endregion
    }
}
