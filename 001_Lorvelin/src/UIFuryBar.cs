/*
 * Draws a fury meter with particle systems. The fill is a vertical texture offset on the bar and
 * highlight materials, and lightning and endpoint effects spread along with progress. UICountdown
 * calls UpdateProgress with a 0..1 value: once with immediately set, then every frame to ease
 * toward the target. OnEnterFuryMode and OnExitFuryMode switch the tint and the lightning emission
 * factor that UpdateProgress applies.
 */
using UnityEngine;

public class UIFuryBar : MonoBehaviour
{
    /// <summary>
    /// topOffset is the offset at progress 1 and bottomOffset the offset as progress nears 0.
    /// clearOffset is the target once progress is 0 or less.
    /// </summary>
    private const float topOffset = -0.3f;
    private const float bottomOffset = 0.76f;
    private const float clearOffset = 1;

    [SerializeField] private ParticleSystem furyBar;
    [SerializeField] private ParticleSystem furyBarHighlight;
    
    [SerializeField] private ParticleSystem furyBarLightningLeft;
    [SerializeField] private ParticleSystem furyBarLightningRight;
    [SerializeField] private Transform furyBarEndpointRotatorLeft;
    [SerializeField] private Transform furyBarEndpointRotatorRight;
    [SerializeField] private ParticleSystem furyBarEndpointLeft;
    [SerializeField] private ParticleSystem furyBarEndpointRight;

    [SerializeField] private ParticleSystem furyChargedVFX;
    
    private float lightningEmissionFactor = 1f;

    public void UpdateProgress(float progress, bool immediately = false)
    {
        if (progress > 0)
        {
            var mainOffset = furyBar.GetComponent<Renderer>().material.mainTextureOffset;
            // Clamping makes a bar that is returning from clearOffset restart at 0.76 instead of
            // first crawling down from 1.
            mainOffset.y = Mathf.Min(mainOffset.y, bottomOffset);
            
            if (immediately)
            {
                // For example, progress 0.5 gives Lerp(0.76, -0.3, 0.5) = 0.23.
                furyBar.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, Mathf.Lerp(
                    bottomOffset, topOffset, progress));
                furyBarHighlight.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, Mathf.Lerp(
                    bottomOffset, topOffset, progress));
            }
            else
            {
                // 1.06 per second equals bottomOffset minus topOffset, so a sweep from empty to
                // full takes about one second. The highlight copies the bar's offset to stay in
                // step.
                var newMainOffset = Vector2.MoveTowards(mainOffset, new Vector2(0, Mathf.Lerp(
                    bottomOffset, topOffset, progress)), 1.06f * Time.deltaTime);
                furyBar.GetComponent<Renderer>().material.mainTextureOffset = newMainOffset;
                furyBarHighlight.GetComponent<Renderer>().material.mainTextureOffset = newMainOffset;
            }

            // The isPlaying guards keep this per-frame code from calling Play on systems that are
            // already running.
            if (!furyBarEndpointLeft.isPlaying)
            {
                furyBarEndpointLeft.Play(true);
            }
            if (!furyBarEndpointRight.isPlaying)
            {
                furyBarEndpointRight.Play(true);
            }
            
            if (!furyBarLightningLeft.isPlaying)
            {
                furyBarLightningLeft.Play(true);
            }
            if (!furyBarLightningRight.isPlaying)
            {
                furyBarLightningRight.Play(true);
            }
        }
        else
        {
            if (immediately)
            {
                furyBar.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, clearOffset);
                furyBarHighlight.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, clearOffset);
            }
            else
            {
                var mainOffset = furyBar.GetComponent<Renderer>().material.mainTextureOffset;
                var newMainOffset = Vector2.MoveTowards(mainOffset, new Vector2(0, clearOffset), 1.06f * Time.deltaTime);
                furyBar.GetComponent<Renderer>().material.mainTextureOffset = newMainOffset;
                furyBarHighlight.GetComponent<Renderer>().material.mainTextureOffset = newMainOffset;
            }
            
            furyBarEndpointLeft.Stop(true);
            furyBarEndpointRight.Stop(true);
            
            furyBarLightningLeft.Stop(true);
            furyBarLightningRight.Stop(true);
        }

        ParticleSystem.ShapeModule lightningShape;
        
        // Shape and emission modules act on their particle systems, so assigning through these
        // local copies changes the systems themselves. The arc spans 180 × progress degrees (for
        // example, 90 at 0.5) and eases at up to 180 degrees per second.
        if (immediately)
        {
            lightningShape = furyBarLightningLeft.shape;
            lightningShape.arc = 180 * progress;
            
            lightningShape = furyBarLightningRight.shape;
            lightningShape.arc = 180 * progress;
        }
        else
        {
            lightningShape = furyBarLightningLeft.shape;
            lightningShape.arc = Mathf.MoveTowards(lightningShape.arc, 180 * progress, 180 * Time.deltaTime);
            
            lightningShape = furyBarLightningRight.shape;
            lightningShape.arc = Mathf.MoveTowards(lightningShape.arc, 180 * progress, 180 * Time.deltaTime);
        }

        // lightningShape now holds the right system's shape, whose arc tracks the left one. The
        // endpoint rotators sit 2 degrees past that arc, mirrored on the left.
        furyBarEndpointRotatorLeft.localEulerAngles = new Vector3(0, 0, -lightningShape.arc - 2f);
        furyBarEndpointRotatorRight.localEulerAngles = new Vector3(0, 0, lightningShape.arc + 2f);

        var emission = furyBarLightningLeft.emission;
        // The rate runs from 2 to 4 across progress (3 at 0.5), and is tripled in fury mode.
        emission.rate = new ParticleSystem.MinMaxCurve((2 * progress + 2) * lightningEmissionFactor);
        
        emission = furyBarLightningRight.emission;
        emission.rate = new ParticleSystem.MinMaxCurve((2 * progress + 2) * lightningEmissionFactor);
    }

    public void OnEnterFuryMode()
    {
        furyChargedVFX.Play(true);
        
        // startColor only tints newly emitted particles. Fury mode raises the bar's alpha from
        // 140/255 to 200/255.
        furyBar.startColor = new Color(.80784315f, .39607844f, .105882354f, 200 / 255f);
        furyBarHighlight.startColor = new Color(.7764706f, .29411766f, .23529412f, 108 / 255f);
        lightningEmissionFactor = 3f;
    }

    public void OnExitFuryMode()
    {
        furyBar.startColor = new Color(.80784315f, .3137255f, .105882354f, 140 / 255f);
        furyBarHighlight.startColor = new Color(.7764706f, .30980393f, .13333334f, 108 / 255f);
        lightningEmissionFactor = 1f;
    }
}
