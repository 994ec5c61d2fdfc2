/*
 * Builds the settings screen: link buttons that open web views, a tutorial picker modal, three
 * volume sliders and three on/off pairs of push notification toggles. setCurrentSettings reads the
 * slider volumes from local save data into _currentSettings. Each slider release writes that same
 * object back under the "settings" key and restores the old value if the save fails. Push
 * notification choices are held on the server: the current values are fetched through
 * user/change_setting with only the api_code and shown on the toggles, and only then are listeners
 * attached, so later taps send single-field updates. Guest logins skip the server and get every
 * toggle off and disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System;


public class SettingSceneController : SceneController {

	SliderManager _bgmSlider;
	SliderManager _seSlider;
	SliderManager _voiceSlider;

	/// <summary>
	/// Volumes as loaded. This stays null until setCurrentSettings finishes, and each slider
	/// release handler returns early while it is null. The handlers edit and save this same
	/// instance, so it always holds the last value that was saved successfully.
	/// </summary>
	SaveData.Settings _currentSettings;

	private Text _lanvetroId;

	protected override void Awake()
	{
		base.Awake();

	}
	//-------------------------------------------------------------------
	//初期化
	//-------------------------------------------------------------------
	protected override void Start () {
		base.Start();
		//直リンクをしていただけるように、lanvetroIdを出させてください。
		if (GameManager.assetBundleHost.Contains("dev.")) {
			_lanvetroId = transform.FindChild ("Canvas/LanvetroId").GetComponent<Text> ();
			_lanvetroId.text = GameManager.gameManager.lanvetroUserId;

			SaveData.UserData userData = null;
			string userName = string.Empty;

			SaveData.SaveDataManager.load<SaveData.UserData>("user_data", (obj) => {
				if (obj != null){
					userData = (SaveData.UserData)obj;
					userName = userData.name;
					Debug.Log("userName : " + userName);
				}
			}, () => {
			});
		}

		SceneHeader.setTitle(GameTextsAssetManager.getText("scene_header_setting"));

		base.Init();

		initScene();

	}
	//-------------------------------------------------------------------
	//シーンの初期化
	//-------------------------------------------------------------------
	void initScene() {
		// All lookups below use fixed child paths under Content. If an object is renamed,
		// FindChild returns null and the GetComponent call on it throws.
		Transform Content = canvasTF.FindChild("Content");

		// Each link button looks up a localized title and a URL by key and passes both to
		// showWebView.
		Button buttonOfficialWeb = Content.FindChild("Buttons/ButtonOfficialWeb").GetComponent<Button>();

		buttonOfficialWeb.onClick.AddListener(() => {
			showWebView(GameTextsAssetManager.getText("scene_setting_webview_title_officialweb"), GameTextsAssetManager.getUrl("official_web"));
		});


		Button buttonTutorial = Content.FindChild("Buttons/ButtonTutorial").GetComponent<Button>();

		buttonTutorial.onClick.AddListener(() => {
			showTutorialButtonsModal();
		});


		Button buttonTermsOfService = Content.FindChild("Buttons/ButtonTermsOfService").GetComponent<Button>();

		buttonTermsOfService.onClick.AddListener(() => {
			showWebView(GameTextsAssetManager.getText("scene_setting_webview_title_terms_of_service"), GameTextsAssetManager.getUrl("termsofservice"));
		});

		Button buttonFaq = Content.FindChild("Buttons/ButtonFaq").GetComponent<Button>();

		buttonFaq.onClick.AddListener(() => {
			showWebView(GameTextsAssetManager.getText("scene_setting_webview_title_faq"), GameTextsAssetManager.getUrl("faq"));
		});

		Button buttonPrivacyPolicy = Content.FindChild("Buttons/ButtonPrivacyPolicy").GetComponent<Button>();
		
		buttonPrivacyPolicy.onClick.AddListener(() => {
			showWebView(GameTextsAssetManager.getText("scene_setting_webview_title_privacy_policy"), GameTextsAssetManager.getUrl("privacypolicy"));
		});

		Button buttonContact = Content.FindChild("Buttons/ButtonContact").GetComponent<Button>();
		
		buttonContact.onClick.AddListener(() => {
			showWebView(GameTextsAssetManager.getText("scene_setting_webview_title_contact"), GameTextsAssetManager.getUrl("contact"));
		});

		//SEのスライダーの設定
		_seSlider = Content.FindChild("SE/Slider").GetComponent<SliderManager>();
		// Volume is applied and saved only on release, so dragging does not write to storage; the
		// input filter blocks other taps until the save finishes. A release before setCurrentSettings
		// has finished is ignored, as there are no saved settings to change yet.
		_seSlider.onUp = () => {
			if (_currentSettings == null) return;
			InertFilter.show(canvas, true);
			Debug.Log("SE volume : " + _seSlider.value);
			// Settings is a reference type, so this edits _currentSettings itself; the failure
			// branch below puts the old value back first.
			SaveData.Settings settings = _currentSettings;
			float prevVolume = settings.se_volume;
			settings.se_volume = _seSlider.value;
			SaveData.SaveDataManager.save(settings, "settings", () => {
				_currentSettings.se_volume = _seSlider.value;
				SoundEffectManager.setVolume(_seSlider.value);
				SoundEffectManager.play(GameDefine.SE_FILE_NAME.push);
				InertFilter.hide();
			}, () => {
				//戻す
				settings.se_volume = prevVolume;
				SoundEffectManager.setVolume(_currentSettings.se_volume);
				InertFilter.hide();
			});
		};

		//BGMのスライダーの設定
		_bgmSlider = Content.FindChild("BGM/Slider").GetComponent<SliderManager>();

		// BGM is the only volume applied live while the slider is dragged. The saved value still
		// changes only on release, in onUp below.
		_bgmSlider.onValueChanged.AddListener((value) => {
			BgmManager.setVolume(_bgmSlider.value);
		});

		// Same save-and-restore flow as the SE slider, but without a confirmation sound. Example:
		// bgm_volume is 0.5 and the slider is released at 0.8, so the object is set to 0.8 and
		// saved. If the save fails, the object goes back to 0.5 and BgmManager is set to 0.5,
		// which undoes the live change made while dragging.
		_bgmSlider.onUp = () => {
			if (_currentSettings == null) return;
			InertFilter.show(canvas, true);
			Debug.Log("BGM volume : " + _bgmSlider.value);
		
			SaveData.Settings settings = _currentSettings;

			Debug.Log("settings : " + settings);

			float prevVolume = settings.bgm_volume;
			settings.bgm_volume = _bgmSlider.value;
			SaveData.SaveDataManager.save(settings, "settings", () => {
				_currentSettings.bgm_volume = _bgmSlider.value;
				BgmManager.setVolume(_bgmSlider.value);
				InertFilter.hide();
			}, () => {
				//戻す
				settings.bgm_volume = prevVolume;
				BgmManager.setVolume(_currentSettings.bgm_volume);
				InertFilter.hide();
			});
		};

		//Voiceのスライダーの設定
		_voiceSlider = Content.FindChild ("Voice/Slider").GetComponent<SliderManager> ();

		// Voice volume is applied through GreatManActionManager, with the same save and restore
		// flow as SE and BGM.
		_voiceSlider.onUp = () => {
			if (_currentSettings == null) return;
			InertFilter.show(canvas, true);
			Debug.Log ("Voice volume : " + _voiceSlider.value);

			SaveData.Settings settings = _currentSettings;

			Debug.Log("settings : " + settings);
			
			float prevVolume = settings.voice_volume;
			settings.voice_volume = _voiceSlider.value;
			SaveData.SaveDataManager.save(settings, "settings", () => {
				_currentSettings.voice_volume = _voiceSlider.value;
				GreatManActionManager.setVolume (_voiceSlider.value);
				InertFilter.hide ();
			}, () => {
				//戻す
				settings.voice_volume = prevVolume;
				GreatManActionManager.setVolume (_currentSettings.voice_volume);
				InertFilter.hide ();
			} );
		};

		// The outer index is PushNotificationType and the inner index is PushNotificationStatus.
		// Each pair must keep OFF at 0 and ON at 1, and the rows must keep the enum order INFO,
		// EXCHANGE_OFFER, EXCHANGED. Example: EXCHANGE_OFFER with ON reads [1][1], the PushOnApply
		// On button.
		_pushNotificationToggles = new List<List<Toggle>>{
			new List<Toggle>{//INFO
				Content.FindChild ("PushAnnounce/OffButton").GetComponent<Toggle> (),//OFF
				Content.FindChild ("PushAnnounce/OnButton").GetComponent<Toggle> (),//ON
			},
			new List<Toggle>{//EXCHANGE_OFFER
				Content.FindChild ("PushOnApply/OffButton").GetComponent<Toggle> (),//OFF
				Content.FindChild ("PushOnApply/OnButton").GetComponent<Toggle> (),//ON
			},
			new List<Toggle>{//EXCHANGED
				Content.FindChild ("PushOnApproved/OffButton").GetComponent<Toggle> (),//OFF
				Content.FindChild ("PushOnApproved/OnButton").GetComponent<Toggle> (),//ON
			},
		};

		//プッシュ通知設定
		if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST){
			// Switch-off is allowed here so that both toggles of a pair can be off at the same
			// time for guests.
			Content.FindChild ("PushAnnounce").GetComponent<ToggleGroup> ().allowSwitchOff = true;
			Content.FindChild ("PushOnApply").GetComponent<ToggleGroup> ().allowSwitchOff = true;
			Content.FindChild ("PushOnApproved").GetComponent<ToggleGroup> ().allowSwitchOff = true;

			// Guests get every toggle off and untappable, and no listeners are attached, so
			// nothing is ever sent to the server from this screen.
			foreach (List<Toggle> toggles in _pushNotificationToggles) {
				foreach (Toggle toggle in toggles) {
					toggle.isOn = false;
					toggle.interactable = false;
				}
			}

			StartCoroutine(setCurrentSettings());
		}else{
			// A null parameter set sends only api_code, which reads the current server values into
			// the toggles. Listeners are added afterwards, so setting isOn from the response does
			// not trigger updatePushNotificationSetting and send values back. The volumes load
			// only after this request succeeds.
			setPushNotificationSetting(null, () => {
				addPushNotificationToggleAction (PushNotificationType.INFO, PushNotificationStatus.ON);
				addPushNotificationToggleAction (PushNotificationType.INFO, PushNotificationStatus.OFF);
				addPushNotificationToggleAction (PushNotificationType.EXCHANGE_OFFER, PushNotificationStatus.ON);
				addPushNotificationToggleAction (PushNotificationType.EXCHANGE_OFFER, PushNotificationStatus.OFF);
				addPushNotificationToggleAction (PushNotificationType.EXCHANGED, PushNotificationStatus.ON);
				addPushNotificationToggleAction (PushNotificationType.EXCHANGED, PushNotificationStatus.OFF);

				StartCoroutine(setCurrentSettings());
			});
		}
	}

	private List<List<Toggle>> _pushNotificationToggles;

	/// <summary>
	/// The values double as list indexes and as the 0 or 1 that is sent to and read from the
	/// server.
	/// </summary>
	private enum PushNotificationStatus{
		OFF, ON
	}
	/// <summary>
	/// This order matches the rows of _pushNotificationToggles.
	/// </summary>
	private enum PushNotificationType{
		INFO, EXCHANGE_OFFER, EXCHANGED
	}

	/// <summary>
	/// Attaches one listener to one toggle. Turning the toggle on plays the tap sound, sends its
	/// type and status, and locks the toggle so tapping it again sends nothing more. Turning it off
	/// unlocks it.
	/// </summary>
	void addPushNotificationToggleAction(PushNotificationType type, PushNotificationStatus status) {
		Toggle toggle = _pushNotificationToggles [(int)type][(int)status];

		toggle.onValueChanged.AddListener ((value) => {
			Debug.Log(value);
			if (value){
				SoundEffectManager.play(GameDefine.SE_FILE_NAME.push);
				updatePushNotificationSetting(type, status);
				toggle.interactable = false;
			}else{
				toggle.interactable = true;
			}
		});
	}
	/**
	 * プッシュ通知設定
	 */
	private void setPushNotificationSetting(Dictionary<object,object> pushNotificationParams, UnityAction onDone){
		Dictionary<object,object> parameter;

		// api_code is always sent. Callers must not include an "api_code" key, because
		// Dictionary.Add throws on a duplicate key.
		parameter = new Dictionary<object, object> {
			{"api_code", GameManager.gameManager.apiCode},
		};

		if (pushNotificationParams != null){
			foreach (KeyValuePair<object, object> param in pushNotificationParams) {
				parameter.Add (param.Key, param.Value);
			}
		}

		// Acts only when core.status equals the success code: the toggles are then redrawn from
		// results.success.setting and onDone runs. With any other status, neither of these
		// happens.
		ApiAccessor.request ("user/change_setting", parameter, (results) => {

			if (results.core.status == GameDefine.API_STATUS_CODE_SUCCESS) {
				updatePushNotificationToggleButtons(results.success.setting);
				
				if(onDone != null) {
					onDone ();
				}
			}
		}, (results) => {
			// The error modal's retry calls this method again with the same parameters and onDone,
			// so the caller's onDone runs only after an attempt succeeds.
			ErrorModalManager.show(results.errors, results.core.status, () => {
				setPushNotificationSetting(pushNotificationParams, onDone);
			});
		}, ApiAccessor.TYPE.POST);
	}
	private void updatePushNotificationSetting(PushNotificationType type, PushNotificationStatus status){

		// The input filter is hidden only in onDone, so it stays up until a request succeeds,
		// including through any retries from the error modal.
		InertFilter.show (canvas, true);

		Dictionary<object,object> parameter = new Dictionary<object, object> {
		};

		// Only the changed field is sent, as 0 or 1 taken from the status. Example: INFO with ON
		// sends is_active_notice_info = 1.
		switch (type) {
			case PushNotificationType.INFO:
				parameter.Add("is_active_notice_info", (int)status);
				break;
			case PushNotificationType.EXCHANGE_OFFER:
				parameter.Add("is_active_notice_exchange_offer", (int)status);
				break;
			case PushNotificationType.EXCHANGED:
				parameter.Add("is_active_notice_exchanged", (int)status);
				break;
		}

		setPushNotificationSetting(parameter, () => {
			InertFilter.hide();
		});
	}
	/**
	 * プッシュ通知のトグルボタンを動的に変更する
	 */
	private void updatePushNotificationToggleButtons(JsonDeserialization.Setting setting){
		// Server values are cast straight to PushNotificationStatus and used as list indexes, so
		// they must be 0 or 1.
		setToggleButton (PushNotificationType.INFO, (PushNotificationStatus)setting.is_active_notice_info);
		setToggleButton (PushNotificationType.EXCHANGE_OFFER, (PushNotificationStatus)setting.is_active_notice_exchange_offer);
		setToggleButton (PushNotificationType.EXCHANGED, (PushNotificationStatus)setting.is_active_notice_exchanged);
	}

	/// <summary>
	/// Both load callbacks fall back to a new default Settings, so the wait loop ends as soon as
	/// either callback has run. Until then it yields one frame at a time.
	/// </summary>
	IEnumerator setCurrentSettings() {
		SaveData.Settings settings = null;
		SaveData.SaveDataManager.load<SaveData.Settings>("settings", (objects) => {
			Debug.Log(objects);
			if (objects == null){
				settings = new SaveData.Settings();
			}else{
				settings = (SaveData.Settings)objects;
				Debug.Log (settings.bgm_volume);
			}
		}, () => {
			settings = new SaveData.Settings();
		});

		while (settings == null) {
			yield return null;
		}
		
		_seSlider.value = settings.se_volume;
		_bgmSlider.value = settings.bgm_volume;
		_voiceSlider.value = settings.voice_volume;

		// Assigned last, so slider releases are ignored until the sliders show the loaded values.
		_currentSettings = settings;
	}

	void setToggleButton(PushNotificationType type, PushNotificationStatus status) {
		// Only turns the chosen toggle on. The other toggle of its pair is not changed here.
		Toggle toggle = _pushNotificationToggles[(int)type][(int)status];
		toggle.isOn = true;
	}

	/**
	 * チュートリアルボタンのモーダル表示
	 */
	void showTutorialButtonsModal() {
		// The filter is shown when the picker opens. Only the close button hides it, after the
		// modal has finished closing.
		InertFilter.show(canvas);

		Modal modal = Modal.create(canvas);

		modal.setHeaderText(GameTextsAssetManager.getText("scene_setting_modal_tutorial_header"));
		modal.addTextContent(GameTextsAssetManager.getText("scene_setting_modal_tutorial_gide"), GameDefine.Color.Main, TextAnchor.MiddleCenter);
		
		// All four category buttons are built from the same prefab. Tapping one queues the
		// tutorial for its category to open once this modal has closed, then closes the modal.
		GameObject buttonBlue = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/ButtonBlueB"));
		
		Button tutorialCalendar = buttonBlue.GetComponent<Button>();
		buttonBlue.GetComponentInChildren<Text>().text = GameTextsAssetManager.getText("scene_setting_modal_tutorial_btn_calendar");
		
		tutorialCalendar.onClick.AddListener(() => {
			modal.onCompleteClose.Add(() => {
				showTutorialModal(GameDefine.TUTORIAL_CATEGORY.CALENDAR);
			});
			modal.close();
		});
		modal.addContent(buttonBlue);
		
		GameObject buttonBlue1 = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/ButtonBlueB"));
		
		Button tutorialGreatman = buttonBlue1.GetComponent<Button>();
		
		buttonBlue1.GetComponentInChildren<Text>().text = GameTextsAssetManager.getText("scene_setting_modal_tutorial_btn_greatman");
		
		tutorialGreatman.onClick.AddListener(() => {
			modal.onCompleteClose.Add(() => {
				showTutorialModal(GameDefine.TUTORIAL_CATEGORY.GREATMAN);
			});
			modal.close();
		});
		modal.addContent(buttonBlue1);
		
		GameObject buttonBlue2 = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/ButtonBlueB"));
		
		Button tutorialtrade = buttonBlue2.GetComponent<Button>();
		
		buttonBlue2.GetComponentInChildren<Text>().text = GameTextsAssetManager.getText("scene_setting_modal_tutorial_btn_trade");
		tutorialtrade.onClick.AddListener(() => {
			modal.onCompleteClose.Add(() => {
				showTutorialModal(GameDefine.TUTORIAL_CATEGORY.TRADE);
			});
			modal.close();
		});
		modal.addContent(buttonBlue2);
		
		GameObject buttonBlue3 = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/ButtonBlueB"));
		
		Button tutorialGuild = buttonBlue3.GetComponent<Button>();
		
		buttonBlue3.GetComponentInChildren<Text>().text = GameTextsAssetManager.getText("scene_setting_modal_tutorial_btn_guild");

		tutorialGuild.onClick.AddListener(() => {
			modal.onCompleteClose.Add(() => {
				showTutorialModal(GameDefine.TUTORIAL_CATEGORY.GUILD);
			});
			modal.close();
		});
		modal.addContent(buttonBlue3);

		modal.addButton(GameTextsAssetManager.getText("scene_setting_modal_tutorial_btn_close"), () => {
			modal.onCompleteClose.Add(() => {
				InertFilter.hide();
			});
			modal.close();
		}, Modal.ButtonColor.RED);
		
		modal.open();
	}

	/**
	 * チュートリアルモーダルを表示
	 */
	void showTutorialModal(GameDefine.TUTORIAL_CATEGORY type) {
		// When the tutorial modal closes, the picker opens again. The user keeps returning to the
		// picker until they press its close button.
		Modal modal = TutorialModal.show(canvas, type);
		modal.onCompleteClose.Add(() => {
			showTutorialButtonsModal();
		});

	}

	/**
	 * WEB画面を表示 
	 */
	private void showWebView(string title, string url){
		// The close callback is empty, so nothing in this scene responds when the web view closes.
		WebView.open(url, title, canvas, () => {});
	}
}
