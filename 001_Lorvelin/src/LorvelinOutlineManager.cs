/*
 * Holds the single shared list of outline components. Each LorvelinOutline adds or removes itself
 * through Register and Unregister, and every such call runs RefreshState, which decides visibility
 * again from the whole list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the stencil camera, blur camera and outline renderer active only while at least one
/// registered LorvelinOutline has UseOutline set.
/// </summary>
public class LorvelinOutlineManager : MonoSingleton<LorvelinOutlineManager>
{
    [SerializeField] private GameObject stencilCameraObj;
    [SerializeField] private GameObject glowBlurCameraObj;
    [SerializeField] private GameObject outlineRenderer;
    private bool isOutlineVisible;
    public bool IsOutlineVisible
    {
        get{
            return this.isOutlineVisible;
        }
        set{
            this.isOutlineVisible = value;

            this.stencilCameraObj.SetActive(value);
            this.glowBlurCameraObj.SetActive(value);

            this.outlineRenderer.SetActive(value);
        }
    }

    private List<LorvelinOutline> lorvelinOutlines = new List<LorvelinOutline>();


    #region Awake & Start

    void Awake() {
        // Assigns itself to the singleton's static field in Awake, which Unity runs before the
        // Start of objects loaded with it, so outlines registering from Start reach this object.
        MonoSingleton<LorvelinOutlineManager>.sInstance = this;
    }

    void Start() {
        // One refresh at start makes the three objects match the list. With no outline registered
        // yet they are switched off.
        this.RefreshState();
    }

    #endregion

    public void Register(LorvelinOutline lorvelinOutline) {
        // The Contains check keeps each outline in the list at most once, because UseOutline
        // registers again on every set.
        if (!this.lorvelinOutlines.Contains(lorvelinOutline)) {
            this.lorvelinOutlines.Add(lorvelinOutline);
        }
        this.RefreshState();
    }

    public void Unregister(LorvelinOutline lorvelinOutline) {
        if (this.lorvelinOutlines.Contains(lorvelinOutline)) {
            this.lorvelinOutlines.Remove(lorvelinOutline);
        }
        this.RefreshState();
    }

    public void RefreshState() {
        // Stops at the first outline with UseOutline on. For example, with three registered and
        // only the second on, it turns visibility on after two checks. An empty list falls through
        // to false.
        foreach (var lorvelinOutline in this.lorvelinOutlines) {
            if (lorvelinOutline.UseOutline) {
                this.IsOutlineVisible = true;
                return;
            }
        }
        this.IsOutlineVisible = false;
    }
}
