/*
 * Runs a show, freeze and hide sequence for an ice and smoke effect. Active shows and plays both,
 * PauseIce freezes the ice 0.8 seconds later, and Disappear resumes the ice, then stops both and
 * deactivates the object 0.6 seconds after.
 */
using UnityEngine;
using System.Collections;

public class LorvelinSkillTimeSlowerIceCtrl : MonoBehaviour {

    public ParticleSystem ice;
    public ParticleSystem smoke;

    public void Active() {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        ice.Play(true);
        smoke.Play(true);
    }

    public void PauseIce() {
        float time = 0.8f;
        // Coroutines cannot start on an inactive object, so this does nothing while hidden.
        if (gameObject.activeSelf) {
            StartCoroutine(CoroutinePauseIce(time));
        }
    }

    IEnumerator CoroutinePauseIce(float time)
    {
        yield return new WaitForSeconds(time);
        ice.Pause();
    }

    public void Disappear() {
        ice.Play(false);
        float time = 0.6f;
        if (gameObject.activeSelf) {
            StartCoroutine(CoroutineDisappearSmoke(time));
        }
    }

    IEnumerator CoroutineDisappearSmoke(float time) 
    {
        yield return new WaitForSeconds(time);
        smoke.Stop(true);
        ice.Stop(true);
        // The object is hidden, not destroyed, so Active can reuse it.
        gameObject.SetActive(false);
    }

}
