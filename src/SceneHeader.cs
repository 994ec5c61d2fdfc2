/*
 * Keeps the most recently awakened header as a static instance, so setTitle can set its Title text
 * from anywhere. With no header present, setTitle does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneHeader : MonoBehaviour {
	public static SceneHeader _instance;
	private Text _title;
	
	public SceneHeader(){}
	
	public Text title {
		get{ return _title; }
	}

	void Awake(){
		if(_instance == null){
			_instance = this;
		}else{
			Destroy(_instance);
			_instance = null;
			_instance = this;
		}
		_title = transform.FindChild ("Title").GetComponent<Text> ();	
	}

	public static void setTitle(string str)
	{
		if(_instance == null){return;}
		_instance.title.text = str;
	}
} 
