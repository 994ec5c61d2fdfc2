/*
 * A content panel built from the ContentBox prefab in Resources. create instantiates it and runs
 * init, which caches the transform that setText and setButton use to find the children named Text
 * and BoxButton, so both need init first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ContentBox : MonoBehaviour
{
	private Transform _tf;

	public ContentBox(){}
	
	public static ContentBox create(){
		var contentBox = ((GameObject)Instantiate (Resources.Load ("Prefabs/UI/ContentBox"))).GetComponent<ContentBox>();
		contentBox.init();
		return contentBox;
	}
	
	public void init(){
		_tf = transform;
	}
	
	public void setText(string message){
		var text = _tf.FindChild("Text").GetComponent<Text>();
		text.text = message;
	}
	
	public void setButton(string label, UnityAction onTap, string color="red"){
		var button = _tf.FindChild("BoxButton").GetComponent<Button>();
		var text = button.transform.FindChild("Text").GetComponent<Text>();
		if (color == "blue") {
			button.GetComponent< Image > ().sprite = UIAssetsManager.getSprite("btnRedB");	// ここで作られるのはリソースの画像なのでここで取得できることを知っている
		}
		text.text = label;
		
		// Each call adds one more listener, so after two setButton calls a tap runs both onTap
		// actions.
		button.onClick.AddListener(() => {
			onTap();
		});
	}
}
