/*
 * A game mode picker. Four buttons, in list order, map to the ESelectGameMode values 0 to 3. A
 * click raises onResultSelectMode with that mode as an int and then destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDialogSelectMode : MonoBehaviour
{
    #region 實作
    /// <summary>
    /// Listeners receive these values cast to int, so TimeAttack is 0 and Trick is 3; reordering
    /// them changes what listeners get.
    /// </summary>
    public enum ESelectGameMode
    {
        TimeAttack,
        TimeSurvival,
        Classic,
        Trick
    }
    #endregion

    /// <summary>
    /// Needs at least four buttons; Start wires index i to the mode whose value is i.
    /// </summary>
    [SerializeField]
    private List<Button> _btnGameModeList = null;

    public event Callback<int> onResultSelectMode;

    // Use this for initialization
    void Start()
    {
        _btnGameModeList[0].onClick.AddListener(OnClickTimeAttack);
        _btnGameModeList[1].onClick.AddListener(OnClickTimeSurvival);
        _btnGameModeList[2].onClick.AddListener(OnClickClassicMode);
        _btnGameModeList[3].onClick.AddListener(OnClickTrickMode);
    }

    #region OnClick
    public void OnClickTimeAttack()
    {
        // The dialog is destroyed even when nobody listens, so the choice is lost in that case.
        if (onResultSelectMode != null)
            onResultSelectMode((int)ESelectGameMode.TimeAttack);
        Destroy(gameObject);
    }

    public void OnClickTimeSurvival()
    {
        if (onResultSelectMode != null)
            onResultSelectMode((int)ESelectGameMode.TimeSurvival);
        Destroy(gameObject);
    }

    public void OnClickClassicMode()
    {
        if (onResultSelectMode != null)
            onResultSelectMode((int)ESelectGameMode.Classic);
        Destroy(gameObject);
    }

    public void OnClickTrickMode()
    {
        if (onResultSelectMode != null)
            onResultSelectMode((int)ESelectGameMode.Trick);
        Destroy(gameObject);
    }
    #endregion
}
