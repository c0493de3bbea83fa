/*
 * Shows the result panel for a lost duel, with the same layout and filling order as the win
 * dialog. Assigning info resets LorvelinInBattle and picks the rival side by matching attackerId
 * against rivalId. It then fills both players' details, the lead character and two skill slots per
 * side. The loss amounts come from the same PVPFomula calls with the win flag set to false. A
 * goldReward setter can restyle the gold label afterwards, and Awake connects the rematch and OK
 * buttons to handlers that play a sound and raise the matching event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Every UI reference is set in the Inspector, and only the two reward labels are null-tested in
/// the info setter.
/// </summary>
public class UIDialogDuelResultLose : UIViewControlBase
{
    /// Player Info
    [SerializeField()]
    [Header("LayoutPlayerInfo")]
    RectTransform rtfPlayerInfo;
    [SerializeField()]
    public Image _imgPlayerPortrait;
    [SerializeField()]
    public Text _txtPlayerName;
    [SerializeField()]
    public Text _txtPlayerAchievment;
    [SerializeField()]
    public Text _txtPlayerLevel;
    [SerializeField()]
    public Text _txtPlayerScore;

    /// Rival Info
    [SerializeField()]
    [Space(5f)]
    public RectTransform rtfRivalInfo;
    [SerializeField()]
    public Image _imgRivalPortrait;
    [SerializeField()]
    public Text _txtRivalName;
    [SerializeField()]
    public Text _txtRivalAchievment;
    [SerializeField()]
    public Text _txtRivalLevel;
    [SerializeField()]
    public Text _txtRivalScore;
    /// Lorvelin Info
    [SerializeField()]
    [Header("LayoutLorvelinInfo")]
    SpriteSet lorvelinSpriteSet;
    [SerializeField()]
    SpriteSet powerSpriteSet;

    [SerializeField()]
    Image _imgOwnLorvelin;
    [SerializeField()]
    Text _txtOwnLorvelinLevel;
    [SerializeField()]
    GameObject _goOwnLorvelinLevel;

    /// <summary>
    /// Indexes 0 and 1 are read by the two-slot loops, so the own and rival lists each need at
    /// least two entries.
    /// </summary>
    [SerializeField()]
    List<Image> _imgOwnSkills;
    [SerializeField()]
    List<Text> _txtOwnSkillLevels;
    [SerializeField()]
    List<GameObject> _goOwnSkillLevels;

    [SerializeField()]
    Image _imgRivalLorvelin;
    [SerializeField()]
    Text _txtRivalLorvelinLevel;
    [SerializeField()]
    GameObject _gameObjRivalLorvelinLevel;

    [SerializeField()]
    List<Image> _imgRivalSkills;
    [SerializeField()]
    List<Text> _txtRivalSkillLevels;
    [SerializeField()]
    List<GameObject> _gameObjRivalSkillLevels;
    /// Reward info
    [SerializeField()]
    [Header("LayoutReward")]
    [Space(10f)]
    public RectTransform _rtfReward;
    [SerializeField()]
    public Text _txtDualPointLose;
    [SerializeField()]
    public Text _txtGoldReward;

    /// Button
    [SerializeField()]
    [Header("LayoutOthers")]
    [Space(10f)]
    public Button _btnRematch;
    [SerializeField()]
    public Button _btnOk;

    /// <summary>
    /// Keeps the last assigned battle. A null assignment is stored, but it leaves the labels
    /// untouched.
    /// </summary>
    PVPBattleInfo _info;
    public PVPBattleInfo info
    {
        get { return _info; }
        set
        {
            _info = value;
            if (_info == null)
                return;

            // Must run before FindCharacterSet, FindSkillSet and GetHighestLevelOfLorvelin, which
            // all read local battle state.
            MonoSingleton<LorvelinInBattle>.instance.InitLorvelinInBattle();
            // The side whose id equals rivalId is the rival, and every ternary below reuses this
            // test to put the other side in the player column.
            _txtRivalName.text = _info.attackerId == _info.rivalId ? _info.attackerName : _info.defenderName;
            if (_info.attackerId == _info.rivalId)
                _imgRivalPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(_info.attackerPortrait)
                    ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
            else
                _imgRivalPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(_info.defenderPortrait)
                    ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;

            // If the defender is the rival, duelPoint and score are the defender's, and
            // otherDuelPoint, otherScore and level are the attacker's, which means the local
            // player's.
            int duelPoint = _info.attackerId == _info.rivalId ? _info.attackerDuelPoint : _info.defenderDuelPoint;
            int score = _info.attackerId == _info.rivalId ? _info.attackerScore : _info.defenderScore;
            int otherDuelPoint = _info.attackerId == _info.rivalId ? _info.defenderDuelPoint : _info.attackerDuelPoint;
            int otherScore = _info.attackerId == _info.rivalId ? _info.defenderScore : _info.attackerScore;
            int level = _info.attackerId == _info.rivalId ? _info.defenderLevel : _info.attackerLevel;

            var owndobbles = _info.attackerId == _info.rivalId ? _info.defenderDobbles : _info.attackerDobbles;
            var ownpowers = _info.attackerId == _info.rivalId ? _info.defenderPowers : _info.attackerPowers;
            var rivaldobbles = _info.attackerId == _info.rivalId ? _info.attackerDobbles : _info.defenderDobbles;
            var rivalpowers = _info.attackerId == _info.rivalId ? _info.attackerPowers : _info.defenderPowers;

            var owndobblelevels = _info.attackerId == _info.rivalId ? _info.defenderDobblesLevel : _info.attackerDobblesLevel;
            var ownskilllevels = _info.attackerId == _info.rivalId ? _info.defenderPowersLevel : _info.attackerPowersLevel;
            var rivaldobblelevels = _info.attackerId == _info.rivalId ? _info.attackerDobblesLevel : _info.defenderDobblesLevel;
            var rivalskilllevels = _info.attackerId == _info.rivalId ? _info.attackerPowersLevel : _info.defenderPowersLevel;

            // A negative score on either side skips all remaining labels, so only the rival name
            // and portrait are updated.
            if (score >= 0 && otherScore >= 0)
            {
                _txtPlayerName.text = UserProfile.current.userInfo.nickname;
                _imgPlayerPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId)
                    ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;

                // The player column shows the other* values, which belong to the local player.
                _txtPlayerAchievment.text = otherDuelPoint.ToString();
                _txtPlayerLevel.text = level.ToString();
                _txtPlayerScore.text = string.Format("{0:n0}", otherScore);

                _txtRivalAchievment.text = duelPoint.ToString();
                _txtRivalLevel.text = (_info.attackerId == _info.rivalId ? _info.attackerLevel : _info.defenderLevel).ToString();
                // n0 groups thousands and drops decimals, so 12345 shows as 12,345 under a culture
                // that groups with commas.
                _txtRivalScore.text = string.Format("{0:n0}", score);

                // false selects the loss amount. The local player's points come first, then the
                // rival's, whichever side the player was.
                int duepointLose = PVPFomula.GetPVPDuelPointReward(otherDuelPoint, duelPoint, false, _info.BattleType);
                int goldReward = 0;
               
                // Not null-checked. An empty list falls back to the highest lead level held by
                // LorvelinInBattle.
                if (owndobblelevels.Count > 0)
                {
                     // Only the first lead level is used. With levels [12, 8], the loss gold is
                     // computed from 12.
                     goldReward = PVPFomula.GetPVPGoldReward(owndobblelevels[0], _info.BattleType, false);
                }
                else
                {
                    goldReward = PVPFomula.GetPVPGoldReward(MonoSingleton<LorvelinInBattle>.instance.GetHighestLevelOfLorvelin(), _info.BattleType, false);
                }
                
                // Writes the amounts exactly as PVPFomula returns them, with no sign or colour
                // added.
                if (_txtDualPointLose != null)
                    _txtDualPointLose.text = duepointLose.ToString();
                // Unlike the win dialog, gold is written for every battle type, friend battles
                // included.
                if (_txtGoldReward != null)
                    _txtGoldReward.text = goldReward.ToString();

                // Own Lorvelin
                if (owndobbles != null && owndobbles.Count > 0)
                {
                    var owndobbleId = owndobbles[0];
                    LorvelinCharacterProperty propertys = null;
                    // When the id is not found, the image and level holder keep the visibility and
                    // sprite they had before.
                    if (MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue(owndobbleId, out propertys))
                    {
                        _imgOwnLorvelin.gameObject.SetActive(true);
                        _goOwnLorvelinLevel.gameObject.SetActive(true);
                        _imgOwnLorvelin.sprite = lorvelinSpriteSet[propertys.icon];
                        _txtOwnLorvelinLevel.text = MonoSingleton<LorvelinInBattle>.instance.FindCharacterSet(owndobbleId).level.ToString();
                    }
                }
                else
                {
                    _imgOwnLorvelin.gameObject.SetActive(false);
                    _goOwnLorvelinLevel.gameObject.SetActive(false);
                }

                // Own Skill
                if (ownpowers != null)
                {
                    // Two slots are handled. One power fills slot 0 and hides slot 1, and any
                    // power past the second is ignored. A null list leaves both slots as they
                    // were.
                    for (int i = 0; i < 2; i++)
                    {
                        if (i < ownpowers.Count)
                        {
                            int skillId = 0;
                            // An unknown power id leaves skillId at 0, which is then used as the
                            // lookup key.
                            MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary.TryGetValue(ownpowers[i], out skillId);
                            LorvelinSkillProperty property = null;
                            // The level-1 entry only provides the icon. The shown level comes from
                            // FindSkillSet.
                            if (MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(new Skill_ID_Level(skillId, 1), out property))
                            {
                                _imgOwnSkills[i].gameObject.SetActive(true);
                                _goOwnSkillLevels[i].gameObject.SetActive(true);
                                _imgOwnSkills[i].sprite = powerSpriteSet[property.icon];
                                _txtOwnSkillLevels[i].text = MonoSingleton<LorvelinInBattle>.instance.FindSkillSet(skillId).level.ToString();
                            }
                        }
                        else
                        {
                            _imgOwnSkills[i].gameObject.SetActive(false);
                            _goOwnSkillLevels[i].gameObject.SetActive(false);
                        }
                    }
                }

                // Rival Lorvelin
                if (rivaldobbles != null && rivaldobbles.Count > 0)
                {
                    var rivaldobbleId = rivaldobbles[0];
                    LorvelinCharacterProperty propertys = null;
                    if (MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue(rivaldobbleId, out propertys))
                    {
                        _imgRivalLorvelin.gameObject.SetActive(true);
                        _imgRivalLorvelin.sprite = lorvelinSpriteSet[propertys.icon];

                        // If the rival level list is null or empty, the level holder is left in
                        // its earlier state.
                        if (rivaldobblelevels != null && rivaldobblelevels.Count > 0)
                        {
                            _gameObjRivalLorvelinLevel.gameObject.SetActive(true);
                            _txtRivalLorvelinLevel.text = rivaldobblelevels[0].ToString();
                        }
                    }
                }
                else
                {
                    _imgRivalLorvelin.gameObject.SetActive(false);
                    _gameObjRivalLorvelinLevel.gameObject.SetActive(false);
                }

                // Rival Skill
                if (rivalpowers != null)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        if (i < rivalpowers.Count)
                        {
                            int skillId = 0;
                            MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary.TryGetValue(rivalpowers[i], out skillId);
                            LorvelinSkillProperty property = null;
                            if (MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(new Skill_ID_Level(skillId, 1), out property))
                            {
                                _imgRivalSkills[i].gameObject.SetActive(true);
                                _imgRivalSkills[i].sprite = powerSpriteSet[property.icon];
                                // Level i matches power i. A shorter level list leaves that slot's
                                // level holder untouched.
                                if (rivalskilllevels != null && rivalskilllevels.Count > i)
                                {
                                    _gameObjRivalSkillLevels[i].gameObject.SetActive(true);
                                    _txtRivalSkillLevels[i].text = rivalskilllevels[i].ToString();
                                }
                            }
                        }
                        else
                        {
                            _imgRivalSkills[i].gameObject.SetActive(false);
                            _gameObjRivalSkillLevels[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Writes the gold label with a sign and colour: -40 in red, +250 in green, 0 in black. It uses
    /// _txtGoldReward without a null test.
    /// </summary>
    public int goldReward
    {
        set
        {
            if (value < 0)
            {
                _txtGoldReward.text = string.Format("{0}", value);
                _txtGoldReward.color = Color.red;
            }
            else if (value > 0)
            {
                _txtGoldReward.text = string.Format("+{0}", value);
                _txtGoldReward.color = Color.green;
            }
            else
            {
                _txtGoldReward.text = string.Format("{0}", value);
                _txtGoldReward.color = Color.black;
            }
        }
    }


    /// <summary>
    /// Buttons are wired once. The handlers test for null because the events can be empty.
    /// </summary>
    void Awake()
    {
        _btnRematch.onClick.AddListener(OnClickRematch);
        _btnOk.onClick.AddListener(OnClickOk);
    }

    public event Callback<UIDialogDuelResultLose> onClickOk;
    public event Callback<UIDialogDuelResultLose> onClickRematch;

    /// <summary>
    /// Passes this dialog so subscribers can tell which instance raised the event.
    /// </summary>
    void OnClickRematch()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        if (onClickRematch != null)
            onClickRematch(this);
    }

    /// <summary>
    /// Plays the back sound, then raises the same onClickOk event as the OK button handler.
    /// </summary>
    void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        if (onClickOk != null)
            onClickOk(this);
    }

    /// <summary>
    /// The OK sound plays even when no one is subscribed to onClickOk.
    /// </summary>
    void OnClickOk()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok");
        if (onClickOk != null)
            onClickOk(this);
    }

}
