/*
 * Fills the in-battle header and rival area when BattleManager starts a game, and tears down what
 * it spawned when the game finishes. The start handler branches on battle type. For a PvP duel it
 * sets both names and portraits, then, unless a boss is active, spawns a rival character under
 * rootNodeRival and shows rival power icons. For the daily solo event it writes the score to beat
 * and spawns the opponent's character. Every spawned character is tracked in rivalCharacterList,
 * so ClearLorvelin can destroy them all and hide the skill slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIComponentModesInGame : MonoBehaviour {
  [Space(5)]
  [Header("DuelMode")]
  [Header("LayoutHead")]
  [SerializeField]
  public Text _txtOwnName;
  [SerializeField]
  public Image _imgOwnPortrait;
  [SerializeField]
  public Text _txtRivalName;
  [SerializeField]
  public Image _imgRivalPortrait;

  [Header("LayoutLorvelin")]
  [SerializeField] public GameObject rivalSkillContainer;
  /// <summary>
  /// Slot i shows the icon of rivalPowersInBattle[i]; slots past the end of that list are hidden.
  /// </summary>
  [SerializeField] private List<Image> _imgRivalSkills;

  [SerializeField] private GameObject rootNodeRival;

  private SpriteSet _PowerSpriteSet = null;

  [Header("Event DailySolo")]
  [Space(10)]
  public Text _txtScoreToBeat;

  /// <summary>
  /// Holds every character instantiated here until ClearLorvelin empties it; while it is non-empty,
  /// the duel HUD skips spawning the default character.
  /// </summary>
  private List<GameObject> rivalCharacterList;

  readonly string POWER_SPRITE_SET = "PowerIcon";
  readonly string DEFAULT_LORVELIN_CHARACTER = "Lorvelin_1_ArtAsset";

  void Awake() {
    _PowerSpriteSet = Resources.Load<SpriteSet>(POWER_SPRITE_SET);

    rivalCharacterList = new List<GameObject>();

    // Both handlers are added here and removed only in OnDestroy, so they stay attached while the
    // component is disabled.
    BattleManager.Instance.onGameStarted += InitModesHud;
    BattleManager.Instance.onGameFinished += ClearLorvelin;
  }

  // Use this for initialization
  void Start() {

  }

  // Update is called once per frame
  void Update() {

  }

  void OnDestroy() {
    BattleManager.Instance.onGameStarted -= InitModesHud;
    BattleManager.Instance.onGameFinished -= ClearLorvelin;
  }

  void OnDisable() {
  }

  private void InitModesHud() {
    if (BattleManager.Instance.battleType == EBattleType.PVP_DUEL) {
      InitDuelModeHUD();
    } else if (BattleManager.Instance.battleType == EBattleType.EVENT_DAILY_SOLO) {
      InitDailySoloHUD();
    }
  }

  private void InitDuelModeHUD() {
    // A rival id equal to the attacker id means the local player is defending, so the rival's name
    // and portrait come from the attacker fields.
    if (MonoSingleton<PVPManager>.instance._info.rivalId == MonoSingleton<PVPManager>.instance._info.attackerId) {
      // own is deffender
      _txtRivalName.text = MonoSingleton<PVPManager>.instance._info.attackerName;
      // When GetAsset yields null, the ?? falls back to the shared default portrait.
      _imgRivalPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(MonoSingleton<PVPManager>.instance._info.attackerPortrait) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
    } else {
      // own is attacker
      _txtRivalName.text = MonoSingleton<PVPManager>.instance._info.defenderName;
      _imgRivalPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(MonoSingleton<PVPManager>.instance._info.defenderPortrait) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
    }
    _txtOwnName.text = UserProfile.current.userInfo.nickname;
    _imgOwnPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(UserProfile.current.userInfo.iconId) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;

    // lorvelin skill hint skip if boss exists
    if (MonoSingleton<LorvelinInBattle>.instance.bossActivatedList.Count > 0) {
      // Returning here skips both character spawning and the skill-slot loop, leaving the icons as
      // they were.
      return;
    }
    // lorvelin skill hint - mission of module 2 to 5 without showing lorvelin character
    if (!BattleManager.Instance.battleData.isClassic && MonoSingleton<LorvelinInBattle>.instance.rivalDobblesInBattle.Count == 0 &&
        rivalCharacterList.Count == 0) {
      // Reached only for non-classic battles with no rival dobbles and nothing spawned yet; this
      // branch does not activate rootNodeRival.
      var lorvelinPrefab = Resources.Load(DEFAULT_LORVELIN_CHARACTER);

      if (lorvelinPrefab != null) {
        var obj = Instantiate(lorvelinPrefab) as GameObject;
        obj.transform.SetParent(rootNodeRival.transform);
        obj.transform.localPosition = Vector3.zero;
        // X and Y become 1.2, and Z keeps only its sign: a prefab Z scale of -3 becomes -1.
        obj.transform.localScale = new Vector3(1.2f, 1.2f, Mathf.Sign(obj.transform.localScale.z));
        obj.GetComponent<Puppet2D_GlobalControl>().flip = false;
        rivalCharacterList.Add(obj);
      }
    }

    // rival lorvelin character - mission of module 6
    foreach (var lorvelinAsset in MonoSingleton<LorvelinInBattle>.instance.rivalDobblesInBattle) {
      Debug.Log(string.Format("<color=orange>lorvelinAsset{0}**</color>", lorvelinAsset));
      // The root is activated only when at least one rival dobble is listed.
      rootNodeRival.SetActive(true);
      LorvelinCharacterProperty lorvelinCharacterProperty = null;
      if (MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue(lorvelinAsset, out lorvelinCharacterProperty)) {
        var lorvelinPrefab = Resources.Load(lorvelinCharacterProperty.artAsset);
        if (lorvelinPrefab != null) {
          var obj = Instantiate(lorvelinPrefab) as GameObject;
          obj.transform.SetParent(rootNodeRival.transform);
          obj.transform.localPosition = Vector3.zero;
          obj.transform.localScale = new Vector3(1.2f, 1.2f, Mathf.Sign(obj.transform.localScale.z));
          obj.GetComponent<Puppet2D_GlobalControl>().flip = false;
          rivalCharacterList.Add(obj);
        }
        // The break is inside the successful lookup, so unknown assets are skipped and only the
        // first known one is spawned.
        break;
      }
    }

    for (int i = 0; i < _imgRivalSkills.Count; i++) {
      if (i < MonoSingleton<LorvelinInBattle>.instance.rivalPowersInBattle.Count) {
        Debug.Log(string.Format("<color=orange>lorvelinAsset{0}**</color>", MonoSingleton<LorvelinInBattle>.instance.rivalPowersInBattle[i]));
        int id = 0;
        // If the power name is missing, id stays 0, and the next lookup uses id 0 at level 1.
        MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary.TryGetValue(MonoSingleton<LorvelinInBattle>.instance.rivalPowersInBattle[i], out id);
        LorvelinSkillProperty lorvelinSkillProperty = null;
        // Icons are always looked up at level 1; on a failed lookup the slot keeps its previous
        // state and sprite.
        if (MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary.TryGetValue(new Skill_ID_Level(id, 1), out lorvelinSkillProperty)) {
          _imgRivalSkills[i].gameObject.SetActive(true);
          _imgRivalSkills[i].sprite = _PowerSpriteSet[lorvelinSkillProperty.icon];
        }
      } else {
        _imgRivalSkills[i].gameObject.SetActive(false);
      }
    }
  }

  private void InitDailySoloHUD() {
    // The localized prefix and the score are joined with no separator added.
    _txtScoreToBeat.text = LocalizationManager.Get("LOC_SCORETOBEAT") + MonoSingleton<DailySoloEventController>.instance.GetCurrScoreToBeat().ToString();

    // lorvelin skill hint skip if boss exists
    if (MonoSingleton<LorvelinInBattle>.instance.bossActivatedList.Count > 0) {
      return;
    }
    // rival lorvelin character - mission of module 6
    rootNodeRival.SetActive(true);
    LorvelinCharacterProperty lorvelinCharacterProperty = null;
    // A null or empty opponent id skips the dictionary lookup and spawns nothing.
    if (!string.IsNullOrEmpty(BattleManager.Instance.battleData.opponentLorvelinID) && MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue(BattleManager.Instance.battleData.opponentLorvelinID, out lorvelinCharacterProperty)) {
      var lorvelinPrefab = Resources.Load(lorvelinCharacterProperty.artAsset);
      if (lorvelinPrefab != null) {
        var obj = Instantiate(lorvelinPrefab) as GameObject;
        obj.transform.SetParent(rootNodeRival.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = new Vector3(1.2f, 1.2f, Mathf.Sign(obj.transform.localScale.z));
        obj.GetComponent<Puppet2D_GlobalControl>().flip = false;
        rivalCharacterList.Add(obj);
      }
    }
  }

  /// <summary>
  /// Clearing the list lets the next duel start spawn the default character again; all skill slots
  /// are hidden regardless of gameResult.
  /// </summary>
  public void ClearLorvelin(GameResult gameResult) {
    foreach (var chacterObj in rivalCharacterList) {
      Destroy(chacterObj);
    }
    rivalCharacterList.Clear();

    foreach (var rivalSkill in _imgRivalSkills) {
      rivalSkill.gameObject.SetActive(false);
    }
  }


}
