/*
 * Shows one text hint. SetLine makes the background taller for extra lines. Each ShowTextHint
 * overload sets the text, scales the object up from zero, and when that finishes fades its
 * CanvasGroup to transparent after waiting `duration` seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalTextHint : GlobalItemHint
{
    [SerializeField] private Image hintBackground = null;
    [SerializeField] private Text hint = null;

    public void SetLine(int line = 1)
    {
        RectTransform background = hintBackground.GetComponent<RectTransform>();
        if (background != null)
        {
            float oldY = background.sizeDelta.y;
            background.sizeDelta = new Vector2(900, oldY + ((line - 1) * 75));
        }
    }

    #region external command
    public void ShowTextHint(string text, float popUpTime, float duration, float fadeOutTime)
    {
        hint.text = text;

        gameObject.transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, popUpTime).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
        {
            // The fade is queued only when the pop-up scale completes. The hint stays fully
            // visible for `duration` seconds, then fades over `fadeOutTime`. It relies on a
            // CanvasGroup on this same object.
            LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0f, fadeOutTime).setDelay(duration);
        });
    }

    /// <summary>
    /// Unlike the plain overload, this one also sets font size (default 120) and colour, and uses
    /// easeOutBack, which overshoots full scale briefly before settling.
    /// </summary>
    public void ShowTextHint(string text, float popUpTime, float duration, float fadeOutTime, Color textColor, int textSize = 120)
    {
        hint.text = text;
        hint.fontSize = textSize;
        hint.color = textColor;

        gameObject.transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, popUpTime).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
        {
            LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0f, fadeOutTime).setDelay(duration);
        });
    }
    #endregion

    public override string ToString()
    {
        return "Text Hint: " + hint.text;
    }
}
