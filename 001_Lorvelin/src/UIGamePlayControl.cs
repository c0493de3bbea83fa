using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/*
 * This class manages all the elements appear and dispappear on Gameplay UI: 
 * such as: menu button, boss character, soul burst bar, skill button, and normal characters, 
 * ach kind of game modes: story mode, fury mode, freeze mode(classic mode)
 */
public class UIGamePlayControl : MonoBehaviour {

  // card container
  [SerializeField] [Space(15)]
  public GameObject CardContainer;

  // common container for ui other than cards
  [SerializeField]
  public GameObject commonPanel;
  // ForeGround container
  [SerializeField]
  public GameObject ForeGroundPanel;
  // container in Story mode
  [SerializeField]
  public GameObject storyModePannel;
  [SerializeField]
  public UILorvelinCharacterInBattle lorvelinCharacterContainer;
  [SerializeField]
  public GameObject lorvelinSkillContainer;
  [SerializeField]
  public UIBossInBattle bossCharacterContainer;
  // container in Fury mode
  [SerializeField]
  public GameObject furyModeBar;

  // gameplay elements

  // countdown score in Classic Mode
  [SerializeField][Space(15)]
  public UICountdown uiCountdown;
  // steps left counter in Story Mode
  [SerializeField]
  public UIStep uiStep;
  // level number
  [SerializeField]
  public UILevelInfo uiLevelInfo;
  // Star ranking, score score, loot collecting bar
  [SerializeField]
  public UIStarRankBar uiStarRankBar;
  // ScoreBoard
  [SerializeField]
  public UIScoreBoard uiScoreBoard;
  // Cards Refreshing button
  [SerializeField]
  public UIRefreshCardBut uiRefreshCardBut;
  // checkerboard looting icons and remaining quantity
  [SerializeField]
  public UILoot uiLoot;

  // this two fields are used in fury mode:
  [SerializeField]
  [Space(15)]
  private GameObject newHighScoreHint;
  [SerializeField]
  private Text bonusTimeText;

  // menu option button
  [SerializeField]
  public Button menuButton;

  // button for going back to PVP main page
  [SerializeField]
  private Button returnPVPBtn;

  // Hit multiplier
  [SerializeField]
  private GameObject hitMultiplier;

  [SerializeField]
  private Transform tfLorvelinSkillVFX;

  public ParticleSystem psCardLandingDust;

  private List<GameObject> gameplayElements = new List<GameObject>();

  public static UIGamePlayControl Instance = null;

  [SerializeField] private UIDialogPause uiDialogPausePrefab;

  /// <summary>
  /// The static Instance always points to the most recently awakened copy. The serialized
  /// references below must be assigned, or Awake throws.
  /// </summary>
  void Awake() {
    Instance = this;

    gameplayElements.Add(uiCountdown.gameObject);
    gameplayElements.Add(uiStep.gameObject);
    gameplayElements.Add(uiStarRankBar.gameObject);
    gameplayElements.Add(uiScoreBoard.gameObject);
    gameplayElements.Add(uiLoot.gameObject);
    menuButton.onClick.AddListener(OnClickMenuButton);
    returnPVPBtn.onClick.AddListener(OnClickReturnButton);
  }

  /// <summary>
  /// Only the countdown, step, star bar, score board and loot are hidden here. The level info and
  /// refresh button are not included.
  /// </summary>
  public void DeactiveGameplayElements() {
    foreach (GameObject go in gameplayElements) {
      go.SetActive(false);
    }
  }

  public void ShowNewHighScoreHint() {
  }

  public void ShowSurvivalIncrement(float Increment) {
    // The increment is written with default float formatting, so 2.5 shows as "+2.5 s".
    bonusTimeText.text = string.Format("+{0} s", Increment);
    bonusTimeText.gameObject.SetActive(true);
  }
  private void OnApplicationPause(bool pause) {
    // When the app is backgrounded during play, this opens the pause dialog once. It skips this if
    // a dialog already exists or the menu button is hidden.
    if (pause && FindObjectOfType<UIDialogPause>() == null && ((menuButton.gameObject.activeSelf))) {
      OnClickMenuButton();
    }
  }

  /// <summary>
  /// When the menu button is clicked, a Pause dialog will show, so that user can resume or retry or quit game
  /// </summary>
  private void OnClickMenuButton() {
    // Outside the INGAME state, a click does nothing, so no dialog can be stacked during pre-game
    // or result screens.
    if (BattleManager.Instance.gameState == BattleManager.EGameState.INGAME) {
      BattleManager.Instance.PauseGame();
      AudioManager.Instance.PlaySFX("SFX_Pause");
      var uiDialogPause = Instantiate(uiDialogPausePrefab);
      // Passing false keeps the prefab's local layout under the battle UI root. Moving it to the
      // last sibling draws it above the other HUD elements.
      uiDialogPause.transform.SetParent(UIManagerForBattle.Instance.transform, false);
      uiDialogPause.transform.SetAsLastSibling();
    }
  }

