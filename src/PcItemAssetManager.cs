/*
 * Holds a static list of item sprites from a loaded object array and looks them up by generated
 * name, falling back to a default sprite when the assets are missing, the type is not positive, or
 * no sprite matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class PcItemAssetManager : MonoBehaviour {

	public static List<Sprite> _sprites = null;

	private static Sprite _default;

	// --初期化完了判定--/
	private bool _isInitDone = false;
	public bool isInitDone {
		get {
			return _isInitDone;
		}
	}
	private string _error = string.Empty;
	public string error {
		get {
			return _error;
		}
	}
	
	public static void setAssets(UnityEngine.Object[] objects) {
		
		// Each call replaces the list, and only objects whose runtime type is exactly Sprite are
		// kept.
		_sprites = new List<Sprite>();
		foreach ( Object o in objects ) {
			if ( o.GetType() == typeof(Sprite) ) {
				Debug.Log("PCアイテム : " + o.name);
				_sprites.Add((Sprite)o);
			}
		}
		
		if ( _default == null ) _default = Resources.Load<Sprite>("Default/pcitem/default");
	}

	public static Sprite getSprite(int pcItemType ,int id) {
		Sprite sprite = null;
		string spriteName = string.Empty;
		if ( _sprites == null ) {
			Debug.Log("PCアイテムアセットが存在しません");
			return _default;
		}

		if ( pcItemType <= 0  ) {
			Debug.Log("予期しないアイテムIDが指定されています");
			return _default;
		}

		Debug.Log(pcItemType);

		// For example, type 3 with id 0 gives "pc_item_3", and type 3 with id 12 gives
		// "pc_item_3_12"; an id of zero or less leaves out the suffix.
		spriteName = "pc_item_" + pcItemType;
		if ( id > 0 ) {
			spriteName = spriteName + "_" + id;
		}

		Debug.Log("PCアイテム : " + spriteName);
		sprite = _sprites.Find(s => s.name == spriteName);
		
		if ( sprite == null ) {
			Debug.Log("PCアイテム画像 : " + spriteName + " が存在しません");
			return _default;
		}
		return sprite;
	}
}
