/*
 * Copies the scroll velocity each frame, or zero when the scroll view is missing or disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class VTracer : MonoBehaviour
{
	public ScrollRect _rect;

    public Vector2 v { get; set; }

    void Update ()
	{
        v = (_rect == null || !_rect.enabled) ? Vector2.zero : _rect.velocity;
	}
}