  /// <summary>
  /// when game process is throttled back to paused state, the register destroy callback is not triggered, hence force OnDestroyed function call when resuming.
  /// </summary>
  public void ForceQuitGame() {
    // The match label is "mission_<id>" for PVP duels and "chapter_<c>_level_<l>" otherwise, with
    // mode code 2 for duels and 1 otherwise.
    MonoSingleton<AnalyticsLogger>.instance.LogMatchStopEvent(MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId, BattleManager.Instance.battleType == EBattleType.PVP_DUEL ? "mission_" + BattleManager.Instance.battleData.missionId : "chapter_" + BattleManager.Instance.battleData.chapter + "_level_" + BattleManager.Instance.battleData.level, BattleManager.Instance.battleType == EBattleType.PVP_DUEL ? 2 : 1, AnalyticsLogger.EEndMatchReason.QUIT, MonoSingleton<AnalyticsLogger>.instance.GetMatchModeByBattleData(BattleManager.Instance.battleData), true, true, false, 0, 0, 0, 0, 0, 0, 0, BattleManager.Instance.scoreManager.lorvelinActivationCount, 0, 0, 0f, 0, 0, "not_applicable", "not_applicable");

    // The quit is logged to analytics before the battle is torn down, while the battle data is
    // still readable.
    BattleManager.Instance.ForceQuitGame();


    MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.STORY;
    MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.LEVEL_SCENE, AnalyticsLogger.EScreenType.STORY, AnalyticsLogger.ENavActionType.CLICK_BUTTON);

    MonoSingleton<GameManager>.instance.battleSession.SetActive(false);
    MonoSingleton<GameManager>.instance.uisceneStory.SetActive(true);
    MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.gameObject.SetActive(true);

    AudioManager.Instance.PlayBGM("BGM_MainMenu");

    // The tutorial is triggered only when the mission already has at least one star, and
    // ContainsKey guards the indexer against a missing mission.
    if (UserProfile.current.gameInfo.pveProgressInfos.ContainsKey(BattleManager.Instance.battleData.missionId) && UserProfile.current.gameInfo.pveProgressInfos[BattleManager.Instance.battleData.missionId].starRecord > 0) {    // when exit the gameplay, because of the interrupt mechannism, the level completed tutorial is pending that need to call back here to restore the pending state.
      MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PVELevelCompletedTutorialTrigger), BattleManager.Instance.battleData.missionId, false);
    }
  }

  /// <summary>
  /// return PVP button
  /// take user back to PvP Main Screen
  /// </summary>
  /// 
  private void OnClickReturnButton() {

    // Only switches scenes, with no analytics, battle teardown or music change, unlike
    // ForceQuitGame.
    MonoSingleton<GameManager>.instance.battleSession.SetActive(false);
    MonoSingleton<GameManager>.instance.uisceneStory.SetActive(true);
    MonoSingleton<GameManager>.instance.uiFixedPlayerInfoVC.gameObject.SetActive(true);
  }

  /// <summary>
  /// show Combo hit multiplier
  /// </summary>
  /// <param name="isShow"></param>
  public void ShowHitMultiplier(bool isShow) {
    hitMultiplier.SetActive(isShow);
  }

  /// <summary>
  /// play vfx that emit from lorvelin character to cards after lorvelinSkill cast
  /// not go in UppyVFXnBase class because that  class only manages game events and UI control happens here
  /// </summary>
  /// <param name="lorvelinSkill"></param>
  public void PlayLorvelinSkillCastVFX(LorvelinSkill lorvelinSkill) {
    // Skipped when no anchor is set. A missing cast VFX resource is ignored.
    if (tfLorvelinSkillVFX != null) {
      GameObject go = Resources.Load<GameObject>(lorvelinSkill.SkillProperty.castVFX);
      if (go != null) {
        GameObject ga = Instantiate(go);
        ga.transform.SetParent(tfLorvelinSkillVFX);
        ga.transform.localPosition = Vector3.zero;
        ga.transform.localRotation = Quaternion.identity;
        Renderer[] renderers = ga.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++) {
          // Every renderer is forced to sorting order 1 so the effect draws at a fixed layer.
          renderers[i].sortingOrder = 1;
        }
        ParticleSystem particle = ga.GetComponentInChildren<ParticleSystem>();
        // The prefab must contain a ParticleSystem. Otherwise particle is null and this call
        // throws.
        particle.Play(true);
      }
    }
  }
}
