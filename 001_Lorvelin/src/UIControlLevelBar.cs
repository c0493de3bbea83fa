/*
 * Sets a fill image's width and a count label from the held and needed numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlLevelBar : MonoBehaviour
{
    [SerializeField] Image _imgBarFill;
    [SerializeField] LocalText _txtNumPercent;
    float _maxWidth = 200;
     public void InitBar(int currentNum , int maxNum)
    {
        // A zero maximum becomes 1 so the division below cannot divide by zero; 3 of 4 gives 0.75
        // * 200 = 150 width.
        if(maxNum == 0)
        {
            maxNum = 1;
        }
        _txtNumPercent.text = currentNum + "/" + maxNum;
        float numPercent = (float)currentNum / maxNum;
        float numWidth = numPercent * _maxWidth;
        _imgBarFill.GetComponent<RectTransform>().sizeDelta = new Vector2(numWidth , _imgBarFill.GetComponent<RectTransform>().sizeDelta.y);
    }
}
