/*
 * Shows chapter and level in one label: chapter 3, level 5 gives "3 -5".
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelInfo : MonoBehaviour {

  [SerializeField]
  private Text _txtLevel;

  public void InitLevelInfo(string chapter, string level) {
    _txtLevel.text = chapter + " -" + level;
  }
}
