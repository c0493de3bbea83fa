using UnityEngine;


namespace Lorvelin.WelviNor.UI
{
    /// <summary>
    /// Root that holds the login, sign-up and confirmation panels; other code reaches it through
    /// Find.
    /// </summary>
    public class WelviNorUI : MonoBehaviour
    {
        [SerializeField]
        RectTransform _rectTransform;

        [SerializeField]
        RectTransform _rtfRoot;

        [Header("UI"), SerializeField]
        WelviNorLoginUI _uiLogin;
        [Header("UI"), SerializeField]
        WelviNorSignUpUI _uiSignUp;
        [Header("UI"), SerializeField]
        WelviNorSignUpConfirmUI _uiSignUpConfirm;

        public WelviNorLoginUI uiLogin{
            get{return _uiLogin;}
        }

        public WelviNorSignUpUI uiSignUp{
            get{return _uiSignUp;}
        }

        public WelviNorSignUpConfirmUI uiSignUpConfirm{
            get{return _uiSignUpConfirm;}
        }

        #region public static methods
        /// <summary>
        /// Returns the first active WelviNorUI. FindObjectsOfType skips inactive objects, so a
        /// deactivated root is not reused and the "WelviNorUI" prefab is instantiated from
        /// Resources instead. Returns null and logs an error when that fails.
        /// </summary>
        public static WelviNorUI Find()
        {
            WelviNorUI instance = null;

            WelviNorUI[] allInstances = GameObject.FindObjectsOfType<WelviNorUI>();
            if (allInstances == null || allInstances.Length == 0)
                instance = null;
            else
                instance = allInstances[0];

            if (instance != null)
                return instance;
            
            var welviNorUISrc = Resources.Load<GameObject>("WelviNorUI");
            if( welviNorUISrc != null )
            {
                GameObject welviNorUIInst = GameObject.Instantiate(welviNorUISrc) as GameObject;
                instance = welviNorUIInst.GetComponent<WelviNorUI>();
            }

            if( instance == null )
                Debug.LogError("can not found welvinor ui!");

            return instance;
        }
        #endregion


    }
}
