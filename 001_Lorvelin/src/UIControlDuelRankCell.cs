/*
 * Draws one ranking row from whichever rank info is assigned, and can mark the row as the player's
 * own. InitDefault resets the row to rank "-", an empty name and 0.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One ranking row: rank, portrait, name and the ranked value (duel points, MMR or event score).
/// </summary>
public class UIControlDuelRankCell : MonoBehaviour
{
    [SerializeField] private Text _txtRank;
    [SerializeField] private Text _txtName;
    [SerializeField] private Text _txtValue;
    [SerializeField] private Image _imgPortrait;
    [SerializeField] private GameObject _goOwnBG;

    /// <summary>
    /// Both setters only draw; nothing is kept, and null is ignored. The value shown is duel points
    /// for the ladder and mmr for the MMR ranking.
    /// </summary>
    public UserLadderInfo ladderInfo { set { if (value != null) Show(value.rank, value.nickName, value.duelPoint); } }
    public UserMMRRankInfo mmrInfo { set { if (value != null) Show(value.rank, value.nickName, value.mmr); } }

    /// <summary>
    /// Unlike the other two, the event info is kept so it can be read back. InitDefault clears it.
    /// </summary>
    private UserEventRankInfo _eventInfo;
    public UserEventRankInfo eventInfo
    {
        get { return _eventInfo; }
        set { _eventInfo = value; if (value != null) Show(value.rank, value.nickName, value.score); }
    }

    public void InitDefault()
    {
        _eventInfo = null;
        _goOwnBG.SetActive(false);
        Show(0, string.Empty, 0);
    }

    private void Show(int rank, string nickName, int value)
    {
        // A rank of 0 or below, such as the InitDefault row, shows "-".
        _txtRank.text = rank > 0 ? rank.ToString() : "-";
        _txtName.text = nickName;
        _txtValue.text = value.ToString();
    }

    public void SetIconAndName(string nickName, string iconId)
    {
        _txtName.text = nickName;
        // When the icon asset cannot be found, the default portrait is shown instead.
        _imgPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(iconId, true, true) ??
                              MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
    }

    public void SetIconAndName(SimplifiedPlayerInfo info)
    {
        SetIconAndName(info.nickName, info.iconId);
    }

    public void SetOwnCellBG()
    {
        _goOwnBG.SetActive(true);
    }
}
