/*
 * Lets the player pick a portrait and edit a nickname, then sends both to the server. Each time
 * the view is enabled or started, the preview and name field are refilled from
 * UserProfile.current. Clicking a portrait only changes the preview and strSelectPortraitID.
 * Validation first checks the name length, then StartValidate runs StartUploadDisplayName, which
 * chains into StartUploadIconAndName when it succeeds. Only that last step sets _uploadSucceeded,
 * and StartValidate reads it after waiting before it dispatches "PlayerIconOrNameChanged" and pops
 * the dialog.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;

public class UIDialogEditPlayerInfo : UIViewControlBase
{
    [Header("LayoutOwnInfo")]
    [SerializeField]
    private UnityEngine.UI.Image _imgOwnportrait;
    [SerializeField]                            
    private InputField	_inputFieldOwnName;
    [SerializeField]
    private Text _txtOwnName;

    [Header("LayoutOther")]
    [SerializeField]                                
    private List<GameObject>	_portraitList;
    [SerializeField]                            
    private Button				_btnValidate;
    [SerializeField]
    private Button _btnClose;

    /// <summary>
    /// Icon id sent on validate, taken from the selected sprite's name. Once saved, it is read back
    /// through GetAsset&lt;Sprite&gt;(iconId), so portrait sprite names act as icon ids.
    /// </summary>
    private string strSelectPortraitID;
    /// <summary>
    /// Set only by StartUploadIconAndName. StartValidate resets it to false before each upload, so
    /// an earlier success cannot count for a later attempt.
    /// </summary>
    private bool _uploadSucceeded;

    void OnEnable()
    {
        // On first activation OnEnable runs before Start, so InitPlayerInfo runs twice. On later
        // re-enables it discards an unconfirmed portrait choice and any typed name.
        InitPlayerInfo();
    }

    void Start()
    {
        InitPlayerInfo();

        strSelectPortraitID = _imgOwnportrait.sprite.name;

        foreach (GameObject child in _portraitList)
		{
            // Every portrait shares one handler, which reads the sprite from the sender object it
            // is passed.
            InputListener.Get(child).onPointerClick += OnClickPortrait;			
		}
		
		_btnValidate.onClick.AddListener(OnClickValidate);
        _btnClose.onClick.AddListener(OnClickClose);
    }

    void InitPlayerInfo()
    {
        // When GetAsset yields null for the stored icon id, the default portrait is shown and its
        // name becomes the selected id.
        _imgOwnportrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
        strSelectPortraitID = _imgOwnportrait.sprite.name;
        _inputFieldOwnName.text = UserProfile.current.userInfo.nickname;
    }

    void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1, false);
        MonoSingleton<UIContextManager>.instance.Pop();
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
	}

    void OnClickValidate()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok", 1, false);
        StartCoroutine(StartValidate());
    }

    IEnumerator StartValidate()
    {
        if (string.IsNullOrEmpty(_inputFieldOwnName.text))
        {
            Debug.Log(string.Format("<color=red>nick name should not be null!</color>"));

            MonoSingleton<GlobalUIHint>.instance.ShowTextHint("Enter name", 2.0f);
            yield break;
        }
        // Accepts 3 to 8 characters. For example, "ab" (2) is rejected, "abc" (3) passes and a
        // 9-character name is rejected. Length counts UTF-16 chars.
        if (_inputFieldOwnName.text.Length <= 2 || _inputFieldOwnName.text.Length > 8)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NAME_LENGTH"), 2.0f);
            yield break;
        }

        _uploadSucceeded = false;
        // Waits for the whole chain, display name and then icon and name, before reading
        // _uploadSucceeded.
        yield return StartCoroutine(StartUploadDisplayName(strSelectPortraitID,_inputFieldOwnName.text));
        if (!_uploadSucceeded)
        {
            // On failure the dialog stays open with the player's input. Any server message box has
            // already been shown by the upload step.
            yield break;
        }
        EventDispatcher.Instance.DispatchEvent("PlayerIconOrNameChanged", 0);
        MonoSingleton<UIContextManager>.instance.Pop();
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_BUTTON);
    }

    void OnClickPortrait(object obj, PointerEventData eventdata)
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1, false);
        // The sender is cast to Component and must carry an Image, otherwise this throws.
        _imgOwnportrait.sprite = ((Component)obj).gameObject.GetComponent<Image>().sprite;
        strSelectPortraitID = ((Component)obj).GetComponent<Image>().sprite.name;
        Debug.Log("Change Portrait to:" + ((Component)obj).gameObject.GetComponent<Image>().sprite.name);
    }

    [System.Obsolete("use StartUploadIconAndName(string iconid,string name)")]
    IEnumerator StartUploadNickname(string nickName)
    {
        if (!string.IsNullOrEmpty(UserProfile.current.userInfo.nickname))
        {
            MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
            var param = new Lorvelin.Net.UploadNicknameParameter();
            param.nickname = nickName ?? string.Empty;
            var upResult = MonoSingleton<Lorvelin.Net.NetworkManager>.instance.SendMessage<Lorvelin.Net.IUploadNicknameAPI, Lorvelin.Net.UploadNicknameParameter, Lorvelin.Net.UploadNicknameResult>(param);
            yield return StartCoroutine(upResult);
            if (upResult.hasError)
            {
                Debug.Log(string.Format("<color=red>up load nickname failed!</color>"));

                yield break;
            }
            Debug.Log(string.Format("<color=green>up load nickname success!</color>"));

            UserProfile.current.userInfo.nickname = nickName;
            UserProfileManager.instance.Save();
        }
    }

    /// <summary>
    /// Second step of the chain. The local profile is changed and saved only after the server
    /// accepts. On error the profile stays as it was and _uploadSucceeded stays false.
    /// </summary>
    IEnumerator StartUploadIconAndName(string iconid, string name)
    {
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        var param = new Lorvelin.Net.UploadSimplifiedPlayerInfoParameter();
        param.nickname = name;
        param.iconId = iconid;
        var upResult = MonoSingleton<Lorvelin.Net.NetworkManager>.instance.SendMessage<Lorvelin.Net.IUploadSimplifiedPlayerInfo, Lorvelin.Net.UploadSimplifiedPlayerInfoParameter, Lorvelin.Net.UploadSimplifiedPlayerInfoResult>(param);
        yield return StartCoroutine(upResult);
        if (upResult.hasError)
        {
            Debug.Log(string.Format("<color=red>up simplified playerinfo failed!</color>"));

            yield break;
        }
        Debug.Log(string.Format("<color=green>up simplified playerinfo success!</color>"));

        UserProfile.current.userInfo.iconId = iconid;
        UserProfile.current.userInfo.nickname = name;
        UserProfileManager.instance.Save();
        _uploadSucceeded = true;
    }

    IEnumerator StartUploadDisplayName(string iconid, string name)
    {
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        Lorvelin.Net.UploadTitleDisplayNameParameter param = new Lorvelin.Net.UploadTitleDisplayNameParameter();
        param.displayName = name;
        // Returns false for the six codes this method reports itself in the message box below, and
        // true for any other code. What NetworkManager does with the result is decided there.
        Lorvelin.Net.NetworkManager.CustomErrorHandler errorHandler = (Lorvelin.Net.NetError e) => 
        {
            return e.code != Lorvelin.Net.ErrorCode.InvalidParams
                && e.code != Lorvelin.Net.ErrorCode.NameNotAvailable
                && e.code != Lorvelin.Net.ErrorCode.UsernameNotAvailable
                && e.code != Lorvelin.Net.ErrorCode.InsufficientFunds
                && e.code != Lorvelin.Net.ErrorCode.ProfaneDisplayName
                && e.code != Lorvelin.Net.ErrorCode.InvalidPartnerResponse;
        };
        var upAsync = MonoSingleton<Lorvelin.Net.NetworkManager>.instance.SendMessage<Lorvelin.Net.IUploadTitleDisplayName, Lorvelin.Net.UploadTitleDisplayNameParameter, Lorvelin.Net.UploadTitleDisplayNameResult>(param, customHandler: errorHandler);
        yield return StartCoroutine(upAsync); ;
        if (upAsync.hasError)
        {
            Debug.Log(upAsync.error.code);
            // These codes surface the server's own message to the player. Any other error is only
            // logged here.
            if (upAsync.error.code == Lorvelin.Net.ErrorCode.InvalidParams
                || upAsync.error.code == Lorvelin.Net.ErrorCode.NameNotAvailable
                || upAsync.error.code == Lorvelin.Net.ErrorCode.UsernameNotAvailable
                || upAsync.error.code == Lorvelin.Net.ErrorCode.InsufficientFunds
                || upAsync.error.code == Lorvelin.Net.ErrorCode.ProfaneDisplayName
                || upAsync.error.code == Lorvelin.Net.ErrorCode.InvalidPartnerResponse)
            {
                MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"),
                    upAsync.error.message, MBButtonStyle.OneButton, LocalizationManager.Get("LOC_OK"));
            }
            Debug.Log(string.Format("<color=red>up displayname failed!</color>"));
            yield break;
        }
        Debug.Log(string.Format("<color=green>up displayname success!</color>"));

        // The icon and name are sent only after the display name is accepted. A rejected name
        // therefore also leaves the icon unchanged on the server and in the profile.
        yield return StartCoroutine(StartUploadIconAndName(iconid, name));
        

    }
}
