/*
 * Shows the time left on a TimeCountDowner as whole seconds and as a progress indicator, and
 * passes the same progress to a fury bar. Update does nothing until SetTimeCountDowner stores the
 * countdown and its total time. Each frame, Update refreshes the text and runs the
 * last-ten-seconds warning, but only on the main gameplay countdown. It then eases a fill bar or a
 * rotating mask, an optional dial and the fury bar toward left/total.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICountdown : MonoBehaviour
{
    [SerializeField] private GameObject uiCountdownObject;
    private Text uiCountdownText;
    
    [SerializeField] private GameObject countDownBarObject;
    [SerializeField] private RectTransform countDownBar;
    [SerializeField] private RectTransform countDownBarBackground;
    [SerializeField] private Transform maskRotator;
    [SerializeField] private Transform maskCounterRotator;
    [SerializeField] private float minAngle;
    [SerializeField] private float maxAngle;

    [SerializeField] private Transform countdownRotator;
    
    private float fullWidthOfCDBar;
    private int currentTime = 0;
    
    private TimeCountDowner timeCountDowner;
    private float totalTime;
    
    [SerializeField] private UIFuryBar uiFuryBar;

    private void Awake()
    {
        fullWidthOfCDBar = countDownBarBackground.sizeDelta.x;
        uiCountdownText = uiCountdownObject.GetComponent<Text>();
    }

    public void SetTimeCountDowner(TimeCountDowner timeCountDowner)
    {
        this.timeCountDowner = timeCountDowner;
        this.totalTime = timeCountDowner.TotalTime;
        
        if (countdownRotator != null)
        {
            countdownRotator.gameObject.SetActive(true);
        }
        
        if (uiFuryBar != null)
        {
            // Empties the fury bar at once instead of easing it there over several frames.
            uiFuryBar.UpdateProgress(0, true);
        }
    }

    void Update()
    {
        if (timeCountDowner == null) return;

        int previousTime = currentTime;
        
        // The cast truncates, so 9.7 seconds left shows as 9.
        currentTime = (int)timeCountDowner.LeftTime;
        uiCountdownText.text = string.Format("{0}", currentTime);

        if (this == UIGamePlayControl.Instance.uiCountdown)
        {
            // Fires on each drop of the shown second while the previous value was 10 or less.
            // Going from 10 to 9 pulses the text to 1.6 scale and back, turns it and the bar red,
            // and plays the warning sound. Going from 11 to 10 does none of this.
            if (previousTime <= 10 && previousTime > currentTime)
            {
                LeanTween
                    .scale(uiCountdownText.gameObject, new Vector3(1.6f, 1.6f, 1), 0.2f)
                    .setEase(LeanTweenType.easeOutQuad)
                    .setOnComplete(() =>
                    {
                        LeanTween.scale(uiCountdownText.gameObject, new Vector3(1f, 1f, 1), 0.2f)
                            .setEase(LeanTweenType.easeOutQuad);
                    });

                LeanTween.colorText(uiCountdownText.rectTransform, new Color(1, 0.11764706f, 0, 1), 0.2f)
                    .setOnComplete(() =>
                {
                    LeanTween.colorText(uiCountdownText.rectTransform, new Color(1, 0.11764706f, 0, 1), 0.2f);
                });
                
                countDownBar.GetComponent<Image>().color = new Color(1f, 0.11764706f, 0f, 1f);

                AudioManager.Instance.PlaySFX("SFX_End_TimeCutDown", 1f, false);
            }

            // While the previous value was above ten, the text and bar are forced back to normal
            // size and white, which undoes any earlier warning look.
            if (previousTime > 10)
            {
                uiCountdownText.transform.localScale = Vector3.one;
                LeanTween.colorText(uiCountdownText.rectTransform, new Color(1, 1, 1, 1), 0.01f).setIgnoreTimeScale(true);
                countDownBar.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            }
        }

        // For example, 15 seconds left of 60 gives 0.25. The clamp keeps the fill and the angles
        // within their 0..1 range.
        float progress = timeCountDowner.LeftTime / totalTime;
        if (progress >= 1)
        {
            progress = 1;
        }

        else if (progress <= 0)
        {
            progress = 0;
        }
        
        if (maskRotator == null)
        {
            // Without a mask, the fill moves by at most one full bar per second, so a jump in time
            // shows as a short slide.
            countDownBar.GetComponent<Image>().fillAmount = Mathf.MoveTowards(
                countDownBar.GetComponent<Image>().fillAmount, 
                progress, 
                1f * Time.deltaTime
                );
        }
        else
        {
            var angle = Mathf.Lerp(minAngle, maxAngle, progress);
            var currentZ = maskRotator.transform.localEulerAngles.z;
            // localEulerAngles reports 0..360. Mapping 350 to -10 lets MoveTowards reach a
            // negative target directly instead of turning the long way round.
            if (currentZ > 180)
            {
                currentZ -= 360;
            }
            maskRotator.transform.localRotation = Quaternion.Euler(0, 0, 
                Mathf.MoveTowards(currentZ, angle, 60f * Time.deltaTime));
            // Gets the negated result of the same step, so both rotators turn by equal and
            // opposite amounts, at up to 60 degrees per second.
            maskCounterRotator.transform.localRotation = Quaternion.Euler(0, 0, 
                -Mathf.MoveTowards(currentZ, angle, 60f * Time.deltaTime));
        }

        if (countdownRotator != null)
        {
            var currentZ = countdownRotator.localEulerAngles.z;
            // Using 359.9 instead of 360 keeps a full dial from matching the 0 degrees of an empty
            // one. The dial is hidden at progress 0 and shown again by SetTimeCountDowner.
            var angle = progress * 359.9f;

            countdownRotator.localRotation = Quaternion.Euler(0, 0,
                Mathf.MoveTowards(currentZ, angle, 360 * Time.deltaTime));

            if (progress == 0)
            {
                countdownRotator.gameObject.SetActive(false);
            }
        }

        if (uiFuryBar != null)
        {
            uiFuryBar.UpdateProgress(progress, false);
        }
    }

    public void SetVisibleCountDownText(bool active)
    {
        uiCountdownObject.SetActive(active);
    }

    public void SetBarColor(Color color)
    {
        countDownBarObject.GetComponent<Image>().color = color;
    }
}
