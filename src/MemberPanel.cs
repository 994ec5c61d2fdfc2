/*
 * Builds a member row from a prefab with an icon, a name and a support button that init makes from
 * a separate prefab. setContent fills the row from member data, taking the icon by greatman_id.
 * changeState sets the button's label and whether it can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MemberPanel : MonoBehaviour {
	private Transform _tf;
	private Image _memberIconImage;
	private Text _memberNameText;
	private Button _supportBtn;
	private UnityAction _onClickSupportBtn;
	public UnityAction onClickSupportBtn { set{ _onClickSupportBtn = value; } }

	public static MemberPanel create(){
		GameObject panelObj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/MemberPanel") );
		MemberPanel panel = panelObj.GetComponent<MemberPanel>();
		panel.init();
		return panel;
	}

	public void init(){
		_tf = transform;
		_memberIconImage = _tf.FindChild( "UserIcon" ).GetComponent<Image>();
		_memberNameText = _tf.FindChild( "UserName" ).GetComponent<Text>();

		GameObject btnObj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/ButtonBlueS") );
		Transform btnTF = btnObj.transform;
		_supportBtn = btnObj.GetComponent<Button>();
		_supportBtn.onClick.AddListener ( delegate() {
			// The handler is read at click time, so it can be set after init; if none is set, a
			// press does nothing.
			if( _onClickSupportBtn != null ) _onClickSupportBtn();
		});
		btnTF.SetParent( _tf );
		btnTF.localScale = Vector3.one;
	}

	public void setContent ( JsonDeserialization.Member member ){
		_memberNameText.text = member.name;
		Debug.Log( "お気に入り偉人画像を設定 : " + member.greatman_id );
		_memberIconImage.sprite = GreatManIconAssetsManager.getSprite( member.greatman_id );

		bool isSupport = false;
		// An empty supported_date enables the button with the support label; any other value shows
		// the supported label and disables the button.
		if( member.supported_date == string.Empty ){
			isSupport = true;
		}

		changeState( isSupport );
	}

	public void changeState( bool isSupport ){
		if( isSupport == true ){
			_supportBtn.GetComponentInChildren<Text>().text = GameTextsAssetManager.getText( "scene_guild_btn_support" );
		}else{
			_supportBtn.GetComponentInChildren<Text>().text = GameTextsAssetManager.getText( "scene_guild_btn_supported" );
		}
		_supportBtn.interactable = isSupport;
	}
}
