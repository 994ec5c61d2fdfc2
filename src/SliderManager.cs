/*
 * A slider that runs an optional callback, set through onUp, when the pointer is released over it;
 * while the callback is unset, release does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SliderManager : Slider,IPointerUpHandler {

    UnityAction _onUp;
    public UnityAction onUp { set { _onUp = value; } }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (_onUp != null)
        {
            _onUp();
        }
    }
}
