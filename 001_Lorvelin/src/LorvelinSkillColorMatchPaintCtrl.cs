/*
 * Drives one paint effect made of three particle systems. The caller gives all three the same tint
 * and a sorting layer chosen from the symbol layer beneath them, then starts playback and
 * schedules removal.
 */
using UnityEngine;

public class LorvelinSkillColorMatchPaintCtrl : MonoBehaviour
{
    [SerializeField] private ParticleSystem paint;
    [SerializeField] private ParticleSystem burst1;
    [SerializeField] private ParticleSystem burst2;

    public void SetColor(Color color)
    {
        this.paint.startColor = color;
        this.burst1.startColor = color;
        this.burst2.startColor = color;
    }

    public void Play()
    {
        // Play(true) also plays child systems. burst1 and burst2 get no Play call of their own, so
        // this starts them only when they are children of paint.
        this.paint.Play(true);
    }

    public void DestroyByTime(float time)
    {
        // Returns at once and removes the whole object after time seconds.
        GameObject.Destroy(this.gameObject, time);
    }

    public void SetSort(string symbolSortLayer)
    {
        string sortLayer = "AfterSymbol";
        // Maps a symbol layer to the layer drawn after it. For example, "UpperSymbol" gives
        // "AfterUpperSymbol", and any other name, null included, falls back to "AfterSymbol".
        switch (symbolSortLayer) {
            case "Symbol":
                sortLayer = "AfterSymbol";
                break;
            case "UpperSymbol":
                sortLayer = "AfterUpperSymbol";
                break;
            case "ThirdSymbol":
                sortLayer = "ThirdAfterSymbol";
                break;
            default:
                sortLayer = "AfterSymbol";
                break;
        }

        ParticleSystemRenderer paintPSR = this.paint.GetComponent<ParticleSystemRenderer>();
        paintPSR.sortingLayerName = sortLayer;

        ParticleSystemRenderer burst1PSR = this.burst1.GetComponent<ParticleSystemRenderer>();
        burst1PSR.sortingLayerName = sortLayer;

        ParticleSystemRenderer burst2PSR = this.burst2.GetComponent<ParticleSystemRenderer>();
        burst2PSR.sortingLayerName = sortLayer;
    }

}
