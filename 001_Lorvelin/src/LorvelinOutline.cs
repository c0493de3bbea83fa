using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Switches this character's glow children on and off and reports its state to
/// LorvelinOutlineManager. The manager keeps the shared outline cameras on while any registered
/// character uses an outline.
/// </summary>
public class LorvelinOutline : MonoBehaviour
{
    [SerializeField] private Transform mask;
    [SerializeField] private float maskTop;
    [SerializeField] private float maskBottom;

    private float progress;
    public float Progress {
        get {
            return this.progress;
        }
        // Lerps the mask height between maskBottom (progress 0) and maskTop (progress 1). Values
        // outside 0..1 are clamped by Mathf.Lerp.
        set {
            this.progress = value;
            if (this.mask != null) {
                this.mask.localPosition = new Vector3(this.mask.localPosition.x, Mathf.Lerp(this.maskBottom, this.maskTop, this.progress), this.mask.localPosition.z);                
            }
        }
    }

    private bool useOutline;
    public bool UseOutline {
        get {
            return this.useOutline;
        }
        // Only glow objects collected in Start are toggled. Setting this before Start stores the
        // value, and Start then applies it.
        set {
            this.useOutline = value;
            foreach (var renderer in this.skinnedMeshRenderers) {
                renderer.SetActive(value);
            }
            foreach (var renderer in this.spriteRenderers) {
                renderer.SetActive(value);
            }
            // Registers with the manager (which re-checks visibility). This uses instance directly,
            // unlike Start and OnDestroy, which check HasCreatedInstance first, so an outline that
            // started before any manager existed is counted once it is switched.
            MonoSingleton<LorvelinOutlineManager>.instance.Register(this);
        }
    }

    private List<GameObject> skinnedMeshRenderers = new List<GameObject>();
    private List<GameObject> spriteRenderers = new List<GameObject>();

    void Start() {
        foreach (var renderer in this.GetComponentsInChildren<SkinnedMeshRenderer>()) {
            // Only children on the "LorvelinCharacterGlow" layer count as glow objects. Other
            // renderers are left alone.
            if (renderer.gameObject.layer == LayerMask.NameToLayer("LorvelinCharacterGlow")) {
                this.skinnedMeshRenderers.Add(renderer.gameObject);
                renderer.gameObject.SetActive(this.useOutline);
            }
        }

        foreach (var renderer in this.GetComponentsInChildren<SpriteRenderer>()) {
            if (renderer.gameObject.layer == LayerMask.NameToLayer("LorvelinCharacterGlow")) {
                this.spriteRenderers.Add(renderer.gameObject);
                renderer.gameObject.SetActive(this.useOutline);
            }
        }
        // Reapplies the stored progress so the mask starts at the right height.
        this.Progress = this.progress;

		// Registration is skipped when no manager exists yet; such an outline registers when
		// UseOutline is set.
		if(MonoSingleton<LorvelinOutlineManager>.HasCreatedInstance){
			MonoSingleton<LorvelinOutlineManager>.instance.Register(this);
		}
    }


    void OnDestroy()
    {
		if(MonoSingleton<LorvelinOutlineManager>.HasCreatedInstance){
			MonoSingleton<LorvelinOutlineManager>.instance.Unregister(this);
		}
    }
}
