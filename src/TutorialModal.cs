/*
 * Shows a tutorial page in a modal with an embedded web view, and can limit it to the first visit
 * per category. showFirst records the visit, in local guest save data or through the
 * user/add_tutorial API for signed-in users, and opens the modal only if that step succeeds; every
 * other path calls onDone directly. create builds the modal, opens the web view once the modal has
 * opened, and closes both from the close button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using JsonDeserialization;

public class TutorialModal : MonoBehaviour {

	public static void showFirst( Canvas canvas, GameDefine.TUTORIAL_CATEGORY category, UnityAction onDone = null ) {
		// ゲストの場合
		if(GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST) {
			SaveData.SaveDataManager.load<SaveData.Guest>( 
				"guest_user_data",
				( obj ) => {
					SaveData.Guest guestUser = null;
					// With no guest save yet, nothing is shown.
					if(obj == null) {
						if(onDone != null) onDone();
					} else {
						guestUser = (SaveData.Guest)obj;
						// A 0 flag at the category index means unread; it is set to 1 and saved
						// before showing, so a failed save skips the tutorial.
						if(guestUser.read_tutorial_flugs[(int)category] == 0) {
							guestUser.read_tutorial_flugs[(int)category] = 1;
							SaveData.SaveDataManager.save( 
								guestUser,
								"guest_user_data",
								() => {
									Modal modal = TutorialModal.create(canvas, category);
									// onDone runs when the modal finishes closing.
									modal.onCompleteClose.Add( onDone );
								},
								() => { if(onDone != null) onDone(); }
							);
						} else {
							if(onDone != null) onDone();
						}
					}
				},
				() => { if(onDone != null) onDone(); }
			);
			// Guests never reach the API request below.
			return;
		} 

		// ユーザ登録済みなら
		string url = "user/add_tutorial";
		Dictionary<object,object> param = new Dictionary<object, object>();
		param.Add( "api_code", GameManager.gameManager.apiCode );
		param.Add( "category", (int)category );

		ApiAccessor.request(
			url,
			param,
			( results ) => {
				// Only a success status opens the modal; any other status logs the first error
				// message and calls onDone.
				if(results.core.status == GameDefine.API_STATUS_CODE_SUCCESS) {
					Modal modal = TutorialModal.create(canvas, category);
					modal.onCompleteClose.Add( onDone );
				} else {
					Debug.Log( results.errors.messages[0] );
					if(onDone != null) {
						onDone();
					}
				}
			},
			( results ) => {
				Debug.Log( results.errors.messages[0] );
				if(onDone != null) {
					onDone();
				}
			},
			ApiAccessor.TYPE.POST,
			true
		);
		return;
	}

	public static Modal show( Canvas canvas, GameDefine.TUTORIAL_CATEGORY category ) {
		Modal modal = TutorialModal.create( canvas, category );
		return modal;
	}

	public static Modal create( Canvas canvas, GameDefine.TUTORIAL_CATEGORY category ) {
		InertFilter.show(canvas);

		var modal = Modal.create(canvas);

		modal.setHeaderText( GameTextsAssetManager.getText("tutorial_modal_header") );

		var webViewContent = new GameObject("WebViewContent").AddComponent<LayoutElement>();

		webViewContent.preferredWidth = 520f;
		webViewContent.preferredHeight = 690f;

		modal.addContent( webViewContent.gameObject );

		WebView webView = null;

		// The web view is opened only after the modal's open finishes, and is then inset by fixed
		// margins.
		modal.onCompleteOpen = () => {
			// 初回最初に開いたときにwebviewを開く
			string url = getUrl( category );
			webView = WebView.open( url, string.Empty, canvas, ()=>{}, null );

			webView.setViewMargins( 50, 200, 50, 240 );
			webView.hideUI();
		};

		modal.addButton( 
			GameTextsAssetManager.getText("tutorial_modal_btn_close"),
			() => {
				modal.onCompleteClose.Add(
					() => {
						InertFilter.hide();
					}
				);
				// The web view is closed before modal.close(0.5f) starts.
				WebView.close();
				modal.close(0.5f);
			},
			Modal.ButtonColor.RED
			
		);
		modal.open(false);

		return modal;
	}

	private static string getUrl( GameDefine.TUTORIAL_CATEGORY category ) {
		// Stays empty for any category without a case below.
		string url = string.Empty;
		switch(category) {
		case GameDefine.TUTORIAL_CATEGORY.CALENDAR:
			url = GameTextsAssetManager.getUrl("tutorial_calendar");
			break;
		case GameDefine.TUTORIAL_CATEGORY.GREATMAN:
			url = GameTextsAssetManager.getUrl("tutorial_greatman");
			break;
		case GameDefine.TUTORIAL_CATEGORY.GUILD:
			url = GameTextsAssetManager.getUrl("tutorial_guild");
			break;
		case GameDefine.TUTORIAL_CATEGORY.TRADE:
			url = GameTextsAssetManager.getUrl("tutorial_trade");
			break;
		}
		return url;
	}

}
