/*
 * Plays an ice particle effect, freezes it after a fixed 1.23 seconds, holds it, then resumes,
 * stops and destroys its object, all timed from the value passed to Play.
 */
using UnityEngine;
using System.Collections;

public class LorvelinSkillFreezeTrickIceCtrl : MonoBehaviour {

    private const float pause_time = 1.23f;

    public ParticleSystem ice;
    public ParticleSystem smoke;
    public ParticleSystem smoke1;
    public ParticleSystem particle;

    public void Play(float time) {
        ice.Play (true);

        StartCoroutine(DelayDestroy(time));
    }

    public void DestroyIce() {
        // Cancels the timed sequence so an early removal is not followed by its remaining steps.
        StopAllCoroutines ();
        GameObject.Destroy(gameObject);
    }

    IEnumerator DelayDestroy(float time)
    {
        yield return new WaitForSeconds (pause_time);

        ice.Pause (false);

        // The object lives about time + 1 seconds. For example, time 5 gives 1.23 + 3 + 0.77 + 1 =
        // 6.
        yield return new WaitForSeconds (time - 2f);

        ice.Play (true);
        yield return new WaitForSeconds (0.77f);

        ice.Stop(true);
        yield return new WaitForSeconds (1f);

        GameObject.Destroy (gameObject);

    }
}
