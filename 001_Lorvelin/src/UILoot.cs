using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game level total score
/// </summary>
public class UILoot : MonoBehaviour {

  /// <summary>
  /// Z value given to recorded goal positions.
  /// </summary>
  private const int _goldZIndex = -2;

  /// <summary>
  ///  background container whose size changed according to the kind of goals.
  /// </summary>
  public RectTransform lootBG;
  // number of targets can distinguished completely by Hash map
  private Dictionary<EExtraGoal, UnityEngine.Object> _extraGoalDic;

  // a view list of all kind UI of extra goals: score, item, combo ...
  private List<GameObject> _lootList;

  private string _lootPrefab = "Prefabs/LootItem";

  void Awake() {
    _lootList = new List<GameObject>();
  }

  /// <summary>
  ///  generate UI loots
  /// changed to more flexible and expandable Hashmap way to handle multiple goals in 1 level
  /// </summary>
  public void GenerateLootItem(Dictionary<EExtraGoal, UnityEngine.Object> extraGoalDic) {
    // The dictionary is stored by reference, and an empty one hides the whole loot panel without
    // clearing old elements.
    _extraGoalDic = extraGoalDic;
    if (extraGoalDic.Count == 0) {
      gameObject.SetActive(false);
      return;
    }

    // Old elements are destroyed before new ones are built, so calling this again does not
    // duplicate rows.
    foreach (var go in _lootList) {
      Destroy(go);
    }

    _lootList.Clear();

    foreach (var dic in _extraGoalDic) {
      switch (dic.Key) {
        case EExtraGoal.ITEM:
          // The cast yields null when the value is not GoalData, and InitUI would then throw on
          // it.
          var itemGoalData = dic.Value as GoalData;

          var itemPrefab = Resources.Load(_lootPrefab);
          var itemObj = Instantiate(itemPrefab) as GameObject;
          itemObj.name = "LootElement";
          itemObj.transform.SetParent(transform);
          itemObj.transform.localScale = Vector3.one;

          UILootElementItem _ele = itemObj.AddComponent<UILootElementItem>();
          _ele.InitUI(itemGoalData);
          StartCoroutine(RecordPos(itemGoalData, itemObj));

          _lootList.Add(itemObj);
          break;
        case EExtraGoal.COMBO:
          var comboGoalData = dic.Value as GoalData;

          var comboPrefab = Resources.Load(_lootPrefab);
          var comboObj = Instantiate(comboPrefab) as GameObject;
          comboObj.name = "LootCombo";
          comboObj.transform.SetParent(transform);
          comboObj.transform.localScale = Vector3.one;
          UILootElementCombo _eleCombo = comboObj.AddComponent<UILootElementCombo>();
          _eleCombo.InitUI(comboGoalData);
          StartCoroutine(RecordPos(comboGoalData, comboObj));

          _lootList.Add(comboObj);
          break;
        // Goal kinds other than ITEM and COMBO produce no element but still count toward the
        // background height below.
        default:
          Debug.Log("No this kind of extra goal!!!");
          break;
      }
    }

    // adjust its bg
    lootBG.sizeDelta = new Vector2(197.6f, 85.5f * _extraGoalDic.Count);
  }

  /// <summary>
  /// set loots' position
  /// </summary>
  /// <returns></returns>
  private IEnumerator RecordPos(GoalData gd, GameObject lootItemGO) {
    // Waits until layout has placed the element, so the world position read here is final.
    yield return new WaitForEndOfFrame();
    gd.pos = new Vector3(lootItemGO.transform.position.x, lootItemGO.transform.position.y, _goldZIndex);
  }
}
