/*
 * Fills a duel result dialog from a PVPBattleInfo. Assigning `info` works out which side of the
 * battle is the rival by comparing attackerId with rivalId, then takes every rival and user stat
 * from the matching attacker or defender field. The player's own name and portrait come from
 * UserProfile.current, not from the battle info. Lorvelin and power levels are read from
 * LorvelinInBattle, which the setter initializes first. The buttons are wired in Awake and only
 * raise onClickRematch or onClickOk with the dialog as argument, so closing the dialog is left to
 * whoever subscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDialogDuelResultUnknown : UIViewControlBase
{
    [SerializeField, Header("LayoutPlayerInfo")]
    private RectTransform rtfPlayerInfo = null;
    [SerializeField]
    public Image _imgPlayerPortrait = null;
    [SerializeField]
    public Text _txtPlayerName = null;
    [SerializeField]
    public Text _txtPlayerAchievment = null;
    [SerializeField]
    public Text _txtPlayerLevel = null;
    [SerializeField]
    public Text _txtPlayerScore = null;

    [SerializeField, Space(5)]
    public RectTransform rtfRivalInfo = null;
    [SerializeField]
    public Image _imgRivalPortrait = null;
    [SerializeField]
    public Text _txtRivalName = null;
    [SerializeField]
    public Text _txtRivalAchievment = null;
    [SerializeField]
    public Text _txtRivalLevel = null;

    [SerializeField, Header("LayoutLorvelinInfo")]
    private SpriteSet lorvelinSpriteSet = null;
    [SerializeField]
    private SpriteSet powerSpriteSet = null;
    [SerializeField]
    private Image _imgOwnLorvelin = null;
    [SerializeField]
    private Text _txtOwnLorvelinLevel = null;
    [SerializeField]
    private GameObject _gameObjOwnLorvelinLevel = null;
    /// <summary>
    /// These three lists are used in parallel by slot: when the user's power list is non-null, the
    /// setter reads _imgOwnSkills and _gameObjOwnSkillLevels at indices 0 and 1, and
    /// _txtOwnSkillLevels only for slots whose power is found.
    /// </summary>
    [SerializeField]
    private List<Image> _imgOwnSkills = null;
    [SerializeField]
    private List<Text> _txtOwnSkillLevels = null;
    [SerializeField]
    private List<GameObject> _gameObjOwnSkillLevels = null;

    [SerializeField, Header("LayoutOthers"), Space(10)]
    public Button _btnRematch = null;
    [SerializeField]
    public Button _btnOk = null;

    /// <summary>
    /// Raised by OnClickOk and OnClickClose; the dialog passes itself so a listener can close or
    /// reuse it.
    /// </summary>
    public event Callback<UIDialogDuelResultUnknown> onClickOk;
    public event Callback<UIDialogDuelResultUnknown> onClickRematch;

    /// <summary>
    /// Backing field for `info`; the setter stores the value here before any checks, so a null
    /// assignment still replaces the previous battle.
    /// </summary>
    private PVPBattleInfo _info;

    /// <summary>
    /// The listeners are added once here, not in the `info` setter, so assigning new battle info
    /// many times does not stack click handlers.
    /// </summary>
    private void Awake()
    {
        _btnRematch.onClick.AddListener(OnClickRematch);
        _btnOk.onClick.AddListener(OnClickOk);
    }

    public PVPBattleInfo info
    {
        get
        {
            return _info;
        }

        // Every assignment redraws the whole dialog. Assigning null stores null and returns,
        // leaving whatever the last non-null info drew on screen.
        set
        {
            _info = value;

            if (_info == null)
            {
                return;
            }

            // Must run before the level lookups below, which read character and skill sets from
            // LorvelinInBattle.
            MonoSingleton<LorvelinInBattle>.instance.InitLorvelinInBattle();

            // When attackerId equals rivalId the rival is the attacker and the user is the
            // defender; otherwise the roles are swapped. For example, attacker 7, defender 9,
            // rival 7 gives rival = attacker fields and user = defender fields.
            _txtRivalName.text = _info.attackerId == _info.rivalId ? _info.attackerName : _info.defenderName;

            // Portrait
            if (_info.attackerId == _info.rivalId)
            {
                // The ?? swaps in the default portrait when no sprite asset is returned for the
                // rival's portrait key.
                _imgRivalPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(_info.attackerPortrait) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
            }
            else
            {
                _imgRivalPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(_info.defenderPortrait) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
            }

            // Each value below applies the same attacker/defender test: rv* and rival* read the
            // rival's side, user* reads the opposite side.
            var rivalDuelPoint = _info.attackerId == _info.rivalId ? _info.attackerDuelPoint : _info.defenderDuelPoint;
            var rivalScore = _info.attackerId == _info.rivalId ? _info.attackerScore : _info.defenderScore;
            var userDuelPoint = _info.attackerId == _info.rivalId ? _info.defenderDuelPoint : _info.attackerDuelPoint;
            var userScore = _info.attackerId == _info.rivalId ? _info.defenderScore : _info.attackerScore;
            var userLevel = _info.attackerId == _info.rivalId ? _info.defenderLevel : _info.attackerLevel;
            var userDobbles = _info.attackerId == _info.rivalId ? _info.defenderDobbles : _info.attackerDobbles;
            var userLorvelinPowers = _info.attackerId == _info.rivalId ? _info.defenderPowers : _info.attackerPowers;
            var rvDobbles = _info.attackerId == _info.rivalId ? _info.attackerDobbles : _info.defenderDobbles;
            var rvLorvelinPowers = _info.attackerId == _info.rivalId ? _info.attackerPowers : _info.defenderPowers;
            var userDobblesLevel = _info.attackerId == _info.rivalId ? _info.defenderDobblesLevel : _info.attackerDobblesLevel;
            var userLorvelinPowersLevel = _info.attackerId == _info.rivalId ? _info.defenderPowersLevel : _info.attackerPowersLevel;
            var rvDobblesLevel = _info.attackerId == _info.rivalId ? _info.attackerDobblesLevel : _info.defenderDobblesLevel;
            var rvLorvelinPowersLevel = _info.attackerId == _info.rivalId ? _info.attackerPowersLevel : _info.defenderPowersLevel;

            var isWin = rivalScore >= 0 && userScore >= 0;

            // The player's name and portrait come from the logged-in profile, while their points,
            // level and score come from the battle info.
            _txtPlayerName.text = UserProfile.current.userInfo.nickname;
            _imgPlayerPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
            _txtPlayerAchievment.text = userDuelPoint.ToString();
            _txtPlayerLevel.text = userLevel.ToString();
            // {0:n0} adds group separators and drops decimals, so 12345 becomes "12,345" in a
            // culture that uses commas.
            _txtPlayerScore.text = string.Format("{0:n0}", userScore);

            _txtRivalAchievment.text = rivalDuelPoint.ToString();
            _txtRivalLevel.text = (_info.attackerId == _info.rivalId ? _info.attackerLevel : _info.defenderLevel).ToString();

            // Only the first entry of the user's list is shown. An empty or null list hides the
            // image and level; an id missing from lorvelinCharacterDictionary leaves both as they
            // were.
            if (userDobbles != null && userDobbles.Count > 0)
            {
                var userLorvelinId = userDobbles[0];

                LorvelinCharacterProperty userLorvelinProp = null;
                if (MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue(userLorvelinId, out userLorvelinProp))
                {
                    _imgOwnLorvelin.gameObject.SetActive(true);
                    _gameObjOwnLorvelinLevel.gameObject.SetActive(true);
                    _imgOwnLorvelin.sprite = lorvelinSpriteSet[userLorvelinProp.icon];
                    // The icon comes from static character data, but the level shown comes from
                    // LorvelinInBattle's character set for the same id.
                    _txtOwnLorvelinLevel.text = MonoSingleton<LorvelinInBattle>.instance.FindCharacterSet(userLorvelinId).level.ToString();
                }
            }
            else
            {
                _imgOwnLorvelin.gameObject.SetActive(false);
                _gameObjOwnLorvelinLevel.gameObject.SetActive(false);
            }

            // Exactly two power slots are drawn: slots past the list's Count are hidden. A null
            // list leaves both slots untouched.
            if (userLorvelinPowers != null)
            {
                for (var i = 0; i < 2; ++i)
                {
                    if (i < userLorvelinPowers.Count)
                    {
                        var userLorvelinPowerId = 0;
                        // The power entry is mapped to a skill id. If it is not in
                        // lorvelinPowerDictionary, TryGetValue leaves the id at 0 and the lookup
                        // below uses (0, 1).
                        MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary.TryGetValue(userLorvelinPowers[i], out userLorvelinPowerId);
                        LorvelinSkillProperty userLorvelinPowerProp = null;
                        // The level-1 entry is fetched only for its icon; the level text comes
                        // from LorvelinInBattle.FindSkillSet. A miss leaves the slot in its
                        // previous state.
                        if (MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(new Skill_ID_Level(userLorvelinPowerId, 1), out userLorvelinPowerProp))
                        {
                            _imgOwnSkills[i].gameObject.SetActive(true);
                            _gameObjOwnSkillLevels[i].gameObject.SetActive(true);
                            _imgOwnSkills[i].sprite = powerSpriteSet[userLorvelinPowerProp.icon];
                            _txtOwnSkillLevels[i].text = MonoSingleton<LorvelinInBattle>.instance.FindSkillSet(userLorvelinPowerId).level.ToString();
                        }
                    }
                    else
                    {
                        _imgOwnSkills[i].gameObject.SetActive(false);
                        _gameObjOwnSkillLevels[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    #region 按鈕

    /// <summary>
    /// Plays the button sound, then notifies any subscriber; the dialog stays open.
    /// </summary>
    private void OnClickRematch()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        if (onClickRematch != null)
            onClickRematch(this);
    }

    /// <summary>
    /// Raises the same onClickOk event as OnClickOk; only the sound differs.
    /// </summary>
    private void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");

        if (onClickOk != null)
            onClickOk(this);
    }

    private void OnClickOk()
    {
        AudioManager.Instance.PlaySFX("SFX_Ok");

        if (onClickOk != null)
            onClickOk(this);
    }

    #endregion
}
