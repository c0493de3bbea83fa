using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One duel in the lobby lists: the rival, both duel points and scores; a click selects it.
/// </summary>
public class UIControlDuelBattleCell : MonoBehaviour
{
    public enum EDuelType { YourTurn, TheirTurn, Record, Tutorial }

    [SerializeField] private Text _txtInfo;
    [SerializeField] private Button _btnSelect;
    [SerializeField] private GameObject _goSelect;

    public EDuelType duelType;
    public PVPBattleInfo info;
    public Callback<UIControlDuelBattleCell> onClick;

    public bool isSelect { set { _goSelect.SetActive(value); } }

    public BattleData battleData { get { return PVPDataManager.instance.GetInfoByGameId(info.gameId); } }

    /// <summary>
    /// A challenge the player sent and the rival has not answered cannot be fought, nor a bot battle's record rematched
    /// (as UIDuelGameResultMenu disables it).
    /// </summary>
    public bool GetEnableFight() { return duelType != EDuelType.TheirTurn && (duelType != EDuelType.Record || info.id != PVPManager.BOT_BATTLE_ID); }

    void Awake()
    {
        _btnSelect.onClick.AddListener(() => { if (onClick != null) onClick(this); });
    }

    public void Init(PVPBattleInfo battle, EDuelType type)
    {
        info = battle;
        duelType = type;
        isSelect = false;
        bool rivalAttacked = info.rivalId == info.attackerId;
        _txtInfo.text = string.Format("{0} ({1}) {2}:{3}", rivalAttacked ? info.attackerName : info.defenderName,
            rivalAttacked ? info.attackerDuelPoint : info.defenderDuelPoint, info.attackerScore, info.defenderScore);
    }
}
