using UnityEngine;

public enum EComboHintType { }

/// <summary>
/// One hint shown by GlobalUIHint; isAside hints move up when a newer hint comes.
/// </summary>
public class GlobalItemHint : MonoBehaviour
{
    public bool isAside;

    /// <summary>
    /// Pops the hint in, keeps it for duration and fades it out (needs a CanvasGroup), as
    /// GlobalTextHint does.
    /// </summary>
    protected void PopUp(float popUpTime, float duration, float fadeOutTime)
    {
        gameObject.transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, popUpTime).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
        {
            LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0f, fadeOutTime).setDelay(duration);
        });
    }
}

public class GlobalImageHint : GlobalItemHint
{
    public void ShowImageHint(EComboHintType hintType, float popUpTime, float duration, float fadeOutTime)
    {
        PopUp(popUpTime, duration, fadeOutTime);
    }
}

public class GlobalComboHint : GlobalItemHint
{
    [SerializeField] private UnityEngine.UI.Image icon = null;
    [SerializeField] private UnityEngine.UI.Text count = null;

    public void ShowComboHint(EComboHintType hintType, Sprite icon, float popUpTime, float duration, float fadeOutTime, int countLeft)
    {
        this.icon.sprite = icon;
        count.text = countLeft.ToString();
        PopUp(popUpTime, duration, fadeOutTime);
    }
}
