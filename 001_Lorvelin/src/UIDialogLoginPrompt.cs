/*
 * Prompts the player to link an account. Later just closes the dialog. The two link buttons close
 * the dialog and then ask LinkAccountManager to link the chosen account.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogLoginPrompt : MonoBehaviour
{
    [SerializeField]
    private Button _btnLater = null;
    [SerializeField]
    private Button _btnFaceBook = null;
    [SerializeField]
    private Button _btnWelviNor = null;

    // Use this for initialization
    void Start()
    {
        _btnLater.onClick.AddListener(OnClickLater);
        _btnFaceBook.onClick.AddListener(OnClickFaceBook);
        _btnWelviNor.onClick.AddListener(OnClickWelviNor);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnClickLater()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");

        Destroy(gameObject);
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so calling Close before the link request
    /// still lets the request start from this handler.
    /// </summary>
    private void OnClickFaceBook()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        Close();
        MonoSingleton<LinkAccountManager>.instance.LinkFacebookAccount();
    }

    private void OnClickWelviNor()
    {
        Debug.Log("OnClickWelviNor");

        AudioManager.Instance.PlaySFX("SFX_Button");
        Close();
        MonoSingleton<LinkAccountManager>.instance.LinkWelviNorAccount();
    }

    private void Close()
    {
        Destroy(gameObject);
    }

    private void OnLinkProcessEnd()
    {

    }
}
