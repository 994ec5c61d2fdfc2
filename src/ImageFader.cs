using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ImageFader : MonoBehaviour {
	public enum TYPE{
		IN,
		OUT,
	}
	private Image _image;
	private UnityAction _onComplete;

	void Awake () {
		_image = GetComponent<Image>();
	}

	/// <summary>
	/// IN goes from alpha 0 to 1, OUT from 1 to 0; a new call replaces any running fade and its
	/// pending callback.
	/// </summary>
	public void fade( TYPE type, float time, UnityAction onComplete ){
		iTween.Stop( gameObject );
		_onComplete = onComplete;

		float from = 0;
		float to = 1;
		if( type == TYPE.OUT ){
			from = 1;
			to = 0;
		}
		iTween.ValueTo( gameObject, iTween.Hash(
			"from", from,
			"to", to,
			"time", time,
			"onupdate", "setAlpha",
			"onupdatetarget", gameObject,
			"oncomplete", "completeFade",
			"oncompletetarget", gameObject
		));
	}

	/// <summary>
	/// Resets RGB to white, so any tint on the image is lost while fading.
	/// </summary>
	private void setAlpha ( float alpha ){
		_image.color = new Color( 1, 1, 1, alpha );
	}

	private void completeFade () {
		if( _onComplete != null ){
			_onComplete();
		}
	}
}
