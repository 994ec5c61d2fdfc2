/*
 * Runs the splash screen: it fades two logos in turn while other work runs alongside. That work
 * loads master data and asset resources, sets up the sound managers with the saved volumes,
 * re-registers push notifications, and reads cached user data and the title background. Each side
 * task raises its own flag when it finishes. loadDefaultAssets finishes its own loading, then
 * waits for all four flags, and finally loads the Title scene asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;


public class SplashSceneController : SceneController {

	private Image _lanvetroLogo;
	private Image _live2dLogo;

	/// <summary>
	/// Completion flags set from callbacks. loadDefaultAssets polls them every frame, so a task
	/// that never calls back keeps the splash on screen.
	/// </summary>
	private bool _isDoneAnime = false;
	private bool _isDoneSendToken = false;
	private bool _isDoneGetUserInfo = false;
	private bool _isLoadDoneBackgroundImage = false;

	protected override void Awake()
	{
		base.Awake();

		_lanvetroLogo = canvasTF.FindChild("LanvetroLogo").GetComponent<Image>();
		_live2dLogo = canvasTF.FindChild("Live2dLogo").GetComponent<Image>();
	}
	//-------------------------------------------------------------------
	//初期化
	//-------------------------------------------------------------------
	protected override void Start () {
		base.Start();

		Application.targetFrameRate = 30;

		StartCoroutine(playLogoAnime());
		
		//C2DMと通信して、登録IDを取得
		sendDeviceToken();

		//ユーザーデータ
		getUserInfo();

		//タイトル背景のロード
		loadTitleBackgroundImage();

		UnityAction onDone = () => {
			SceneManager.LoadSceneAsync("Title");
		};

		StartCoroutine(loadDefaultAssets(onDone));
	}

	/// <summary>
	/// If each fade lasts its given time, the whole sequence takes 0.5 + 0.5 + 1 + 0.5 + 0.5 + 1 +
	/// 0.5 + 0.5 = 5 seconds, plus a few frames.
	/// </summary>
	IEnumerator playLogoAnime(){

		yield return new WaitForSeconds(0.5f);

		bool isDone = false;

		ImageFader lanvetroLogoFader = _lanvetroLogo.GetComponent<ImageFader>();
		ImageFader live2dLogoFader = _live2dLogo.GetComponent<ImageFader>();

		lanvetroLogoFader.fade(ImageFader.TYPE.IN, 0.5f, () => {
			isDone = true;
		});

		while (!isDone){
			yield return null;
		}

		yield return new WaitForSeconds(1f);

		isDone = false;

		lanvetroLogoFader.fade(ImageFader.TYPE.OUT, 0.5f, () => {
			isDone = true;
		});

		while (!isDone){
			yield return null;
		}

		yield return null;

		isDone = false;

		live2dLogoFader.fade(ImageFader.TYPE.IN, 0.5f, () => {
			isDone = true;
		});

		while (!isDone){
			yield return null;
		}

		yield return new WaitForSeconds(1f);
		
		isDone = false;

		live2dLogoFader.fade(ImageFader.TYPE.OUT, 0.5f, () => {
			isDone = true;
		});

		while (!isDone){
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		_isDoneAnime = true;
	}

	IEnumerator loadDefaultAssets(UnityAction onDone){

		MasterDataManager mdm = MasterDataManager.load();

		while (!mdm.isDone){
			yield return null;
		}

		// On a master data error, the loader object is destroyed and this run ends. The modal's
		// retry starts a new run of this coroutine with the same onDone.
		if (mdm.error != null){
			Debug.Log("マスター取得エラー");
			ErrorModalManager.show(mdm.error.errors, mdm.error.core.status, () => {
				StopCoroutine(loadDefaultAssets(onDone));
				StartCoroutine(loadDefaultAssets(onDone));
			}, ErrorModalManager.ErrorType.UNEXPECTED_ONLY_RETRY);
			Destroy(mdm.gameObject);
			yield break;
		}

		Destroy(mdm.gameObject);

		GameManager.assetBundleHost = GameDefine.getDefaultBundleHost();
		ResourcesManager resourcesManager = ResourcesManager.create();
		
		resourcesManager.loadAssets();

		while (!resourcesManager.isLoadDone){
			yield return null;
		}
		yield return null;

		// The sound managers are initialised before setCurrentSetting, which sets their volumes.
		SoundEffectManager.init();
		BgmManager.init();
		GreatManActionManager.init ();

		//キャッシュ済みのBGM等の設定情報をロード
		yield return StartCoroutine(setCurrentSetting());

		while(!_isDoneAnime){
			yield return null;
		}

		while(!_isDoneSendToken){
			yield return null;
		}

		while(!_isDoneGetUserInfo){
			yield return null;
		}

		while(!_isLoadDoneBackgroundImage){
			yield return null;
		}

		if (onDone != null){
			onDone();
		}
	}

	/**
	 * キャッシュに保存された情報を現在の状態にセットする
	 */
	IEnumerator setCurrentSetting(){
		SaveData.Settings settings = null;
		Debug.Log ("設定情報読み込み開始");
		// Missing or unreadable settings fall back to a new Settings, so each volume gets a value
		// and the wait loop below ends.
		SaveData.SaveDataManager.load<SaveData.Settings>("settings", (objects) => {
			if (objects == null){
				settings = new SaveData.Settings();
			}else{
				settings = (SaveData.Settings)objects;
			}
		}, () => {
			settings = new SaveData.Settings();
		});

		while (settings == null) {
			yield return null;
		}

		SoundEffectManager.setVolume(settings.se_volume);
		BgmManager.setVolume(settings.bgm_volume);
		GreatManActionManager.setVolume(settings.voice_volume);
		Debug.Log ("設定完了");
	}

	/// <summary>
	/// Sorts in ascending sort_order. For example, a = 3 and b = 5 returns -1, so a comes first;
	/// equal values return 0.
	/// </summary>
	int compareBySortOrder(JsonDeserialization.GreatManInfo a, JsonDeserialization.GreatManInfo b){
		if(a.sort_order > b.sort_order ) return  1;
        if(a.sort_order < b.sort_order ) return -1;
                       return  0;
	}

	/**
	 * デバイストークンを再送信
	 */
	void sendDeviceToken(){

		Debug.Log("デバイストークン再取得");
		
		SaveData.UserData userData = null;

		// Only iOS and Android register a device token; on any other platform this task is marked
		// done at once.
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android){
			_isDoneSendToken = true;
			return;
		}

		SaveData.SaveDataManager.load<SaveData.UserData>("user_data", (obj) => {
			if (obj != null){
				userData = (SaveData.UserData)obj;
				
				string userApiCode = userData.api_code;
				
				//API_CODEが保存されていた場合は、再取得
				if (!string.IsNullOrEmpty(userApiCode)){
					// A saved api_code is made global before registering, and the flag is raised
					// only when register calls back. Every other path raises the flag immediately.
					GameManager.gameManager.apiCode = userApiCode;

					NotificationRegister notificationRegister = NotificationRegister.create();
					
					notificationRegister.register(() => {
						_isDoneSendToken = true;
					});
				}else{
					_isDoneSendToken = true;
				}
			}else{
				_isDoneSendToken = true;
			}
		}, () => {
			_isDoneSendToken = true;
		});
	}

	/**
	 * ユーザー情報を保持して置く
	 */
	void getUserInfo() {
		// Every path raises the flag, including a failed load. The saved code is copied to
		// GameManager.gameManager.code only when user data exists.
		SaveData.UserData userData = null;

		SaveData.SaveDataManager.load<SaveData.UserData>("user_data", (obj) => {
			if (obj == null){
				_isDoneGetUserInfo = true;
			}else{
				userData = (SaveData.UserData)obj;
				
				string userCode = userData.code;
				
				//codeをグローバルに設定しておく
				GameManager.gameManager.code = userCode;
				_isDoneGetUserInfo = true;
			}
		}, () => {
			_isDoneGetUserInfo = true;
		});
	}

	//背景用のオブジェクトをロードしておく
	void loadTitleBackgroundImage() {
		TitleBackgroundManager titleBackgroundManager = TitleBackgroundManager.create();

		titleBackgroundManager.loadImage(() => {
			_isLoadDoneBackgroundImage = true;
		});
	}
}
