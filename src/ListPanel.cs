/*
 * Builds a vertical list panel whose preferred height tracks the content added to it. When the
 * panel is empty, init seeds the height from the layout group's padding, and addContent then adds
 * each child's height plus spacing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListPanel : MonoBehaviour {
	private LayoutElement _le;
	private VerticalLayoutGroup _vlg;

	public static ListPanel create(){
		GameObject panelObj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/ListPanel") );
		ListPanel panel = panelObj.GetComponent<ListPanel>();
		panel.init();
		return panel;
	}

	public void init() {
		_le = GetComponent<LayoutElement>();
		_vlg = GetComponent<VerticalLayoutGroup>();
		if( transform.childCount == 0 ){
			// With a top and a bottom padding of 10 each, an empty panel starts at a preferred
			// height of 20.
			_le.preferredHeight = _vlg.padding.top + _vlg.padding.bottom;
		}
	}

	public void addContent( GameObject content ){
		Transform contentTF = content.transform;
		LayoutElement le = content.GetComponent<LayoutElement>();

		contentTF.SetParent( transform );
		contentTF.localScale = Vector3.one;
		contentTF.localPosition = Vector3.zero;

		// Height is tallied by hand, one spacing between each two children, so a child without a
		// LayoutElement throws here.
		_le.preferredHeight += le.preferredHeight + (transform.childCount > 1 ? _vlg.spacing : 0);
	}
}
