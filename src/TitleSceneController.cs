/*
 * Runs the title screen. Awake sets up the background and hidden controls, and Start loads the
 * announcement flags. Once the title actions are ready, the login buttons appear and a random
 * voice plays. The guest button either opens the first-time guest modal or, for a saved guest,
 * sets GameManager's login state and goes through InformationUpdateChecker to the Announce or
 * Calendar scene. The other login button passes a server check, gets a user id (a dummy one in the
 * macOS editor) and calls Login.login. Existing accounts download master data and assets before
 * the same announcement check, while new ones go through the terms modal to the GreatMan scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleSceneController : SceneController
{
	private Text _userId;
	private Text _appVersion;

	private GameObject _loginBtns;
	private Button _lanvetroLoginBtn;
	private Button _guestLoginBtn;

	private Button _startGameBtn;
	[SerializeField] private Button _testBtn;
	[SerializeField] private Button _testBtn2;
  private Button _cleanCacheBtn;
	private Button _changeHostBtn;
	private Button _logoutBtn;

	protected override void Awake()
  {
		base.Awake();
		
		// Every control the player can act on starts hidden here; the login buttons are shown only
		// after initScene has finished.
		Transform targetTF = canvas.transform;
		
		TitleBackgroundManager titleBokeManager = targetTF.FindChild("Background").GetComponent<TitleBackgroundManager>();
		titleBokeManager.setImage();
		
		_loginBtns = targetTF.FindChild("LoginBtns").gameObject;
		_lanvetroLoginBtn = _loginBtns.transform.FindChild("LanvetroLoginBtn").GetComponent<Button>();
		_guestLoginBtn = _loginBtns.transform.FindChild("GuestLoginBtn").GetComponent<Button>();
		_loginBtns.SetActive(false);

		_startGameBtn = targetTF.FindChild("StartGameBtn").GetComponent<Button>();
		_startGameBtn.onClick.AddListener(delegate {
			startGame();
		});
		_startGameBtn.gameObject.SetActive(false);
		
    _cleanCacheBtn = targetTF.FindChild("CleanCacheButton").GetComponent<Button>();
		_changeHostBtn = targetTF.FindChild("DebugSettingButton").GetComponent<Button>();
		_logoutBtn = targetTF.FindChild("LogOutButton").GetComponent<Button>();

    _cleanCacheBtn.gameObject.SetActive(false);
    _changeHostBtn.gameObject.SetActive(false);
    _logoutBtn.gameObject.SetActive(false);
		
		// The app id label stays hidden but still gets its text, with the fixed prefix removed
		// from the identifier string.
		targetTF.FindChild("LanvetroAppID").gameObject.SetActive(false);
		targetTF.FindChild("LanvetroAppID").GetComponent<Text>().text = "LanvetroAppID : " + "mixiapp-web_APP_ID_PLACEHOLDER".Replace("mixiapp-web_",string.Empty);
  }

	protected override void Start()
  {
		base.Start();
		Loading.hide();
		SaveData.IsShowAnnounce isShow = SaveData.IsShowAnnounce.Load();
		// A missing save falls back to a fresh IsShowAnnounce, so GameManager.isShowAnnounce is
		// set to an object either way.
		if(isShow == null)
		{
			isShow = new SaveData.IsShowAnnounce();
		}
		
		GameManager.gameManager.isShowAnnounce = isShow;
		base.Init();
		
		// bgm設定
		BgmManager.play(GameDefine.BGM_FILE_NAME.title, true);
		
		StartCoroutine(initScene());
  }

	IEnumerator initScene()
	{
		// The user info is filled before waiting on the title actions, so the ID and version text
		// show during the wait.
		showUserInfo();

		bool isDoneInitActions = false;
		GreatManActionManager actionManager = GreatManActionManager.create();
		GreatManActionManager.Situation[] array = new GreatManActionManager.Situation[]{
			GreatManActionManager.Situation.title
		};
		// Only the title situation is prepared; the callback flips the flag that the loop below
		// polls once per frame.
		actionManager.initActions(array, () => { isDoneInitActions = true; });		
		// Waits until the title actions and their voices are ready, so the voice below can play.
		while(!isDoneInitActions) { yield return null; }
		yield return null;
		
		
		//戻って来たときの事を考えメソッド化した
		showTitleBtns();
		
		//たまたま見た目が動きそうになかったので強制的に再生
		actionManager.playVoiceRandom();
  }
	
	//TitleSceneから戻ったときにも使うのでメソッド化した。
	private void showTitleBtns()
	{
		// Each call adds a listener to both buttons.
		_loginBtns.SetActive(true);
		_lanvetroLoginBtn.onClick.AddListener(delegate {
			System.DateTime thresholdFirst = new System.DateTime(2017, 3, 30, 15, 0, 0);
			// At or after the fixed cutoff moment this button only opens the "FinalImage" scene;
			// before it, login goes through the server check below.
			if (thresholdFirst.Ticks <= System.DateTime.Now.Ticks)
			{
				loadScene("FinalImage");
			}
			else
			{
				// The activity indicator and inert filter block input while the request is
				// pending.
				Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
				InertFilter.show(canvas, false);
				Handheld.StartActivityIndicator();
				//	mixi利用可能かどうかを確認
        Dictionary<object, object> param = new Dictionary<object, object>();
				ApiAccessor.request("versions/valid", param, (JsonDeserialization.Results results) =>
				{
					// Only status 200001 continues to the login flow; any other success status
					// goes no further here.
					if (results.core.status == 200001)	//	新規のmixiログインを許可
					{
						//	mixiログイン
                        Debug.Log("lanvetro ログイン");
						onClickLanvetroLoginBtn();
                    }
        }, (JsonDeserialization.Results results) =>
        {
            //	mixiへアクセスできないエラー
            Handheld.StopActivityIndicator();
            // A failed request stops the indicator and shows the API error modal with the returned
            // status.
            ErrorModalManager.show(results.errors, results.core.status, null, ErrorModalManager.ErrorType.API);
        }, ApiAccessor.TYPE.POST, false);
			}
	    });
	    _guestLoginBtn.onClick.AddListener(delegate {
            Debug.Log("ゲストログイン");
        onClickGuestLoginBtn();
	    });
	}

	/// <summary>
	/// Whether a guest save exists decides between the first-time modal and a direct
	/// returning-guest login.
	/// </summary>
	private void onClickGuestLoginBtn()
	{
		//modal起動
		//ゲストログインしてるか否かで判定
		SaveData.SaveDataManager.load<SaveData.Guest>("guest_user_data", (object obj) => {
			if(obj == null)
			{
                Debug.Log("初回ログイン（ゲスト）");
                openGuestLoginModal();
			}
			else //ログイン済み
			{
                Debug.Log("ログイン（ゲスト）");
                //SaveData side
                SaveData.Guest guestData = (SaveData.Guest)obj;
				//init UserData
        GameManager.gameManager.isFirst = false;
				// loginType must be GUEST before the checker runs, because
				// InformationUpdateChecker.check branches on it.
				GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.GUEST;
				GameManager.gameManager.favorite_greatman_id = guestData.favoriteGreatManId;

				// Today's short date string is what the Announce scene receives as the login date
				// for guests.
				string nowDateStr = System.DateTime.Today.ToShortDateString();
				//お知らせのチェック
				InformationUpdateChecker checker = InformationUpdateChecker.create();
				checker.check((bool isShow) => {
					if(isShow) 
					{ 
						loadAnnounceSceneOnLogin(nowDateStr);
					} 
					else 
					{ 
						loadScene("Calendar");
					}
        });

        // bgm設定
        BgmManager.play(GameDefine.BGM_FILE_NAME.main, true);
			}
		}, () => {
			// A failed load shows the save-data error modal instead of continuing.
			JsonDeserialization.Error error = new JsonDeserialization.Error();
			error.messages = new List<string>(){ GameTextsAssetManager.getText("error_modal_message_savedata") };
			ErrorModalManager.show(error, GameDefine.ERROR_CODE_SAVE_DATA);
		});
	}

	/// <summary>
	/// In the macOS editor the user id comes from a dummy-login debug modal; on other platforms it
	/// comes from the LanvetroLogin component. Both then call Login.login with that id.
	/// </summary>
	private void onClickLanvetroLoginBtn()
	{
		//ログイン呼ぶか否か、ダミーmixi_idで処理止めるか否か
    	if(Application.platform == RuntimePlatform.OSXEditor)
		{
			string lanvetroUserId = string.Empty;
			DebugManager debugManager = DebugManager.create(canvas);
			debugManager.showDummyLoginModal((string dummyId) => {
				lanvetroUserId = dummyId;
                Debug.Log("Lanvetro login done ( UserId : " + lanvetroUserId + " ) ダミー");
                // isExists tells whether an account already exists for the id; loginDate is the
                // date later passed to the Announce scene.
                Login.login(lanvetroUserId, (bool isExists, string loginDate) => {
                    GameManager.gameManager.lanvetroUserId = lanvetroUserId;
                    // The user name is set to the fixed guest label on this path only.
                    GameManager.gameManager.userName = "ゲスト";//lanvetro APIが使えなくなったのでゲストにする
					if(isExists)
					{
						GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.LANVETRO_PC;
						// Existing accounts download master data and assets first, and only then
						// run the announcement check.
						downloadAdditionalData(() => {
							// bgm設定
							BgmManager.play(GameDefine.BGM_FILE_NAME.main, true);
							//お知らせのチェック
							InformationUpdateChecker checker = InformationUpdateChecker.create();
							checker.check((bool isShow) => {
								if(isShow) 
								{ 
									loadAnnounceSceneOnLogin(loginDate);
								}
								else 
								{ 
									loadScene("Calendar");
								}
							});
						});
					}
					else
					{
						// A new account goes to the terms modal flagged as coming from this login
						// button.
						Dictionary<string, string> param = new Dictionary<string, string>(){{"lanvetro", "yes"}};
						openTermsModal(param);
					}
                }, (JsonDeserialization.Results results) =>
                {
                    ErrorModalManager.show(results.errors, results.core.status);
                });
			});
		}
		else
		{
			LanvetroLogin lanvetroLogin = LanvetroLogin.create();
			// The first callback receives the user id, the second handles a cancelled login and
			// the third a failed one.
			lanvetroLogin.login((string lanvetroUserId) => {
                Debug.Log("Lanvetro login done ( UserId : " + lanvetroUserId + " )");
                //無かった場合も処理を止める。
				if(string.IsNullOrEmpty(lanvetroUserId))
				{
					Debug.Log("lanvetroIDの取得に失敗した可能性があります");
					return;
				}
				
				// The filter and indicator are cleared before the server login, so its own error
				// modal can take input.
				InertFilter.hide();
				Handheld.StopActivityIndicator();
                Login.login(lanvetroUserId, (bool isExists, string loginDate) => {
                    GameManager.gameManager.lanvetroUserId = lanvetroUserId;
                    if (isExists)
                    {
						GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.LANVETRO_PC;
						downloadAdditionalData(() => {
							// bgm設定
							BgmManager.play(GameDefine.BGM_FILE_NAME.main, true);
							//お知らせのチェック
							InformationUpdateChecker checker = InformationUpdateChecker.create();
							checker.check((bool isShow) => {
								if(isShow) 
								{ 
									loadAnnounceSceneOnLogin(loginDate);
								}
								else 
								{ 
									loadScene("Calendar");
								}
							});
						});
                    }
                    else
                    {
                        Dictionary<string, string> param = new Dictionary<string, string>(){{"lanvetro", "yes"}};
                        openTermsModal(param);
                    }
					
                }, (JsonDeserialization.Results results) =>
                {
					Handheld.StopActivityIndicator();
                    ErrorModalManager.show(results.errors, results.core.status);
                });
            } ,() =>
            {
				InertFilter.hide();
				Handheld.StopActivityIndicator();
                // On cancel the login component's object is destroyed after the filter and
                // indicator are cleared.
                Destroy(lanvetroLogin.gameObject);
                //OSログインがキャンセルされた時の処理
            }, () =>
            {
				Handheld.StopActivityIndicator();
                Destroy(lanvetroLogin.gameObject);
				// A failed login shows the unexpected-error message with the login error code.
				JsonDeserialization.Error error = new JsonDeserialization.Error();
				error.messages = new List<string>(){ GameTextsAssetManager.getText("error_modal_message_unexpected_retry") };
				ErrorModalManager.show(error, GameDefine.ERROR_CODE_LOGIN);
            	//mixi側のログインが失敗した時の処理
            });
		}
	}

	public void openGuestLoginModal()
	{
		InertFilter.show(canvas, false);
		GuestLoginModalManager manager = GuestLoginModalManager.create();
		manager.init(canvas, (Dictionary<string, string> endParams) => {
			string endParam = manager.getEndParam("guestlogin");
			// Only an answer of "yes" moves on to the terms modal, flagged as a guest; any other
			// answer just removes the filter.
			if(endParam == "yes")
			{
                Dictionary<string, string> param = new Dictionary<string, string>(){{"guest", "yes"}};
                openTermsModal(param);
			}
			else
			{
				InertFilter.hide();
			}
		});
		manager.openModal();
	}
	
	//Mixiへの誘導 こちらの処理を通ることはほぼないと思われる。
	public void openWebLanvetro ()
	{
		// The inert filter covers the title while the web view is open and is removed in the close
		// callback.
		InertFilter.show(canvas, false);
		WebView.open("http://lanvetro.jp/", "lanvetro", canvas, () =>
		{
			InertFilter.hide();
		});
	}
	
    /// <summary>
    /// args are passed to the terms modal. When it closes, the end parameters are checked in order:
    /// cancel, then guest login, then the third login key. The first one set to "yes" decides the
    /// action.
    /// </summary>
    private void openTermsModal(Dictionary<string,string> args = null)
    {
		InertFilter.show(canvas, false);
		TermsAndPolicyModalManager manager = TermsAndPolicyModalManager.create();
		manager.init(canvas, (Dictionary<string, string> endParams) => {	

			string cancelParam = manager.getEndParam("cancel");
			if(cancelParam == "yes")
			{
				InertFilter.hide();
				return;
			}
			
			string guestLoginParam = manager.getEndParam("guestlogin");
			if(guestLoginParam == "yes")
			{
				// A first guest login marks isFirst and goes straight to the GreatMan scene
				// without downloading data.
				GameManager.gameManager.isFirst = true;//初回ログイン勇者の印
				GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.GUEST;
				loadScene("GreatMan");
				// bgm設定
				BgmManager.play(GameDefine.BGM_FILE_NAME.main, true);
				return;
 			}
			
			string lanvetroLoginParam = manager.getEndParam("mixilogin");
 			if(lanvetroLoginParam == "yes")
			{
				GameManager.gameManager.isFirst = true;//初回ログイン勇者の印
				GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.LANVETRO_PC;

				// A first account login must download master data and assets before the GreatMan
				// scene loads.
				downloadAdditionalData(() => {
					loadScene("GreatMan");
					// bgm設定
					BgmManager.play(GameDefine.BGM_FILE_NAME.main, true);
				});
			}
        }, args);
		manager.openModal();
    }

	private void loadAnnounceSceneOnLogin(string loginDate)
	{
		BgmManager.play(GameDefine.BGM_FILE_NAME.main, true);
		// The Announce scene receives onLogin "true" and the login date as string arguments.
		var argData = new Dictionary<string, string>(){{"onLogin", "true"}, {"loginDate", loginDate}};
		loadScene("Announce", argData);
	}


	private void downloadAdditionalData(UnityEngine.Events.UnityAction onDone)
	{
		StartCoroutine(startDownloadAdditionalData(onDone));
	}

	/// <summary>
	/// Works in two stages, each polled once per frame: master data first, then assets. onDone is
	/// called only if both succeed.
	/// </summary>
	IEnumerator startDownloadAdditionalData(UnityEngine.Events.UnityAction onDone)
	{
		Loading.show();
		MasterDataManager masterDataManager = MasterDataManager.load();
		while(!masterDataManager.isDone) { yield return null; }
		if(masterDataManager.error != null)
		{
			Debug.Log("マスター取得エラー");
			JsonDeserialization.Error errors = new JsonDeserialization.Error();
			errors.messages = new List<string>(){ GameTextsAssetManager.getText("error_modal_message_unexpected_retry") };
			// The retry callback starts this coroutine again from the master-data stage, and the
			// current run ends here.
			ErrorModalManager.show(errors, masterDataManager.error.core.status, () => {
				StopCoroutine(startDownloadAdditionalData(onDone));
				StartCoroutine(startDownloadAdditionalData(onDone));
			}, ErrorModalManager.ErrorType.UNEXPECTED_WITH_RETRY);
			// The master-data manager's object is destroyed on both the error path and the success
			// path.
			Destroy(masterDataManager.gameObject);
			yield break;

		}
		Destroy(masterDataManager.gameObject);
		
		ResourcesManager resourcesManager = ResourcesManager.create();
		resourcesManager.loadAssets();
		while(!resourcesManager.isLoadDone) 
		{
			// An asset error shows a back-to-title modal and ends the run, so onDone is never
			// called.
			if(resourcesManager.isError)
			{
				JsonDeserialization.Error errors = new JsonDeserialization.Error();
				errors.messages = new List<string>(){ GameTextsAssetManager.getText("error_modal_message_unexpected_with_backtotitle") };
				ErrorModalManager.show(errors, GameDefine.ERROR_CODE_OTHERS);
				yield break;
			}
			// While assets load, their progress feeds the loading overlay.
			Loading.updateProgress(resourcesManager.progress);
			yield return  null; 
		}
		
		if(onDone != null) { onDone(); }
	}

	private void showUserInfo()
	{
		
		_userId = canvasTF.FindChild("UserID").GetComponent<Text>();
		_userId.text = string.Empty;
		
		_appVersion = canvasTF.FindChild("AppVersion").GetComponent<Text>();
		_appVersion.text = string.Empty;

		// The ID line appears only when GameManager holds a non-empty code; otherwise it stays
		// blank.
		if(GameManager.gameManager.code != string.Empty)
		{
			_userId.text = "ID: " + GameManager.gameManager.code;
		}
    	_appVersion.text = "Ver: 1.0.2";
	}
	
	public void startGame()
  {
    Debug.Log ("StartGame");
  }

  public void CleanCache()
  {
    // Caching.CleanCache returns whether the cache was cleared, and that result is only logged.
    bool isSuccess = Caching.CleanCache();
    Debug.Log ("Clean cache : " + isSuccess);
  }

	public void showDebugSettingModal()
	{
		DebugManager.startSettingDebugApiHost(canvas);
	}

	public void logout()
	{
		DebugManager.logout();
	}

  public void showModal()
  {
    JsonDeserialization.Error errors = new JsonDeserialization.Error();
    errors.messages = new List<string>(){ "エラー内容" };
    // Shows a sample error modal whose retry action does nothing.
    ErrorModalManager.show(errors, GameDefine.ERROR_INTERNET_NOT_REACHABLE, () => { }, ErrorModalManager.ErrorType.UNEXPECTED_WITH_RETRY);
  }
}
