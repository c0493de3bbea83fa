using Lorvelin.Net;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings dialog of the main menu: music and sound on or off, analytics opt-out, and the reset of
/// the player's progress on the server and in the local profile, after which the game starts again
/// from the login scene as a new player.
/// </summary>
public class UIDialogResetProgress : MonoBehaviour
{
    // Mixer levels in dB; -80 is the floor that AudioManager takes as muted.
    private const float VolumeOn = 0f;
    private const float VolumeOff = -80f;

    [SerializeField] private Toggle _tglMusic;
    [SerializeField] private Toggle _tglSound;
    [SerializeField] private Toggle _tglAnalytics;
    [SerializeField] private Button _btnReset;
    [SerializeField] private Button _btnClose;

    void Awake()
    {
        _tglMusic.isOn = AudioManager.Instance.BGMVolume > VolumeOff;
        _tglSound.isOn = AudioManager.Instance.SFXVolume > VolumeOff;
        _tglAnalytics.isOn = PlayerPrefs.GetInt("AnalyticsOptOut", 0) == 0;

        _tglMusic.onValueChanged.AddListener(on => AudioManager.Instance.BGMVolume = on ? VolumeOn : VolumeOff);
        _tglSound.onValueChanged.AddListener(on => AudioManager.Instance.SFXVolume = on ? VolumeOn : VolumeOff);
        _tglAnalytics.onValueChanged.AddListener(OnAnalyticsChanged);
        _btnReset.onClick.AddListener(OnClickReset);
        _btnClose.onClick.AddListener(() => Destroy(gameObject));
    }

    private void OnAnalyticsChanged(bool on)
    {
        PlayerPrefs.SetInt("AnalyticsOptOut", on ? 0 : 1);
        MonoSingleton<AnalyticsLogger>.instance.SetOptOut(!on);
    }

    private void OnClickReset()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        MessageBox.Show(LocalizationManager.Get("LOC_RESET_TITLE"), LocalizationManager.Get("LOC_RESET_CONTENT"), MBButtonStyle.Ok_Cancel, LocalizationManager.Get("LOC_OK"), LocalizationManager.Get("LOC_CANCEL")).onResult = (box, button) =>
        {
            if (button == MBButton.Option1)
                ResetProgress();
        };
    }

    private void ResetProgress()
    {
        var param = new ResetProfileParameter();
        param.playerIds.Add(UserProfile.current.account.id);
        NetworkManager.instance.SendMessage<IResetProfileAPI, ResetProfileParameter, ResetProfileResult>(param, result =>
        {
            // A fresh local profile that asks for the server's (now empty) data at the next login.
            UserProfile profile = UserProfileManager.instance.CreateDefaultProfile();
            profile.account.id = UserProfile.current.account.id;
            profile.profileInfo.needSync = true;
            UserProfile.current = profile;
            UserProfileManager.instance.Save();
            Application.LoadLevel("LoginScene");
        });
    }
}
