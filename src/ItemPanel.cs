/*
 * Builds an item row from a prefab with an icon, a name and an optional count. create runs init,
 * which finds the three child widgets that setContent writes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPanel : MonoBehaviour {
	private LayoutElement _le;
	private Image _iconImage;
	private Text _itemNameText;
	private Text _itemNumText;

	public static ItemPanel create (){
		GameObject panelObj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/ItemPanel") );
		ItemPanel panel = panelObj.GetComponent<ItemPanel>();
		panel.init();
		return panel;
	}

	public void init() {
		Transform _tf = transform;
		_iconImage = _tf.FindChild( "IconImage" ).GetComponent<Image>();
		_itemNameText = _tf.FindChild( "NameText" ).GetComponent<Text>();
		_itemNumText = _tf.FindChild( "NumText" ).GetComponent<Text>();
	}

	public void setContent( Sprite iconSprite, string name, int num = 0 ){
		_iconImage.sprite = iconSprite;

		// A positive count shows "x" and the number, so 3 gives "x3", and moves the name to y 20.
		// Zero or less clears the count and moves the name to y -1.
		if( num > 0 ){
			_itemNumText.text = "x" + num;
			_itemNameText.GetComponent<RectTransform>().localPosition = new Vector3( -140, 20, 0 );
		}else{
			_itemNumText.text = string.Empty;
			_itemNameText.GetComponent<RectTransform>().localPosition = new Vector3( -140, -1, 0 );
		}
		_itemNameText.text = name;
	}
}
