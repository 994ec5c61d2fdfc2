/*
 * Plays one story scenario with a PelnorixPlayer over the StoryViewer prefab. play looks up names
 * for sharing, builds the player settings from the current volumes and host, and starts playback
 * with callbacks that drive the Loading display. The pause and screenshot buttons pause playback
 * and open a modal whose choices either resume or end the story. completePlay runs the caller's
 * callback, disposes the player, restarts the main BGM and destroys the viewer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Pelnorix;
using System.Collections.Generic;
using UnityEngine.Events;

public class StoryViewer : MonoBehaviour {
	
	private Transform _tf;
	private Canvas _canvas;
	private Transform _canvasTF;
	private Button _pauseBtn;
	private UnityAction _onPause;
	private UnityAction _onResume;
	private Button _takeScreenShotBtn;
	private UnityAction _onCompletePlay;
	
	private string _storyName;	// SNSが記事に使う
	private string _greatManName;	// SNSが記事に使う
	
	private Text _debugText;
	private PelnorixPlayer _albertPlayer;
	
	public StoryViewer(){}
	
	public UnityAction onPause{
		set{ _onPause = value; }
	}
	public UnityAction onResume{
		set{ _onResume = value; }
	}
	
	/// <summary>
	/// Both button handlers call pause, which uses _albertPlayer, so the buttons work only after
	/// play has created the player.
	/// </summary>
	void Awake(){
		_tf = transform;
		_canvas = _tf.FindChild ("Canvas").GetComponent<Canvas> ();
		_canvasTF = _canvas.transform;
		
		_pauseBtn  = _canvasTF.FindChild ("PauseButton").GetComponent<Button> ();
		_pauseBtn.onClick.AddListener (() => {
			pause();
			showPauseModal();
		});
		
		_takeScreenShotBtn  = _canvasTF.FindChild ("TakeScreenShotButton").GetComponent<Button> ();
		_takeScreenShotBtn.onClick.AddListener (() => {
			pause();
			// Both buttons stay hidden through the capture and the pause modal; resume() shows
			// them again.
			_pauseBtn.gameObject.SetActive (false);
			_takeScreenShotBtn.gameObject.SetActive (false);
			takeScreenShot((string imgPath) => {
				showPauseModal();
				shareImageToSNS (imgPath);
			});
		});
	}
	
	public static StoryViewer create(){
		var obj = (GameObject)Instantiate(Resources.Load ("Prefabs/Modules/StoryViewer"));
		var storyViewer = obj.GetComponent<StoryViewer>();
		return storyViewer;
	}
	
	public void play(int greatManId, int storyId, UnityAction onCompletePlay){
		Loading.show ();
		Debug.Log ("偉人 : "+greatManId+" の ストーリーID : "+storyId+" を再生");
		
		// アナウンス用に何するか文字列にしておく
		var greatManInfo = MasterDataManager.greatManInfos.Find (m => m.id == greatManId);
		if (greatManInfo != null) {
			_greatManName = greatManInfo.name;
		}
		
		var story = MasterDataManager.storyMaster.Find (s => s.id == storyId);
		if (story != null) {
			_storyName = story.name;
		}
		_onCompletePlay = onCompletePlay;
		
		var host = GameManager.assetBundleHost;	// NOTE リリースバージョン
		if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST) {
			// ゲストならホストを切り替える
			host = GameDefine.getDefaultBundleHost();
		}
		var seVol = SoundEffectManager.volume;
		var bgmVol = BgmManager.volume;
		// NOTE アルベルトではボイスの音量のことをアクションと呼んでいる
		var actionVol = GreatManActionManager.volume;
		var initParam = new Pelnorix.InitParam (host, "story/alsj/", "story/albert_res/", "body001.bin", 100f, 50f, bgmVol, seVol, actionVol);	// NOTE 吹き出し文言サイズ、半径50がおすすめ
		
		// Both ids are zero-padded to four digits: greatManId 12 and storyId 3 give
		// sce_mob_0012_0003.alsj.
		var fileName = "sce_mob_"+string.Format ("{0:0000}", greatManId) + "_" + string.Format ("{0:0000}", storyId) + ".alsj";
		Debug.Log ("シナリオファイル名 : "+fileName+" を再生");
		
		_albertPlayer = PelnorixPlayer.create ();
		// The callbacks that follow are, in order: initialization done, progress, initialization
		// error and playback finished.
		_albertPlayer.play (GameObject.Find("Main Camera").GetComponent<Camera>(), initParam, fileName,
		() => {
			Debug.Log (">>> 初期化完了");
			Loading.hide (null);
			BgmManager.stopBgm ();
		}, (float progress) => {
			// A progress value of 0.42 logs as 42% and is passed unchanged to Loading.
			Debug.Log (">>> 初期化中 "+(int)(progress*100f)+"%");
			Loading.updateProgress (progress);
		}, () => {
			Debug.Log (">>> 初期化エラー");
			var err = new JsonDeserialization.Error ();
			err.messages = new List<string>{ GameTextsAssetManager.getText("error_modal_message_unexpected_with_backtotitle") };
			ErrorModalManager.show (err, GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_ALBERT, null, ErrorModalManager.ErrorType.UNEXPECTED);
		}, () => {
			Debug.Log (">>> 実行終了");
			completePlay ();
		});
	}

	/// <summary>
	/// Steps run in this order: caller's callback, player disposal, looping main BGM restart, then
	/// destruction of this GameObject.
	/// </summary>
	private void completePlay(){
		if (_onCompletePlay != null) {
			_onCompletePlay ();
		}
		_albertPlayer.dispose ();
		_albertPlayer = null;
		BgmManager.play (GameDefine.BGM_FILE_NAME.main, true);
		Destroy (gameObject);
	}

	private void pause(){
		if(_onPause != null){
			_onPause();
		}
		_albertPlayer.pause ();
	}

	/// <summary>
	/// Does not resume the player itself; the resume choice in showPauseModal calls
	/// _albertPlayer.resume before calling this.
	/// </summary>
	private void resume(){
		if(!_pauseBtn.gameObject.activeSelf){
			_pauseBtn.gameObject.SetActive(true);
		}
		if(!_takeScreenShotBtn.gameObject.activeSelf){
			_takeScreenShotBtn.gameObject.SetActive(true);
		}
		if(_onResume != null){
			_onResume();
		}
	}
	
	private void showPauseModal(){
		// InertFilter covers the story canvas behind the modal. Only the resume choice hides it;
		// the end choice does not.
		InertFilter.show (_canvas, false);
		var modal = Modal.create (_canvas);
		modal.setHeaderText (GameTextsAssetManager.getText("scene_story_modal_pause_header"));
		modal.addTextContent (GameTextsAssetManager.getText("scene_story_modal_pause_content"), GameDefine.Color.Main, TextAnchor.MiddleLeft);
		modal.addButton (GameTextsAssetManager.getText("scene_story_modal_pause_btn_ok"), () => {
			// These actions run only after the modal finishes closing, so neither ending nor
			// resuming happens while the modal is still shown.
			modal.onCompleteClose.Add (() => {
				completePlay ();
			});
			modal.close (0f);
		}, Modal.ButtonColor.BLUE);
		modal.addButton (GameTextsAssetManager.getText("scene_story_modal_pause_btn_ng"), () => {
			modal.onCompleteClose.Add (() => {
				InertFilter.hide ();
				_albertPlayer.resume ();
				resume();
			});
			modal.close (0f);
		}, Modal.ButtonColor.RED);
		modal.open (false);
	}

	private void takeScreenShot(UnityAction<string> onComplete){
		var captureScreen = CaptureScreen.create ();
		captureScreen.capture ("twitterScreenShot.png", (string imgPath) => {
			Debug.Log ("キャプチャ成功 : " + imgPath);
			onComplete(imgPath);
		}, () => {
			Debug.Log ("キャプチャ失敗");
			// Without a screenshot, the pause modal still lets the player resume or quit.
			showPauseModal();
		});
	}

	private void shareImageToSNS(string imgPath){
		// Sharing runs only on Android and iOS; on other platforms the screenshot is taken and the
		// pause modal shown, but nothing is shared.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {	
			var announce = GameTextsAssetManager.getText ("screenshot_share_text");
			// The share text's {GREATMAN_NAME} and {STORY_NAME} placeholders are filled with the
			// names found in play.
			announce = announce.Replace ("{GREATMAN_NAME}", _greatManName);
			announce = announce.Replace ("{STORY_NAME}", _storyName);
			SocialConnector.Share (announce, string.Empty, imgPath);
		}
	}
}
