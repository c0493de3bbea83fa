using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A finished duel in the lobby's record list: its outcome for the player, an unread mark and a view button.
/// </summary>
public class UIControlDuelRecordItem : MonoBehaviour
{
    [SerializeField] private Text _txtResult;
    [SerializeField] private GameObject _goNew;
    [SerializeField] private Button _btnView;

    public PVPBattleInfo info;
    public Callback<UIControlDuelRecordItem> onClickView;

    public bool isRead { set { _goNew.SetActive(!value); } }

    void Awake()
    {
        _btnView.onClick.AddListener(() => { if (onClickView != null) onClickView(this); });
    }

    public void Init(PVPBattleInfo record)
    {
        info = record;
        isRead = PVPDataRecorder.HasReadedBattle(info.id);
        _txtResult.text = string.IsNullOrEmpty(info.winnerId) ? "DRAW"
            : info.winnerId == UserProfile.current.account.id ? "WIN" : "LOSE";
    }
}
