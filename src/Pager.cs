/*
 * Builds a pager from a prefab with left and right buttons and a text label; init wires each
 * button to call its current handler and play a push sound. setContents sets both handlers at
 * once, and a null handler also disables its button. The onClick setters change a handler without
 * touching whether its button can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Pager : MonoBehaviour {
	public enum Side {
		LEFT,
		RIGHT,
	}
	private Button _leftBtn;
	private UnityAction _onClickLeftBtn;
	public UnityAction onClickLeftBtn { set{ _onClickLeftBtn = value; }}
	private Button _rightBtn;
	private UnityAction _onClickRightBtn;
	public UnityAction onClickRightBtn { set{ _onClickRightBtn = value; }}
	private Text _pagerText;

	public static Pager create(){
		GameObject panelObj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/Pager") );
		Pager panel = panelObj.GetComponent<Pager>();
		panel.init();
		return panel;
	}

	public void init(){
		Transform _tf = transform;

		_leftBtn = _tf.FindChild( "LeftButton" ).GetComponent<Button>();
		_leftBtn.onClick.AddListener( delegate() {
			// Handlers are read at click time, so replacing one later takes effect without
			// rewiring. The sound plays even when no handler is set.
			if( _onClickLeftBtn != null ) _onClickLeftBtn();
			SoundEffectManager.play( GameDefine.SE_FILE_NAME.push );
		});

		_rightBtn = _tf.FindChild( "RightButton" ).GetComponent<Button>();
		_rightBtn.onClick.AddListener( delegate() {
			if( _onClickRightBtn != null ) _onClickRightBtn();
			SoundEffectManager.play( GameDefine.SE_FILE_NAME.push );
		});

		_pagerText = _tf.FindChild( "Text" ).GetComponent<Text>();
	}

	/// <summary>
	/// Only the named side changes, and the other button keeps its state.
	/// </summary>
	public void setButtonInterractable( Side side, bool interactable ){
		if( side == Side.LEFT ){
			_leftBtn.interactable = interactable;
		}
		if( side == Side.RIGHT ){
			_rightBtn.interactable = interactable;
		}
	}

	public void setContents( UnityAction onClickLeftBtn, UnityAction onClickRightBtn ){
		if( onClickLeftBtn != null ){
			_leftBtn.interactable = true;
			_onClickLeftBtn = onClickLeftBtn;
		}else{
			_leftBtn.interactable = false;
			_onClickLeftBtn = null;
		}
		if( onClickRightBtn != null ){
			_rightBtn.interactable = true;
			_onClickRightBtn = onClickRightBtn;
		}else{
			_rightBtn.interactable = false;
			_onClickRightBtn = null;
		}
	}

	public void setText ( string text ){
		_pagerText.text = text;
	}
}
