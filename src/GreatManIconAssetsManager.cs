/*
 * Keeps one shared list of icon sprites taken from a loaded object array and maps a numeric id to
 * one of them by name. When the list is missing, the id is negative or no name matches, a default
 * sprite loaded from Resources is returned instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class GreatManIconAssetsManager : MonoBehaviour
{
	public static List<Sprite> _sprites = null;
	public static Sprite _default;
	private bool _isInitDone = false;
	private string _error = string.Empty;
	public bool isInitDone { get { return _isInitDone; }}
	public string error { get { return _error; }}
	
	public static void setAssets( Object[] objects ){
		// Each call starts a fresh list, so sprites from an earlier call are dropped. A null array
		// still leaves an empty, non-null list, so later lookups fall back to the default.
		_sprites = new List<Sprite>();
		if( _default == null ){
			_default = Resources.Load<Sprite>( "Default/greatman/icon/default" );
		}

		if( objects == null ){
			Debug.Log( "アセットバンドルが無いか中身が空です" );
			return;
		}
		
		foreach( Object obj in objects ){
			if (obj.GetType () == typeof(Sprite)){
				Debug.Log( obj.name );
				_sprites.Add( (Sprite)obj );
			}
		}
	}
	
	public static Sprite getSprite( int id ){
		if( _sprites == null ) {
			Debug.Log( "偉人アイコンアセットが存在しません" );
			if( _default == null ){
				_default = Resources.Load<Sprite>( "Default/greatman/icon/default" );
			}
			return _default;
		}

		Sprite s = null;
		string spriteName = string.Empty;

		if( id < 0 ){
			Debug.Log( "予期しない偉人IDが指定されています" );
			return _default;
		}

		// Pads to at least four digits: id 7 gives "ch0007", and id 12345 gives "ch12345".
		spriteName = "ch" + string.Format("{0:0000}", id);

		s = _sprites.Find( delegate( Sprite sprite ){
			return sprite.name == spriteName;
		});
		
		Debug.Log( "GreatManIcon : " + spriteName );

		if( s == null ) {
			Debug.Log( "偉人アイコンアセット素材 " + spriteName + " がありません");
			return _default;
		}
		
		return s;
	}
}
