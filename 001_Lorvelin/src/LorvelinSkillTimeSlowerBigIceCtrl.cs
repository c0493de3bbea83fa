/*
 * Controls a large ice and smoke effect. It can stretch both along Y in a straight-line relation
 * to screen aspect, then shows and plays them, freezes the ice 0.8 seconds later, and on Disappear
 * resumes and stops both, hiding the object 0.6 seconds afterwards.
 */
using UnityEngine;

public class LorvelinSkillTimeSlowerBigIceCtrl : MonoBehaviour {
    
    private const float yIceScaleMax = 3.2f;
    private const float yIceScaleMin = 2.5f;

    private const float k1 = 2.9473684f;
    private const float b1 = 0.8421054f;

    private const float ySmokeScaleMax = 1f;
    private const float ySmokeScaleMin = 0.68f;

    private const float k2 = 1.3473684f;
    private const float b2 = -0.07789469f;

    [SerializeField] private ParticleSystem ice;
    [SerializeField] private ParticleSystem smoke;

    private float xIceScaleMax = 1.6f;
    private float xSmokeScaleMax = 1.2f;

    public void AdapteScreen() {
        
        float aspect = (float)Screen.width / (float)Screen.height;

        // Y scale grows linearly with aspect. At 16:9 (aspect 1.778) the ice gets 2.947 * 1.778 +
        // 0.842 = 6.08 and the smoke gets 1.347 * 1.778 - 0.078 = 2.32.
        float iceMaxY = k1 * aspect + b1;
        this.ice.gameObject.transform.localScale = new Vector3(this.xIceScaleMax, iceMaxY, 1f);

        float smokeMaxY = k2 * aspect + b2;
        this.smoke.gameObject.transform.localScale = new Vector3(this.xIceScaleMax, smokeMaxY, 1f);
    }

    public void Active() {
        if (!this.gameObject.activeSelf) {
            this.gameObject.SetActive(true);
        }
        ice.Play(true);
        smoke.Play(true);
    }

    public void PauseIce() {
        float time = 0.8f;
        if (this.gameObject.activeSelf) {
            // An inactive object cannot start coroutines, so calling this while hidden does
            // nothing.
            StartCoroutine(this.CoroutinePauseIce(time));
        }
    }

    System.Collections.IEnumerator CoroutinePauseIce(float time)
    {
        yield return new WaitForSeconds(time);
        ice.Pause();
    }

    public void Disappear() {
        // Play(false) resumes only the ice system after PauseIce, before the delayed stop.
        ice.Play(false);
        float time = 0.6f;
        if (this.gameObject.activeSelf) {
            StartCoroutine(this.CoroutineDisappearSmoke(time));
        }
    }

    System.Collections.IEnumerator CoroutineDisappearSmoke(float time)
    {
        yield return new WaitForSeconds(time);
        smoke.Stop(true);
        ice.Stop(true);
        // Deactivating instead of destroying lets Active show the same object again.
        this.gameObject.SetActive(false);
    }


}
