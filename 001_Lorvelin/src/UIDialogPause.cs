/*
 * Pause dialog with Resume and Quit buttons. Either choice resumes the battle or forces a quit,
 * then destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogPause : MonoBehaviour
{
    [SerializeField]
    private Button btnResume = null;
    [SerializeField]
    private Button btnQuit = null;
    [SerializeField]
    private Transform layoutMainPage = null;

    /// <summary>
    /// Buttons are wired in code, and the dialog bounces in when it first starts.
    /// </summary>
    void Start ()
    {
        btnResume.onClick.AddListener(OnClickResume);
        btnQuit.onClick.AddListener(OnClickQuit);
        BounceDialog();
    }

    /* Call Backs */

    private void OnClickResume()
    {
        BattleManager.Instance.ResumeGame();
        Destroy(gameObject);
    }

    private void OnClickQuit()
    {
        UIManagerForBattle.Instance.uiGamePlayControl.ForceQuitGame();
        Destroy(gameObject);
    }

    // Bounce dialog
    private void BounceDialog()
    {
        // Every tween ignores time scale, so the bounce plays even when Time.timeScale is 0. The X
        // steps 0.9433963, 1.0416667 and 0.98039216 are the reciprocals of the Y steps 1.06, 0.96
        // and 1.02, so the page's area stays about the same.
        LeanTween.scaleY(layoutMainPage.gameObject, 1.06f, 0.04f).setOnComplete(() =>
        {
            LeanTween.scaleY(layoutMainPage.gameObject, 0.96f, 0.08f).setOnComplete(() =>
            {
                LeanTween.scaleY(layoutMainPage.gameObject, 1.02f, 0.06f).setOnComplete(() =>
                {
                    LeanTween.scaleY(layoutMainPage.gameObject, 1f, 0.04f).setIgnoreTimeScale(true);
                    LeanTween.scaleX(layoutMainPage.gameObject, 1f, 0.04f).setIgnoreTimeScale(true);
                }).setIgnoreTimeScale(true);
                LeanTween.scaleX(layoutMainPage.gameObject, 0.98039216f, 0.06f).setIgnoreTimeScale(true);
            }).setIgnoreTimeScale(true);
            LeanTween.scaleX(layoutMainPage.gameObject, 1.0416667f, 0.08f).setIgnoreTimeScale(true);
        }).setIgnoreTimeScale(true);
        LeanTween.scaleX(layoutMainPage.gameObject, 0.9433963f, 0.04f).setIgnoreTimeScale(true);
    }

}
