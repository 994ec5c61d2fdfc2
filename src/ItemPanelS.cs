/*
 * Builds a text-only item row from a prefab: create runs init to find the name and count texts,
 * and setContent fills them, showing "x" and the count only when the count is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPanelS : MonoBehaviour {
	private Text _itemNameText;
	private Text _itemNumText;

	public static ItemPanelS create (){
		GameObject panelObj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/ItemPanelS") );
		ItemPanelS panel = panelObj.GetComponent<ItemPanelS>();
		panel.init();
		return panel;
	}

	public void init() {
		Transform _tf = transform;
		_itemNameText = _tf.FindChild( "NameText" ).GetComponent<Text>();
		_itemNumText = _tf.FindChild( "NumText" ).GetComponent<Text>();
	}

	public void setContent(  string name, int num = 0 ){
		if( num > 0 ){
			_itemNumText.text = "x" + num;
		}else{
			_itemNumText.text = string.Empty;
		}
		_itemNameText.text = name;
	}
}
