using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI Loot element, there are 2 kind UI elements: Combo and item(guest)
/// </summary>
public class UILootElement : MonoBehaviour {
  // view UI for loots and current numbers left remained
  protected Image _iconImage;
  protected Text _currentNumTxt;
  protected int _currentNum;

  protected GoalData _gd;

  protected SpriteSet _hudSpriteSet = null;
  protected string _spriteSetPath = "HUD";

  void Awake() {
    _currentNumTxt = gameObject.GetComponentInChildren<Text>();
    _iconImage = gameObject.GetComponentInChildren<Image>();
    _hudSpriteSet = Resources.Load<SpriteSet>(_spriteSetPath);
  }

  /// <summary>
  /// init this loot UI element
  /// </summary>
  public virtual void InitUI(GoalData gd) {}

  /// <summary>
  /// The Text is fetched again if missing, because the event may arrive before Awake has run.
  /// </summary>
  protected void OnFlyComplete(EventBase eb) {
    if (_currentNumTxt == null) {
      _currentNumTxt = gameObject.GetComponentInChildren<Text>();
    }
    _currentNumTxt.text = _gd.currentCount + "/" + _gd.goalCount;
  }
}

public class UILootElementCombo : UILootElement {
  /// <summary>
  ///  init this loot UI element in hud
  /// </summary>
  public override void InitUI(GoalData gd) {
    this._gd = gd;
    // init loot icon
    if (gd.icon != null && gd.icon.Length > 0) {
      // Empty or null icon names keep the prefab's default sprite.
      this._iconImage.sprite = _hudSpriteSet[gd.icon];
    }
    // init loot UI
    gd.currentCount = 0;
    this._currentNumTxt.text = "0/" + gd.goalCount;

    // Regist fly Complete Event
    EventDispatcher.Instance.RegistEventListener("FlyGoalComboCompleteEvent", OnFlyComplete);
  }

  void OnDestroy() {
    // remove the listener
    EventDispatcher.Instance.RemoveEventListener("FlyGoalComboCompleteEvent", OnFlyComplete);
  }
}

/// <summary>
/// generate the kind of item gold/nut/...
/// </summary>
public class UILootElementItem : UILootElement {
  /// <summary>
  /// init this loot UI element in hud
  /// </summary>
  public override void InitUI(GoalData gd) {
    this._gd = gd;
    // init loot icon
    if (gd.icon != null && gd.icon.Length > 0) {
      this._iconImage.sprite = _hudSpriteSet[gd.icon];
    }
    // init loot UI
    gd.currentCount = 0;
    this._currentNumTxt.text = "0/" + gd.goalCount;

    // Regist fly Complete Event
    EventDispatcher.Instance.RegistEventListener("FlyGoalItemCompleteEvent", OnFlyComplete);
  }

  void OnDestroy() {
    // remove the listener
    EventDispatcher.Instance.RemoveEventListener("FlyGoalItemCompleteEvent", OnFlyComplete);
  }
}
