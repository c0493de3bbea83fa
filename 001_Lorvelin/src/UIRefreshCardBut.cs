using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/*
 * Refresh card Button in Story Mode
 */
public class UIRefreshCardBut : MonoBehaviour {
  [SerializeField]
  private Button refreshBut;

  [SerializeField]
  private Text refreshTimesText;

  [SerializeField]
  private GameObject vfx;

  private GameObject vfxObj;
  // remaining times to use this special card

  private int remainingRefreshTimes;
  [HideInInspector]
  public bool isLastHurrah = false;

  private bool hasClicked;

  void Awake() {
    refreshBut.onClick.AddListener(OnClickRefreshButton);
  }

  /// <summary>
  /// set how many time to use this item
  /// </summary>
  /// <param name="refreshTimes"></param>
  public void SetRefreshTimes(int refreshTimes) {
    refreshTimesText.text = refreshTimes.ToString();
    remainingRefreshTimes = refreshTimes;
    isLastHurrah = false;
    // Setting the count clears the last-hurrah flag. A count of zero or below disables the button.
    refreshBut.interactable = (remainingRefreshTimes > 0) ? true : false;
  }

  /// <summary>
  /// increase refresh times, when revive with 2 more refresh times
  /// </summary>
  /// <param name="addTimes"></param>
  public void AddRefreshTimes(int addTimes) {
    remainingRefreshTimes += addTimes;
    refreshTimesText.text = remainingRefreshTimes.ToString();
    refreshBut.interactable = (remainingRefreshTimes > 0) ? true : false;
  }

  /// <summary>
  ///  VFX create
  /// </summary>
  public void CreateVFX() {
    vfxObj = Instantiate(vfx) as GameObject;
    vfxObj.transform.SetParent(transform);
    vfxObj.transform.localScale = Vector3.one;
    // Places the effect 7.5 units above the button's centre.
    vfxObj.transform.localPosition = new Vector3(0, 7.5f, 0);
  }

  public int GetRefreshTimes() {
    return remainingRefreshTimes;
  }

  /// <summary>
  /// Used for refreshes triggered outside the button. At zero it marks the last hurrah and disables
  /// the button instead of going negative.
  /// </summary>
  public void ReduceRefreshTimes() {
    if (remainingRefreshTimes > 0) {
      remainingRefreshTimes--;
      refreshTimesText.text = remainingRefreshTimes.ToString();

      // The CuteButton component must be on this object. Otherwise the simulated click throws.
      SimulateClickEffect();
    } else {
      this.isLastHurrah = true;
      this.refreshBut.interactable = false;
    }
  }

  private void SimulateClickEffect() {
    CuteButton cuteButton = gameObject.GetComponent<CuteButton>();
    cuteButton.SimulateClick();
  }

  /// <summary>
  /// destroy vfx
  /// </summary>
  /// <returns></returns>
  public void DestroyVfx() {
    Destroy(vfxObj);
  }

  private void OnClickRefreshButton() {
    // hasClicked blocks new presses until DelayedRefresh finishes, so fast taps cannot start two
    // refreshes.
    if (!hasClicked) {
      hasClicked = true;
      StartCoroutine(DelayedRefresh());
    }
  }

  private IEnumerator DelayedRefresh() {
    // A refresh happens only while the global state enables input. Otherwise the click is dropped
    // without using a refresh.
    if (remainingRefreshTimes > 0 && MonoSingleton<GlobleStateController>.instance.currentState == GlobleStateController.GameStates.ENABLE_INPUT) {
      // The count is reduced before the delay, so a second path cannot spend the same refresh
      // during the wait.
      remainingRefreshTimes -= 1;
      yield return null;
      yield return new WaitForSeconds(0.1f);
      refreshTimesText.text = remainingRefreshTimes.ToString();
      // actural refreshing middle card


      if (BattleManager.Instance.battleData.isClassic) {
        BattleManager.Instance.cardControllerClassic.RefreshMiddleCard();
      } else {
        BattleManager.Instance.cardController.RefreshMiddleCard();
      }

      AudioManager.Instance.PlaySFX("SFX_CardRefresh");

      if (remainingRefreshTimes == 0) {
        refreshBut.interactable = false;
      }

    }
    // Always reached, including when the refresh was refused, so the button unlocks either way.
    hasClicked = false;
  }
}
