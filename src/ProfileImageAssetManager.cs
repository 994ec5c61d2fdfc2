/*
 * Keeps a static list of profile sprites named "ch" followed by an id, filtered against the master
 * data when it is loaded. It returns a sprite by id or a random one, and falls back to a default
 * sprite from Resources in every failure case.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileImageAssetManager : MonoBehaviour {
	
	private static List<Sprite> _sprites;
	
	private static Sprite _default;
	
	// --初期化完了判定--/
	private bool _isDone = false;
	public bool isDone {
		get {
			return _isDone;
		}
	}
	private string _error;
	public string error {
		get {
			return _error;
		}
	}
	
	public static void setAssets(UnityEngine.Object[] objects) {
		
		_sprites = new List<Sprite>();
		if ( _default == null ) _default = Resources.Load<Sprite>("Default/greatman/profile/default");
		if ( objects == null ) {
			Debug.Log ("アセットバンドルが無いか中身が空です");
			return;
		}
		List<JsonDeserialization.GreatManInfo> greatManInfos = MasterDataManager.greatManInfos;
		foreach ( Object o in objects ) {
			// Every object's name must be "ch" followed by digits, or int.Parse throws; this parse
			// runs before the Sprite type check, so it applies to non-sprites too.
			int id = int.Parse(o.name.Replace("ch", string.Empty));
			if ( o.GetType() == typeof(Sprite) ) {
				
				// When master data is loaded, only sprites whose id appears in it are kept; with
				// no master data, every sprite is kept.
				if ( greatManInfos != null ) {
					int index =  greatManInfos.FindIndex(info => info.id == id);
					if ( index > -1 ) {
						_sprites.Add((Sprite)o);
					}
				} else {
					_sprites.Add((Sprite)o);
				}
				
				
			}
		}
	}
	
	public static Sprite getSprite(int greatManId) {
		if ( _sprites == null ) {
			Debug.Log("偉人プロフィールアセットが存在しません");
			if ( _default == null ) _default = Resources.Load<Sprite>("Default/greatman/profile/default");
			return _default;
		}
		
		Sprite sprite = null;
		if ( greatManId > 0 ) {
			// The id is zero-padded to four digits, so 7 looks up "ch0007".
			sprite = _sprites.Find(s => s.name == "ch" + string.Format("{0:0000}", greatManId));
		} else {
			Debug.Log("予期しない偉人IDが指定されています");
			return _default;
		}

		if ( sprite == null ) {
			Debug.Log("偉人 " + greatManId + " のプロフィール画像が存在しません");
			return _default;
		}
		return sprite;
	}
	
	public static Sprite getSpriteRandom() {
		if ( _sprites == null ) {
			return _default;
		}
		if ( _sprites.Count < 1 ) {
			return _default;
		}
		// The upper bound is exclusive, so the index falls in 0 to Count − 1.
		int rand = Random.Range(0, _sprites.Count);
		Sprite sprite = _sprites[rand];
		if ( sprite == null ) {
			return _default;
		}

		return sprite;
	}
	
}
