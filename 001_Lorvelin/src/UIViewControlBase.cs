/*
 * Base for views shown and hidden by toggling their GameObject, with overridable Start, show/hide,
 * and empty pause/resume hooks.
 */
using UnityEngine;

public class UIViewControlBase : MonoBehaviour
{
    protected virtual void Start()
    {

    }

    void Update()
    {

    }

    public virtual void Appear()
    {
        gameObject.SetActive(true);
    }

    public virtual void DisAppear()
    {
        gameObject.SetActive(false);
    }

    public virtual void OnPause()
    {
    }

    public virtual void OnResume()
    {
    }
}
