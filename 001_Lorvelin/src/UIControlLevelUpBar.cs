/*
 * Shows level-up progress on a slider, or a max-level label when no further amount is needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlLevelUpBar : MonoBehaviour
{
    [SerializeField] Slider _sliderBar;
    [SerializeField] Text _txtNumPercent;
    [SerializeField] Text _maxLevel;
    public void InitBar(int currentNum, int maxNum)
    {
        // A zero requirement is the max-level state: the count text hides and the slider fills.
        // Otherwise 3 of 4 sets the slider to 0.75.
        if (maxNum == 0)
        {
            _txtNumPercent.gameObject.SetActive(false);
            _maxLevel.gameObject.SetActive(true);
            _maxLevel.text = LocalizationManager.Get("LOC_MAXLEVEL");
            _sliderBar.value = 1;
        }
        else
        {
            _txtNumPercent.gameObject.SetActive(true);
            _maxLevel.gameObject.SetActive(false);

            _txtNumPercent.text = currentNum + "/" + maxNum;
            float numPercent = (float)currentNum / maxNum;
            _sliderBar.value = numPercent;
        }
    }
}
