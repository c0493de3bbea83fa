using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Passes pointer clicks on its object (an Image, not a Button) to listeners added from code;
/// the sender is this component.
/// </summary>
public class InputListener : MonoBehaviour, IPointerClickHandler
{
	public System.Action<object, PointerEventData> onPointerClick;

	public static InputListener Get(GameObject go)
	{
		InputListener listener = go.GetComponent<InputListener>();
		return listener != null ? listener : go.AddComponent<InputListener>();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (onPointerClick != null)
			onPointerClick(this, eventData);
	}
}
