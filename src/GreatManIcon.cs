/*
 * A Button subclass that shows one icon sprite from GreatManIconAssetsManager by id. create
 * instantiates the prefab and runs init, which caches the Image that setImage and changeToggle
 * need. changeToggle records isOn and tints the image white for ON or grey for OFF.
 */
using UnityEngine;
using UnityEngine.UI;

public class GreatManIcon : Button {
	public enum Status {
		ON,
		OFF
	};
	private Image _image;
	private bool _isOn = true;

	public bool isOn {
		get { return _isOn; }
	}

	public static GreatManIcon create(){
		GameObject prefab = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GreatManIcon"));
		GreatManIcon greatManIcon = prefab.GetComponent<GreatManIcon>();
		greatManIcon.init ();
		return greatManIcon;
	}

	public void init(){
		_image = GetComponent<Image> ();
	}
	
	public void setImage(int id){
		if (_image == null) {
			Debug.Log ("Not init!");
			return;
		}
		_image.sprite = GreatManIconAssetsManager.getSprite (id);
	}

	public void changeToggle(Status status){
		switch (status) {
		case Status.ON:
			_isOn = true;
			_image.color = Color.white;
			break;
		case Status.OFF:
			_isOn = false;
			_image.color = Color.grey;
			break;
		}
	}
}
