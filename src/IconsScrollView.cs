/*
 * Spawns a scroll view from a prefab and parents icon objects under its Viewport/Content child.
 * create runs init, which caches that child; addIcon and clearIcons both need it.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconsScrollView : MonoBehaviour {
	private Transform _storyIconsScrollViewContentTF;
	private int _iconNum;

	public static IconsScrollView create(){
		GameObject panelObj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/StoryIconsScrollView") );
		IconsScrollView view = panelObj.GetComponent<IconsScrollView>();
		view.init ();
		return view;
	}

	public void init(){
		_iconNum = 0;
		Transform content = transform.FindChild( "Viewport/Content" );
		_storyIconsScrollViewContentTF = content.transform;
	}

	public void setHeight( float height ){
		GetComponent<LayoutElement>().preferredHeight = height;
	}

	public void addIcon( GameObject icon ){
		Transform iconTF = icon.transform;
		iconTF.SetParent( _storyIconsScrollViewContentTF );
		iconTF.localScale = Vector3.one;
		// Scale and position are reset after reparenting, so the icon does not keep its old size
		// or offset.
		iconTF.localPosition = Vector3.zero;
		_iconNum ++;
	}

	public void clearIcons(){
		foreach ( Transform child in _storyIconsScrollViewContentTF ) {
			Destroy( child.gameObject );
		}
	}
}
