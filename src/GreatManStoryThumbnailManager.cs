/*
 * Keeps one sprite list per numeric id in a shared static registry and looks thumbnails up by id
 * and sprite name. A default sprite stands in whenever the list or the name is missing. setAssets
 * fills the registry and also loads the default, empty and key sprites from Resources. Until it
 * has run once, getEmpty and getKeyIcon return null, and so does the fallback in getThumbnail.
 */
using UnityEngine;
using System.Collections.Generic;

public class GreatManStoryThumbnailManager : MonoBehaviour {
	public class GreatManStoryThumbnail{
		public int id;
		public List<Sprite> sprites;
	}
	private static List<GreatManStoryThumbnail> _thumbnailLists = new List<GreatManStoryThumbnail>();

	private static Sprite _default;
	private static Sprite _empty;
	private static Sprite _key;

	public static void setAssets( int greatManId, Object[] objects ){
		GreatManStoryThumbnail list = _thumbnailLists.Find ( delegate ( GreatManStoryThumbnail g ){
			return g.id == greatManId;
		});
		// Calling again with the same id replaces that id's list rather than merging into it, so
		// the registry holds at most one entry per id.
		if( list != null ){
			_thumbnailLists.Remove( list );
		}

		list = new GreatManStoryThumbnail();
		list.id = greatManId;
		list.sprites = new List<Sprite> ();

		foreach( Object obj in objects ) {
			if (obj.GetType () == typeof(Sprite)){
				Debug.Log( "偉人ストーリーアイコン : " + obj.name );
				list.sprites.Add( (Sprite)obj );
			}
		}
		_thumbnailLists.Add ( list );

		if( _default == null ){
			_default = Resources.Load<Sprite>( "Default/greatman/storythumbnail/default" );
		}
		if( _empty == null ){
			_empty = Resources.Load<Sprite>( "Default/greatman/storythumbnail/empty" );
		}
		if( _key == null ){
			_key = Resources.Load<Sprite>( "Default/greatman/storythumbnail/key" );
		}
	}

	public static Sprite getEmpty(){
		return _empty;
	}

	public static Sprite getKeyIcon(){
		return _key;
	}

	public static Sprite getThumbnail( int greatManId, string code ){
		if( _thumbnailLists == null ) {
			return _default;
		}
		
		GreatManStoryThumbnail list = _thumbnailLists.Find( delegate( GreatManStoryThumbnail l ){
			return l.id == greatManId;
		});
		if( list == null ){
			Debug.Log( "偉人 " + greatManId + " のストーリーサムネイルリストが存在しません。");
			return _default;
		}

		List<Sprite> sprites = list.sprites;
		if( sprites == null ){
			Debug.Log( "偉人 " + greatManId + " のストーリーサムネイルSpriteリストが存在しません。");
			return _default;
		}

		// The sprite's asset name must equal code exactly, and the first match in list order wins.
		Sprite s = sprites.Find ( delegate ( Sprite sprite ){
			return sprite.name == code;
		});

		if( s == null ) {
			Debug.Log( "偉人 " + greatManId + " のストーリーサムネイル " + code + " が存在しません。");
			return _default;
		}
		
		return s;
	}
}
