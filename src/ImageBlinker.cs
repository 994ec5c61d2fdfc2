/*
 * Pulses an Image between white and gray with two iTween tweens that drive setColor. The second
 * tween's completion calls startBlink again, so the pulse repeats until stopBlink ends it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageBlinker : MonoBehaviour {
	private Image _image;
	void Awake () {
		_image = GetComponent<Image>();
	}
	
	public void startBlink(){
		iTween.Stop( gameObject );
		iTween.ValueTo( gameObject, iTween.Hash(
			"name", "blinkFirstHalf",
			"from", Color.white,
			"to", Color.gray,
			"time", 0.4f,
			"onupdate", "setColor",
			"onupdatetarget", gameObject
		));
		// This tween waits 0.6 s while the first lasts 0.4 s, so the image holds gray for 0.2 s
		// before it fades back.
		iTween.ValueTo( gameObject, iTween.Hash(
			"name", "blinkSecondHarf",
			"from", Color.gray,
			"to", Color.white,
			"delay", 0.6f,
			"time", 0.4f,
			"onupdate", "setColor",
			"onupdatetarget", gameObject,
			"oncomplete", "startBlink"
		));
	}

	public void setColor( Color color ){
		_image.color = color;
	}

	public void stopBlink(){
		iTween.StopByName( gameObject, "blinkFirstHalf" );
		iTween.StopByName( gameObject, "blinkSecondHarf" );
		_image.color = Color.white;
		Destroy( this );
	}

	void OnDestroy () {
		iTween.Stop( gameObject );
	}
}
