/*
 * Wraps one menu button. A press passes its serialized id to the onClick handler and then plays a
 * push sound. setButtonState swaps the sprite for the variant named by a suffix.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MainMenuButton : MonoBehaviour {
	[SerializeField]private string _id;
	public string id { get { return _id; } }

	private UnityAction<string> _onClick;
	public UnityAction<string> onClick { set { _onClick = value; }}

	private Button _btn;
	private Image _image;
	public Image image {
		get {
			return _image;
		}
	}

	void Awake () {
		_btn = transform.GetComponentInChildren<Button>();
		_btn.onClick.AddListener ( delegate() {
			_onClick( _id );
			SoundEffectManager.play( GameDefine.SE_FILE_NAME.push );
		});
		_image = _btn.GetComponent<Image>();
	}

	public void setButtonState ( string state ){
		string spriteName = _image.sprite.name;
		// Strips both suffixes and then appends the state, so "btn_a_on" with "off" becomes
		// "btn_a_off". Any other "on" or "off" inside the name is removed as well.
		spriteName = spriteName.Replace( "on", string.Empty );
		spriteName = spriteName.Replace( "off", string.Empty );
		_image.sprite = UIAssetsManager.getSprite( spriteName + state );
	}
	
	public void setInteractable( bool interactable ){
		_btn.interactable = interactable;
	}
}
