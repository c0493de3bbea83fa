/*
 * Shows the result panel for a won duel. Assigning info drives everything. It first resets the
 * shared LorvelinInBattle singleton. It then finds the rival side of the PVPBattleInfo by
 * comparing attackerId with rivalId and treats the other side as the local player. Finally it
 * fills both sides' names, portraits, points, scores, computed rewards, lead character and two
 * skill slots. The goldReward and duelPointReward setters can later overwrite the same reward
 * labels with signed, coloured text, and Awake wires the two buttons to handlers that play a sound
 * and raise onClickOk or onClickRematch with this dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Every UI reference below is set in the Inspector. The info setter uses them without testing,
/// except the two reward labels.
/// </summary>
public class UIDialogDuelResult : UIViewControlBase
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
    GameObject _gameObjOwnLorvelinLevel;

    /// <summary>
    /// The two-slot loops in the info setter read these lists at indexes 0 and 1, so each own and
    /// rival list needs at least two entries.
    /// </summary>
    [SerializeField()]
    List<Image> _imgOwnSkills;
    [SerializeField()]
    List<Text> _txtOwnSkillLevels;
    [SerializeField()]
    List<GameObject> _gameObjOwnSkillLevels;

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
    public Text _txtDualPointReward;
    [SerializeField()]
    public Text _txtGoldReward;

    /// Button
    [SerializeField()]
    [Space(10f)]
    [Header("LayoutOthers")]
    public Button _btnRematch;
    [SerializeField()]
    public Button _btnOk;

    /// <summary>
    /// Holds the last assigned battle, and the getter returns it as stored. Assigning null stores
    /// it but leaves every label as it was.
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

            // Runs before any level lookup below, because the own lead and skill levels are read
            // from LorvelinInBattle rather than from the battle info.
            MonoSingleton<LorvelinInBattle>.instance.InitLorvelinInBattle();

            // A side is the rival when its id equals rivalId, and every later ternary repeats this
            // test. With attackerId 7 and rivalId 7, the attacker fields fill the rival column and
            // the defender fields the player column.
            _txtRivalName.text = _info.attackerId == _info.rivalId ? _info.attackerName : _info.defenderName;
            // If the resource manager returns no Sprite for the portrait key, the default portrait
            // is used instead.
            if (_info.attackerId == _info.rivalId)
                _imgRivalPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(_info.attackerPortrait)
                            ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
            else
                _imgRivalPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(_info.defenderPortrait)
                            ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;

            // duelPoint and score belong to the rival, while otherDuelPoint, otherScore and level
            // belong to the local player.
            int duelPoint = _info.attackerId == _info.rivalId ? _info.attackerDuelPoint : _info.defenderDuelPoint;
            int score = _info.attackerId == _info.rivalId ? _info.attackerScore : _info.defenderScore;
            int otherDuelPoint = _info.attackerId == _info.rivalId ? _info.defenderDuelPoint : _info.attackerDuelPoint;
            int otherScore = _info.attackerId == _info.rivalId ? _info.defenderScore : _info.attackerScore;
            int level = _info.attackerId == _info.rivalId ? _info.defenderLevel : _info.attackerLevel;


            //Skill info
            var owndobbles = _info.attackerId == _info.rivalId ? _info.defenderDobbles : _info.attackerDobbles;
            var ownpowers = _info.attackerId == _info.rivalId ? _info.defenderPowers : _info.attackerPowers;
            var rivaldobbles = _info.attackerId == _info.rivalId ? _info.attackerDobbles : _info.defenderDobbles;
            var rivalpowers = _info.attackerId == _info.rivalId ? _info.attackerPowers : _info.defenderPowers;

            var owndobblelevels = _info.attackerId == _info.rivalId ? _info.defenderDobblesLevel : _info.attackerDobblesLevel;
            var ownskilllevels = _info.attackerId == _info.rivalId ? _info.defenderPowersLevel : _info.attackerPowersLevel;
            var rivaldobblelevels = _info.attackerId == _info.rivalId ? _info.attackerDobblesLevel : _info.defenderDobblesLevel;
            var rivalskilllevels = _info.attackerId == _info.rivalId ? _info.attackerPowersLevel : _info.defenderPowersLevel;


            // If either score is negative, everything below is skipped, so only the rival name and
            // portrait above change.
            if (score >= 0 && otherScore >= 0)
            {
                // The player's name and portrait come from the logged-in profile, not from the
                // battle info.
                _txtPlayerName.text = UserProfile.current.userInfo.nickname;
                _imgPlayerPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId)
                            ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;

                _txtPlayerAchievment.text = otherDuelPoint.ToString();
                _txtPlayerLevel.text = level.ToString();
                // The n0 format adds group separators and drops decimals, so 12345 shows as 12,345
                // under a culture that groups with commas.
                _txtPlayerScore.text = string.Format("{0:n0}", otherScore);

                _txtRivalAchievment.text = duelPoint.ToString();
                _txtRivalLevel.text = (_info.attackerId == _info.rivalId ? _info.attackerLevel : _info.defenderLevel).ToString();
                _txtRivalScore.text = string.Format("{0:n0}", score);

                // Passes the local player's points, then the rival's, with true for the win case,
                // whichever side the local player was.
                int duepointreward = PVPFomula.GetPVPDuelPointReward(otherDuelPoint, duelPoint, true, _info.BattleType);
                int goldReward = 0;

                // owndobblelevels is dereferenced without a null test, unlike the lists checked
                // further down. When it is empty, gold is based on the highest lead level known to
                // LorvelinInBattle.
                if (owndobblelevels.Count > 0)
                {
                    // Only the first lead's level feeds the gold formula. With levels [12, 8],
                    // gold is computed from 12.
                    goldReward = PVPFomula.GetPVPGoldReward(owndobblelevels[0], _info.BattleType, true);
                }
                else
                {
                    goldReward = PVPFomula.GetPVPGoldReward(MonoSingleton<LorvelinInBattle>.instance.GetHighestLevelOfLorvelin(), _info.BattleType, true);
                }
                // When assigned, both labels get the bare number with no sign or colour, unlike
                // the goldReward and duelPointReward setters below.
                if (_txtDualPointReward != null)
                    _txtDualPointReward.text = duepointreward.ToString();
                if (_txtGoldReward != null)
                {
                    // Friend battles always show 0 gold, even though goldReward was computed
                    // above.
                    if (_info.BattleType == PVPBattleType.FriendBattle)
                    {
                        _txtGoldReward.text = "0";
                    }
                    else
                    {
                        _txtGoldReward.text = goldReward.ToString();
                    }
                }

                // Own Lorvelin
                if (owndobbles != null && owndobbles.Count > 0)
                {
                    // Only the first lead character is shown. Its level comes from LorvelinInBattle,
                    // not from owndobblelevels.
                    var owndobbleId = owndobbles[0];
                    LorvelinCharacterProperty propertys = null;
                    // If the id is not in lorvelinCharacterDictionary, the image and level holder
                    // keep whatever visibility and sprite an earlier assignment gave them.
                    if (MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue(owndobbleId, out propertys))
                    {
                        _imgOwnLorvelin.gameObject.SetActive(true);
                        _gameObjOwnLorvelinLevel.gameObject.SetActive(true);
                        _imgOwnLorvelin.sprite = lorvelinSpriteSet[propertys.icon];
                        _txtOwnLorvelinLevel.text = MonoSingleton<LorvelinInBattle>.instance.FindCharacterSet(owndobbleId).level.ToString();
                    }
                }
                else
                {
                    _imgOwnLorvelin.gameObject.SetActive(false);
                    _gameObjOwnLorvelinLevel.gameObject.SetActive(false);
                }

                // Own Skill
                if (ownpowers != null)
                {
                    // Exactly two slots are handled. With one power, slot 0 is filled and slot 1
                    // hidden, and a third power is ignored. A null list leaves both slots
                    // untouched.
                    for (int i = 0; i < 2; i++)
                    {
                        if (i < ownpowers.Count)
                        {
                            int skillId = 0;
                            // A power id missing from lorvelinPowerDictionary leaves skillId at 0,
                            // and the next lookup then uses id 0.
                            MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary.TryGetValue(ownpowers[i], out skillId);
                            LorvelinSkillProperty property = null;
                            // The level-1 entry supplies only the icon. The level shown comes from
                            // FindSkillSet on the local battle state.
                            if (MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(new Skill_ID_Level(skillId, 1), out property))
                            {
                                _imgOwnSkills[i].gameObject.SetActive(true);
                                _gameObjOwnSkillLevels[i].gameObject.SetActive(true);
                                _imgOwnSkills[i].sprite = powerSpriteSet[property.icon];
                                _txtOwnSkillLevels[i].text = MonoSingleton<LorvelinInBattle>.instance.FindSkillSet(skillId).level.ToString();
                            }
                        }
                        else
                        {
                            _imgOwnSkills[i].gameObject.SetActive(false);
                            _gameObjOwnSkillLevels[i].gameObject.SetActive(false);
                        }
                    }
                }

                // Rival Lorvelin
                if (rivaldobbles != null && rivaldobbles.Count > 0)
                {
                    // The rival's level comes from the battle info, because LorvelinInBattle holds
                    // only the local player's data.
                    var rivaldobbleId = rivaldobbles[0];
                    LorvelinCharacterProperty propertys = null;
                    if (MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue(rivaldobbleId, out propertys))
                    {
                        _imgRivalLorvelin.gameObject.SetActive(true);
                        _imgRivalLorvelin.sprite = lorvelinSpriteSet[propertys.icon];

                        // When the rival's level list is null or empty, the level holder is not
                        // toggled and keeps its earlier visibility.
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

                                // Level i pairs with power i. If the level list is shorter than
                                // the power list, that slot's level holder is left as it was.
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
    /// Writes the gold label with a sign and colour: 250 shows as +250 in green, -40 as -40 in red,
    /// and 0 as 0 in black. Unlike the info setter, it uses _txtGoldReward without a null test.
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
    /// Uses the same sign and colour rule for the duel point label. Whichever of this setter and
    /// info runs last decides the text.
    /// </summary>
    public int duelPointReward
    {
        set
        {
            if (value < 0)
            {
                _txtDualPointReward.text = string.Format("{0}", value);
                _txtDualPointReward.color = Color.red;
            }
            else if (value > 0)
            {
                _txtDualPointReward.text = string.Format("+{0}", value);
                _txtDualPointReward.color = Color.green;
            }
            else
            {
                _txtDualPointReward.text = string.Format("{0}", value);
                _txtDualPointReward.color = Color.black;
            }
        }
    }


    /// <summary>
    /// The buttons are wired once here. The events may still have no subscribers at that point, so
    /// each handler tests for null before raising.
    /// </summary>
    void Awake()
    {
        _btnRematch.onClick.AddListener(OnClickRematch);
        _btnOk.onClick.AddListener(OnClickOk);
    }

    public event Callback<UIDialogDuelResult> onClickOk;
    public event Callback<UIDialogDuelResult> onClickRematch;

    /// <summary>
    /// Passes this dialog to subscribers so they can tell which instance was clicked.
    /// </summary>
    void OnClickRematch()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        if (onClickRematch != null)
            onClickRematch(this);
    }

    /// <summary>
    /// Plays the back sound, then raises the same onClickOk event that OnClickOk raises.
    /// </summary>
    void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");

        if (onClickOk != null)
            onClickOk(this);
    }

    /// <summary>
    /// The sound plays before the event test, so it is heard even when nothing is subscribed.
    /// </summary>
    void OnClickOk()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok");

        if (onClickOk != null)
            onClickOk(this);
    }

}
