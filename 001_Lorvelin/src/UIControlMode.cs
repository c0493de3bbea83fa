/*
 * Reports press and release on this element through onShowHint as (true, _isMode) and (false,
 * _isMode), so a listener can show a hint while it is held.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIControlMode : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    [SerializeField]
    private bool _isMode = false;

    public event Callback<bool,bool>  onShowHint;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onShowHint != null)
            onShowHint(true,_isMode);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onShowHint != null)
            onShowHint(false,_isMode);
    }
}
