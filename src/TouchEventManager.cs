/*
 * Turns pointer events on its object into down, up, tap and horizontal swipe callbacks. A press
 * begins in OnPointerDown, and a drag can fire one swipe per press. OnPointerUp fires up and tap
 * only when no swipe happened, and tap also needs the release to land on the object that was
 * pressed. Leaving the object while pressed ends the press as if released.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TouchEventManager : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler {
	private GameObject _current;
	[SerializeField]
	private float _swipeAmount = 0.05f;		// 画面幅に対するスワイプ判定の割合

	private UnityAction<GameObject> _onDown;
	public UnityAction<GameObject> onDown{
		set{ _onDown = value; }
	}

	private UnityAction<GameObject> _onUp;
	public UnityAction<GameObject> onUp{
		set{ _onUp = value; }
	}

	private UnityAction<GameObject> _onTap;
	public UnityAction<GameObject> onTap{
		set{_onTap = value; }
	}
	private UnityAction _onSwipeLeft;
	public UnityAction onSwipeLeft{
		set{ _onSwipeLeft = value; }
	}
	private UnityAction _onSwipeRight;
	public UnityAction onSwipeRight{
		set{ _onSwipeRight = value; }
	}
	private bool _isPress; // タップで発火するEventTriggerは、PointerUp時にドラッグしたかに関わらず動くので、PointerDown時点でフラグを立てる
	private bool _isSwipe;
	private Vector2 _pressPosition;
	private bool _swipable = true;	// 1回のプレスにつき1回だけスワイプを発火する

	public void OnPointerDown(PointerEventData eventData){
		_isPress = true;
		_current = null;
		GameObject obj = eventData.pointerPressRaycast.gameObject;
		// Pressing empty space still marks the press but leaves _current null, so no tap can
		// follow it.
		if (obj == null) { return; }
		_current = obj;
		if (_onDown != null) {
			_onDown (obj);
		}
	}

	public void OnPointerUp(PointerEventData eventData){
		// NOTE プレスでセットしたフラグでプレスしてなかったらイベントを発火しない
		if (!_isPress) {
			return;
		}
		_isPress = false;
		// Reset here so the next press can swipe again.
		_swipable = true;
		if (_isSwipe) {
			_isSwipe = false;
			return;
		}
		
		GameObject obj = eventData.pointerCurrentRaycast.gameObject;
		if (obj == null) { return; }
		
		if(_onUp != null){
			_onUp(obj);
		}
		
		if(obj == _current){
			if (_onTap != null) {
				_onTap (obj);
			}		
		}

	}

	public void OnDrag(PointerEventData eventData){
		// タップしてドラッグしているとき
		if (!_isPress) {
			return;
		}
		if (!_swipable) {
			return;
		}

		// delta is the movement since the previous drag event, not since the press, so a slow drag
		// may never pass the threshold. On a 1080-pixel-wide screen with 0.05, a single event must
		// move more than 54 pixels.
		Vector2 moveAmount = eventData.delta;
		if(moveAmount.x > 0 && Math.Abs(moveAmount.x) > (_swipeAmount * Screen.width)){
			_isSwipe = true;
			if (_onSwipeRight != null) {
				_onSwipeRight ();
			}
			_swipable = false;
		}
		if(moveAmount.x < 0 && Math.Abs(moveAmount.x) > (_swipeAmount * Screen.width)){
			_isSwipe = true;
			if (_onSwipeLeft != null) {
				_onSwipeLeft ();
			}
			_swipable = false;
		}
		
	}

	public void OnPointerEnter(PointerEventData eventData){
	}

	public void OnPointerExit(PointerEventData eventData){
		if (!_isPress) {
			return;
		}
		OnPointerUp (eventData);
	}

}
