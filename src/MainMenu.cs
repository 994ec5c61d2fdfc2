/*
 * Drives a bar of scene buttons. It collects every MainMenuButton child, disables the one whose id
 * matches the active scene and sets it to "on", and routes the other buttons' clicks to a scene
 * load. The load closes the web view first when leaving the Announce scene. For logins other than
 * guest, the load goes ahead only after versions/valid answers "ok".
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour {
	private string _loadSceneName = string.Empty;
	private List<MainMenuButton> _menuBtns;
	private Canvas _canvas;
	private BadgeManager _badgeManager;

	public Canvas canvas { set { _canvas = value; }}

	void Awake () {
		_menuBtns = new List<MainMenuButton>( transform.GetComponentsInChildren<MainMenuButton>() );
		_badgeManager = gameObject.AddComponent<BadgeManager>();
	}

	void Start(){
		string currentSceneId = SceneManager.GetActiveScene().name;
		foreach( MainMenuButton menuBtn in _menuBtns ){
			if( menuBtn.id == currentSceneId ){
				menuBtn.setInteractable( false );
				menuBtn.setButtonState( "on" );
			}else{
				menuBtn.onClick = onClickMenuBtn;
			}
		}
	}

	void onClickMenuBtn ( string sceneId ){
		// The target is kept in a field, so the deferred load and the retry from the error modal
		// both read it.
		_loadSceneName = sceneId;

		Scene scene = SceneManager.GetActiveScene();
		if( scene.name == "Announce" ){
			WebViewManager wvm = GameObject.Find( "WebViewManager" ).GetComponent<WebViewManager>();
			wvm.close( delegate () {
				loadScene();
			});
		}else{
			loadScene();
		}
	}

	private void loadScene () {
		if( GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST ){
			SceneManager.LoadScene( _loadSceneName );
		}else{
			Dictionary<object, object> parameters = new Dictionary<object, object>();
			// A success result other than "ok" leaves the scene unchanged. An API error shows a
			// modal whose callback calls loadScene again, repeating the same check.
			ApiAccessor.request(
				"versions/valid",
				parameters,
				delegate (JsonDeserialization.Results results ){
					if( results.success.result == "ok" ){
						SceneManager.LoadScene( _loadSceneName );
					}
				},
				delegate (JsonDeserialization.Results results ){
					ErrorModalManager.show(
						results.errors,
						results.core.status,
						delegate (){
							loadScene();
						},
						ErrorModalManager.ErrorType.API
					);
				},
				ApiAccessor.TYPE.POST,
				true
			);
		}
	}

	public void setNewArrivalBadge () {
		if( _menuBtns == null ) return;

		_badgeManager.getBadgeStatus( delegate( JsonDeserialization.BadgeStatus badgeStatus ) {
			if( badgeStatus.information_num > 0 ){
				// Both badge branches expect a child button whose id matches, Announce or Trade.
				MainMenuButton btn = _menuBtns.Find( delegate( MainMenuButton b){
					return b.id == "Announce";
				});

				createBadge( btn, badgeStatus.information_num );
			}
			if( badgeStatus.exchange_num > 0 ){
				MainMenuButton btn = _menuBtns.Find( delegate( MainMenuButton b){
					return b.id == "Trade";
				});

				createBadge( btn, badgeStatus.exchange_num );
			}
		});
	}

	private void createBadge ( MainMenuButton btn, int num ) {
		GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/UI/Badge") );
		Transform tf = obj.transform;
		tf.SetParent( btn.transform );
		RectTransform rt = obj.GetComponent<RectTransform>();
		// Places the badge 12 units right of and 12 units below its anchor on the button.
		rt.anchoredPosition = new Vector2( 12, -12 );
		tf.localScale = Vector3.one;
		
		Text text = obj.GetComponentInChildren<Text>();
		text.text = num.ToString();
	}

	public void setAllBtnInteractable( bool interactable ){
		foreach( MainMenuButton menuBtn in _menuBtns ){
			// Enabling restores the Start state: the current scene's button stays disabled and
			// "on". Disabling sets every button "off", the current one included.
			if( interactable == true ){
				if( SceneManager.GetActiveScene().name == menuBtn.id ){
					menuBtn.setInteractable( false );
					menuBtn.setButtonState( "on" );
					continue;
				}
			}
			menuBtn.setButtonState( "off" );
			menuBtn.setInteractable( interactable );
		}
	}
}
