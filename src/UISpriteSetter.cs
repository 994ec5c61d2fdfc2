/*
 * Applies an inspector-set sprite name and image type to its Image on Awake; changeSprite swaps
 * the sprite by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISpriteSetter : MonoBehaviour {

    [SerializeField]
    private string _spriteName;

    [SerializeField]
    private Image.Type _imageType;

    private Image _image;

	// Use this for initialization
	void Awake () {

        _image = GetComponent<Image>();
        // A name not found sets the sprite to null here, while changeSprite keeps the current
        // sprite in that case.
        _image.sprite = UIAssetsManager.getSprite(_spriteName);
        _image.type = _imageType;
	}

    public void changeSprite(string name)
    {
        Sprite sprite = UIAssetsManager.getSprite(name);
        if (sprite == null) { return; }
        _image.sprite = sprite;
    }
}
