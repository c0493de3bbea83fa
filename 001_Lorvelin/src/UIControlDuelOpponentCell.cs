/*
 * Shows one duel opponent: assigning info fills the name and duel points from the defender fields,
 * plus the point rewards for a win and a loss from PVPFomula, and requests the rival's portrait
 * through a callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlDuelOpponentCell : MonoBehaviour
{
    [SerializeField] private Text _txtNickName;
    [SerializeField] private Image _imgPortrait;
    [SerializeField] private Text _txtTrophy;
    [SerializeField] private Text _txtWin;
    [SerializeField] private Text _txtLose;
    
    [HideInInspector] private PVPBattleInfo _info;
    
    public PVPBattleInfo info
    {
        get { return _info; }
        set
        {
            // Assigning null only stores it; the texts and portrait keep showing the previous
            // opponent.
            _info = value;
            if (_info != null)
            {
                _txtTrophy.text = _info.defenderDuelPoint.ToString();
                _txtNickName.text = _info.defenderName ?? string.Empty;
                int winPoint = PVPFomula.GetPVPDuelPointReward(_info.attackerDuelPoint, _info.defenderDuelPoint, true, PVPBattleType.NormalBattle);
                int losePoint = PVPFomula.GetPVPDuelPointReward(_info.attackerDuelPoint, _info.defenderDuelPoint, false, PVPBattleType.NormalBattle);
                int rewardMoney = PVPFomula.GetPVPGoldReward(MonoSingleton<LorvelinInBattle>.instance.GetHighestLevelOfLorvelin(), PVPBattleType.NormalBattle, true);
                _txtWin.text = winPoint.ToString();
                _txtLose.text = losePoint.ToString();

                // The portrait arrives through a callback that may run later, so the image
                // reference is checked before use; a missing icon asset falls back to the default
                // portrait.
                MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo(delegate(SimplifiedPlayerInfo info)
                {
                    if (_imgPortrait != null)
                    {
                        _imgPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(info.iconId, true, true) ??
                                              MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
                    }
                }, _info.rivalId, null);
            }
        }
    }
    
    void Start()
    {
    }

    void Update()
    {
    }

    private void OnDestroy()
    {
    }
}
