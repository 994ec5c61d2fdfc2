/*
 * Plays the push sound effect on each click of the Button on the same object, and sets the text of
 * its first child Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonController : MonoBehaviour {
	private Button _btn;

	void Awake(){
		_btn = GetComponent<Button> ();
		if (_btn != null) {
			_btn.onClick.AddListener(playSe);
		}
	}

	public void setText(string text){
		Text component = GetComponentInChildren<Text> ();
		component.text = text;
	}

	private void playSe(){
		SoundEffectManager.play (GameDefine.SE_FILE_NAME.push);
	}
}
