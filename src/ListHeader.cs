/*
 * Builds a header bar from a prefab and adds parts to it. Texts and change marks go under its
 * Contents child, while a button goes directly under the header at a fixed offset. init, run by
 * create, caches both transforms, so it must run before any add call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListHeader : MonoBehaviour {
	private Transform _tf;
	private Transform _contentsTF;

	public static ListHeader create(){
		GameObject panelObj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/ListHeader") );
		ListHeader header = panelObj.GetComponent<ListHeader>();
		header.init();
		return header;
	}

	public void init(){
		_tf = transform;
		_contentsTF = _tf.FindChild( "Contents" );
	}

	public Text addText(string str){
		GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/ListHeaderText") );
		// Scale is reset, as in addButton, so the text keeps its size under a scaled canvas.
		obj.transform.SetParent( _contentsTF );
		obj.transform.localScale = Vector3.one;
		Text text = obj.GetComponent<Text>();
		text.text = str;

		return text;
	}

	public void changeColor(){
		_tf.GetComponent<Image>().sprite = UIAssetsManager.getSprite( "headline00" );
	}

	public Button addButton(string label) {
		GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/ButtonWhiteS2") );
		Transform tf = obj.transform;
		tf.SetParent( _tf );
		tf.localScale = Vector3.one;
		// The button sits at x 186 in the header's own local space, outside the Contents layout.
		tf.localPosition = new Vector3( 186, 0, 0 );

		tf.FindChild( "Text" ).GetComponent<Text>().text = label;
		Button btn = obj.GetComponent<Button>();
		return btn;
	}

	public void addChangeMark(){
		GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/ChangeMark") );
		Transform tf = obj.transform;
		tf.parent = _contentsTF;
		tf.localScale = Vector3.one;
	}
}
