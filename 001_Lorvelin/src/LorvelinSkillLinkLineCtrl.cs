/*
 * Draws a particle line between two points. It places and rotates the object toward the end point,
 * then grows the lengthScale of both the line and glow renderers from zero to the length that
 * covers the distance, over DrawLineTime seconds.
 */
using UnityEngine;
using System.Collections;

public class LorvelinSkillLinkLineCtrl : MonoBehaviour {

    [SerializeField] private ParticleSystem line;
    [SerializeField] private ParticleSystem glow;

    private const float drawLineTime = 0.1f;
    public float DrawLineTime
    {
        get {
            return drawLineTime;
        }
    }

    public void GenerateLine(Vector3 start, Vector3 end) {
        
        this.gameObject.transform.position = start;
        this.gameObject.transform.localScale = Vector3.one;

        float y = end.y - start.y;
        float x = end.x - start.x;
        float distance = Vector3.Distance(start, end);

        // Angle of the start-to-end vector plus 90 degrees. An end point straight to the right
        // gives 90, and one straight above gives 180. Rotate adds to the current rotation rather
        // than replacing it.
        float angle = Mathf.Atan2(y, x) * 180 / Mathf.PI + 90;
        this.gameObject.transform.Rotate(Vector3.right, angle);
        
        ParticleSystemRenderer psrLine = line.GetComponent<ParticleSystemRenderer>();
        // Target length is distance in units of particle size. For example, distance 4 with
        // startSize 0.5 gives lengthScale 8.
        float sizeLine = line.startSize;
        psrLine.lengthScale = 0;
        StartCoroutine(DrawLine(psrLine, distance / sizeLine));

        ParticleSystemRenderer psrGlow = glow.GetComponent<ParticleSystemRenderer>();
        float sizeGlow = glow.startSize;
        psrGlow.lengthScale = 0;
        StartCoroutine(DrawLine(psrGlow, distance / sizeGlow));
    }

    IEnumerator DrawLine(ParticleSystemRenderer psr, float lengthScale)
    {
        float time = 0;
        // The last pass can push time past drawLineTime. Lerp clamps t to 1, so the final value
        // equals the target.
        while (time <= drawLineTime) {
            time += Time.deltaTime;
            psr.lengthScale = Mathf.Lerp(0 , lengthScale, time / drawLineTime);
            yield return null;
        }
    }

    public void Destroy() {

    }

}
