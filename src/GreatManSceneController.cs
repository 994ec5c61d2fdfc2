/*
 * Drives a scene that shows Live2D character models one at a time and lets the player browse them,
 * pick a favorite, view profile images and page through story lists. Start shows the loader and
 * launches loadAssets. loadAssets builds one model per character entry in turn, waits for the
 * action manager, then calls initScene and changeShowGreatMan before the loader closes and a mode
 * is chosen. In SELECT mode, swipes and arrow buttons slide the shown model out and its neighbour
 * in with iTween, and completeMoveGreatMans commits the new index. The decide button saves the
 * choice locally for guests or sends it to the server for platform logins. Index fields such as
 * _currentShowGreatManNo and _favoriteGreatManNo point into the character list and are shared by
 * the carousel, the profile modal and the stories view.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Scenes.GreatMan;
using SaveData;
using JsonDeserialization;

public class GreatManSceneController : SceneController
{
	/// <summary>
	/// DEFAULT shows the favorite with its name panel. SELECT shows the carousel with decide and
	/// cancel buttons, and moveGreatMans only takes effect in SELECT.
	/// </summary>
	private enum Mode
	{
		DEFAULT,
		SELECT
	}
	/// <summary>
	/// Carries the old and new carousel indexes through iTween's oncompleteparams to
	/// completeMoveGreatMans, which reads only next.
	/// </summary>
	private struct onCompleteMoveParam
	{
		public int current;
		public int next;
	}
	/// <summary>
	/// Parent of every model container; it is hidden as a whole while a mini story plays.
	/// </summary>
	private GameObject _live2dModelsContainer;
	/// <summary>
	/// One model per entry of _greatManInfos, in the same order, filled in as each model finishes
	/// init.
	/// </summary>
	private GreatMan[] _greatMans;
	private GreatMan _dummyGreatMan;
	/// <summary>
	/// Per-model containers that the tweens move horizontally. Each model sits inside its container
	/// at its configured vertical offset, so sliding never changes that offset.
	/// </summary>
	private Transform[] _greatManTFs;
	/// <summary>
	/// Copy of the master character list, padded with a repeat of the first entry when it has one
	/// item, so the carousel has a neighbour to slide in.
	/// </summary>
	private List<GreatManInfo> _greatManInfos;
	private List<Story> _allStories;
	private bool _isPlayingMotion;
	
	private TouchEventManager _touchManager;
	/// <summary>
	/// Index of the stored favorite within the master list. DEFAULT mode, the profile modal and the
	/// stories view all start from it.
	/// </summary>
	private int _favoriteGreatManNo;
	private int _currentShowGreatManNo;
	private int _currentShowProfileImgNo;
	private int _currentShowStoryGreatManNo;
	/// <summary>
	/// True while a slide tween runs. It blocks further slides and the decide and cancel buttons
	/// until completeMoveGreatMans clears it.
	/// </summary>
	private bool _isMove;
	/// <summary>
	/// Horizontal distance at which a model is parked off centre, and the distance each slide moves
	/// it.
	/// </summary>
	private float _positionValue = 6.4f;

	// default ui
	private GameObject _defaultModeUI;
	private Text _favoriteGreatManNameText;
	private Button _showProfileBtn;
	private Button _showStoriesBtn;
	private Button _changeBtn;
	private Button _backBtn;
	// select ui
	private GameObject _selectModeUI;
	private Text _selectedGreatManNameText;
	private Button _selectDecideBtn;
	private Button _selectCancelBtn;
	// stories ui
	private GameObject _storiesViewObj;
	private StoriesView _storiesView;
	// profile ui
	private Sprite[] _profileImgs;
	// tutorial ui
	private Button _tutorialBtn;
	
	private Live2dTimeManager _timeManager;
	private GreatManActionManager _actionManager;

	private Mode _mode;

	protected override void Awake()
	{
		base.Awake();

		_timeManager = Live2dTimeManager.create ();
		_currentShowGreatManNo = 0;

		_touchManager = transform.FindChild("Canvas/TouchManager").GetComponent<TouchEventManager>();
		// Swipes are wired only for non-guest logins, so guests can tap the shown model but never
		// browse the carousel by swiping.
		if (GameManager.gameManager.loginType != GameDefine.LOGIN_TYPE.GUEST) {
			_touchManager.onSwipeLeft = delegate
			{
				moveGreatMans ("Left");
			};
			_touchManager.onSwipeRight = delegate
			{
				moveGreatMans ("Right");
			};
		}
		
		// Taps are wired for every login and play the tap action of whichever model is currently
		// centred.
		_touchManager.onTap = delegate(GameObject go){
			_actionManager.playAction(_greatManInfos[_currentShowGreatManNo].id, GreatManActionManager.Situation.tap, _greatMans[_currentShowGreatManNo]);
		};

		// default mode ui
		_defaultModeUI = canvasTF.FindChild ("DefaultModeUI").gameObject;
		_defaultModeUI.SetActive(false);
		// select mode ui
		_selectModeUI = canvasTF.FindChild ("SelectModeUI").gameObject;
		_selectModeUI.SetActive(false);
		// story view
		_storiesViewObj = canvasTF.FindChild ("StoriesView").gameObject;
		_storiesView = _storiesViewObj.GetComponent<StoriesView>();
		_storiesView.init();
		_storiesView.onClickBackBtn = delegate
		{
			SceneHeader.setTitle(GameTextsAssetManager.getText("scene_header_greatman"));
			_storiesViewObj.SetActive(false);
		};
		// The stories view reports a side value that getPrevNextNo adds to the index with
		// wrap-around. The list then reloads from its first page for that character, because the
		// page URL passed is empty.
		_storiesView.onSwipeGreatManIconPanel = delegate(int side){
			_currentShowStoryGreatManNo = getPrevNextNo(_currentShowStoryGreatManNo, side);
			updateStorieViewContent(_currentShowStoryGreatManNo,string.Empty,null);
		};
		_storiesViewObj.SetActive(false);
		_storiesView.onTapStoryIcon = delegate(Story story)
		{
			playMiniStory(story);
		};
		_storiesView.onLongTapStoryIcon = delegate(Story story)
		{
			showStoryDetail (story);
		};
	}

	protected override void Start()
	{
		base.Start();

		Loading.show();
		base.Init();

		// Resolves the saved favorite id to a position in the master list; loadAssets and
		// changeShowGreatMan later use it as an index.
		_favoriteGreatManNo = MasterDataManager.greatManInfos.FindIndex(delegate(JsonDeserialization.GreatManInfo info) {
			return info.id == GameManager.gameManager.favorite_greatman_id;
		});

		// アセットの読み込み
		StartCoroutine(loadAssets());
	}

	/// <summary>
	/// Looks up the default and select mode controls, wires their handlers and hides what guests
	/// may not use. It runs from loadAssets after all models exist, since the mode change it
	/// triggers indexes _greatMans.
	/// </summary>
	private void initScene()
	{
		Transform d_tf = _defaultModeUI.transform;
		Transform s_tf = _selectModeUI.transform;

		// デフォルトモードUIの登録
		_favoriteGreatManNameText = d_tf.FindChild ("GreatManNamePanel/FavoriteGreatManName").GetComponent<Text> ();
		_showProfileBtn = d_tf.FindChild ("GreatManNamePanel/ShowProfileButton").GetComponent<Button> ();
		_showStoriesBtn = d_tf.FindChild ("GreatManNamePanel/ShowStoriesButton").GetComponent<Button> ();
		_changeBtn = d_tf.FindChild ("GreatManNamePanel/ChangeButton").GetComponent<Button> ();
		_backBtn = d_tf.FindChild ("BackButton").GetComponent<Button> ();

		_changeBtn.onClick.AddListener (delegate() {
			changeMode (Mode.SELECT);
		});
		
		_showProfileBtn.onClick.AddListener (delegate() {
			showProfileModal ();
		});
		
		_showStoriesBtn.onClick.AddListener (delegate() {
			showStories ();
		});
		
		_backBtn.onClick.AddListener (delegate() {
			loadScene("Calendar", null);
		});
		
		// 偉人セレクトUIの登録
		_selectedGreatManNameText = s_tf.FindChild("SelectedGreatManNamePanel/Text").GetComponent<Text>();
		_selectDecideBtn = s_tf.FindChild("DecideSelectButton").GetComponent<Button>();
		_selectCancelBtn = s_tf.FindChild("CancelSelectButton").GetComponent<Button>();
		
		_selectDecideBtn.onClick.AddListener(onClickDecideSelectBtn);
		_selectCancelBtn.onClick.AddListener(onClickCancelSelectBtn);
		
		// チュートリアルボタン
		_tutorialBtn = canvasTF.FindChild ("TutorialButton").GetComponent<Button>();
		_tutorialBtn.gameObject.SetActive (false);
		_tutorialBtn.onClick.AddListener (delegate() {
			TutorialModal.show(this.canvas, GameDefine.TUTORIAL_CATEGORY.GREATMAN);
		});

		// フリックガイドボタン
		Button arrowLeft = s_tf.FindChild ("SelectGide/SwipeGideArrows/ArrowLeft").GetComponent<Button> ();
		// The left arrow shows the previous character and the right arrow the next, matching the
		// direction the models slide for a right swipe and a left swipe.
		arrowLeft.onClick.AddListener (delegate{
			moveGreatMans("Right");
		});
		Button arrowRight = s_tf.FindChild ("SelectGide/SwipeGideArrows/ArrowRight").GetComponent<Button> ();
		arrowRight.onClick.AddListener (delegate{
			moveGreatMans("Left");
		});

		// チュートリアル処理
		TutorialModal.showFirst(this.canvas, GameDefine.TUTORIAL_CATEGORY.GREATMAN, null);
		// Guests cannot change their favorite. The change button and arrows are hidden, and the
		// guide text is swapped for the non-select variant.
		if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST) {
			_changeBtn.gameObject.SetActive(false);
			s_tf.FindChild ("SelectGide").FindChild ("Text").gameObject.SetActive(false);
			s_tf.FindChild ("SelectGide").FindChild ("NonselectText").gameObject.SetActive(true);
			arrowRight.gameObject.SetActive(false);
			arrowLeft.gameObject.SetActive(false);
		}
	}
	    
	// 偉人を読み込み
	private IEnumerator loadAssets()
	{
		_live2dModelsContainer = transform.FindChild ("Live2dModels").gameObject;
		_greatManInfos = new List<GreatManInfo> (MasterDataManager.greatManInfos);
		
		// 偉人が１名しかいない時のためにダミーを用意
		if (_greatManInfos.Count < 2) {
			_greatManInfos.Add (_greatManInfos [0]);
		}

		_greatMans = new GreatMan[_greatManInfos.Count];
		_greatManTFs = new Transform[_greatManInfos.Count];

		// キャッシュを
		int cacheNum = 0;
		// Counts the bundles not yet in Unity's cache for this host and version. This count is the
		// denominator of the loader progress below.
		for (int i = 0; i < _greatManInfos.Count; i++) {
			GreatManInfo greatManInfo = _greatManInfos [i];
			ResourceFileInfo resourceInfo = ResourcesManager.getGreatManResourceInfo (greatManInfo.id);
			if (resourceInfo != null) {
				if (!Caching.IsVersionCached (GameManager.assetBundleHost + resourceInfo.file, resourceInfo.version)) {
					cacheNum++;
				}
			}
		}

		// 偉人生成
		int downloadedNum = 0;
		// Models are built strictly one after another. The coroutine waits for each init to finish
		// before the loop variable advances, which keeps the i captured by the completion callback
		// pointing at this iteration's slot.
		for( int i = 0; i < _greatManInfos.Count; i++ )
		{
			GameObject greatManContainer = new GameObject( "GreatManContainer");
			_greatManTFs[i] = greatManContainer.transform;
			_greatManTFs[i].SetParent(_live2dModelsContainer.transform);

			// 偉人生成
			GreatMan greatMan = GreatMan.create(greatManContainer);
			GreatManInfo info = _greatManInfos[i];

			Debug.Log("Load great man : " + info.id);

			// The id is padded to four digits between a prefix and a suffix; for example, id 7
			// gives ch0007_0001.
			string fileName = "ch" + string.Format ("{0:0000}", info.id) + "_0001";

			Debug.Log(fileName);

			bool isDownloaded = false;
			greatMan.init(
				fileName,
				"Main",
				new Vector3(4.3f, 4.3f, 4.3f),
				delegate{

					Debug.Log("Complete init");
					_greatMans[i] = greatMan;
				},
				delegate(float progress) {
					Debug.Log(progress);
					if(progress > 0 && cacheNum > 0){
						
						// Progress is (bundles downloaded so far + fraction) / number of uncached
						// bundles, e.g. one done and the next at 0.5 with 4 uncached gives 0.375.
						// It is only reported once something needs downloading, so a fully cached
						// set never divides by zero.
						isDownloaded = true;
						Loading.updateProgress( (downloadedNum + progress) / cacheNum );
					}
				},
				delegate{
					Debug.Log ("Error : 偉人 " + info.id + " のLive2dの初期化に失敗しました");
					ErrorModalManager.show(
						new Error(){
							messages = new List<string>{GameTextsAssetManager.getText("偉人 " + info.id + " のLive2dの初期化に失敗しました")}
						},
						GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_LIVE2D,
						null,
						ErrorModalManager.ErrorType.UNEXPECTED
					);
				}
			);

			while(_greatMans[i] == null){
				yield return null;
			}
			// A model counts as downloaded only if it reported any progress, so cached models
			// don't advance the loader.
			if(isDownloaded) downloadedNum++;
			_greatMans[i].isMouthControl = false;
			_greatMans[i].draw();
			_greatMans[i].startMotion("idle", false, false);

			GreatManConfig.Config config = GreatManConfigManager.getConfig( info.id );
				
			Transform greatManTF = _greatMans[i].transform;
			greatManTF.SetParent(_greatManTFs[i]);
			// The model keeps its configured vertical offset inside its container, which stays at
			// the origin until changeShowGreatMan positions it.
			greatManTF.localPosition = new Vector3(0, config.position_y, 0);
		}

		// アクションマネージャーの初期化
		bool isDoneInitAction = false;
		_actionManager = GreatManActionManager.create ();
		// The action manager loads data for the four situations this scene plays. The scene is not
		// initialised until its callback fires.
		_actionManager.initActions (new GreatManActionManager.Situation[]{
			GreatManActionManager.Situation.enter,
			GreatManActionManager.Situation.tap,
			GreatManActionManager.Situation.decide,
			GreatManActionManager.Situation.profile
		}, delegate() {
			isDoneInitAction = true;
		});

		while(!isDoneInitAction){
			yield return null;
		}

		// シーンを初期化
		initScene();

		// 偉人の再生初期化
		changeShowGreatMan();

		// 全部の偉人の初期化が完了したら
		Loading.hide( delegate{
				
			// On a first visit the player goes straight into SELECT mode with the tutorial button
			// and main menu disabled, so a favorite must be chosen; changeMode also disables
			// cancel in that case.
			if(GameManager.gameManager.isFirst){
				changeMode(Mode.SELECT);
				_tutorialBtn.gameObject.SetActive(false);
				mainMenu.setAllBtnInteractable(false);
			}else{
				changeMode(Mode.DEFAULT);
			}
		});
	}

	/// <summary>
	/// Snaps the carousel back to the favorite. It becomes the centred, active model at the origin,
	/// and every other container is parked at +_positionValue and deactivated one frame later by
	/// hideGreatMan. Because _currentShowGreatManNo is reset, any model browsed in SELECT mode is
	/// dropped.
	/// </summary>
	private void changeShowGreatMan()
	{
		_currentShowGreatManNo = _favoriteGreatManNo;
		
		for (int i = 0; i < _greatMans.Length; i++) {
			
			if (_currentShowGreatManNo == i) {
				_greatManTFs[i].localPosition = Vector3.zero;
				_greatManTFs [i].gameObject.SetActive (true);
				_isPlayingMotion = false;
			} else {
				_greatManTFs [i].localPosition = new Vector3(_positionValue, 0, 0);
				
				StartCoroutine (hideGreatMan (_greatManTFs [i].gameObject));
			}
		}
	}

	private IEnumerator hideGreatMan(GameObject go)
	{
		yield return null;
		go.SetActive (false);
	}

	/// <summary>
	/// Switches the visible UI and header for the mode. DEFAULT re-centres the favorite through
	/// changeShowGreatMan, while SELECT keeps the current model and plays its enter action with
	/// isForcibly set.
	/// </summary>
	private void changeMode(Mode mode)
	{
		// モードの切り替え
		switch (mode) {
			// デフォルト偉人表示状態
		case Mode.DEFAULT:
			_mode = Mode.DEFAULT;

			_favoriteGreatManNameText.text = GameTextsAssetManager.getText("scene_greatman_label_favorite_greatman_name")
				+ _greatManInfos [_favoriteGreatManNo].name;
			
			SceneHeader.setTitle (GameTextsAssetManager.getText ("scene_header_greatman"));
			
			_defaultModeUI.SetActive (true);
			_selectModeUI.SetActive (false);
			
			changeShowGreatMan ();
			
			break;
			// 偉人選択状態
		case Mode.SELECT:
			_mode = Mode.SELECT;
			changeSelectedGreatManNameText();
			SceneHeader.setTitle (GameTextsAssetManager.getText ("scene_header_select_greatman"));
			if(GameManager.gameManager.isFirst){
				_selectCancelBtn.interactable = false;
			}
			_defaultModeUI.SetActive (false);
			_selectModeUI.SetActive (true);
			_actionManager.isForcibly = true;
			_actionManager.playAction(_greatManInfos [_currentShowGreatManNo].id, GreatManActionManager.Situation.enter, _greatMans [_currentShowGreatManNo]);
			break;
		}
	}

	private void changeSelectedGreatManNameText()
	{
		_selectedGreatManNameText.text = this._greatManInfos [_currentShowGreatManNo].name + "\n"
				+ GameTextsAssetManager.getText("scene_greatman_label_selected_greatman_name");
	}

	/// <summary>
	/// Slides the centred model out and its neighbour in. For Left, the next index (current+1) is
	/// placed at +6.4 and both containers move by -6.4, ending at -6.4 and 0. Right mirrors this:
	/// current-1 is placed at -6.4 and both containers move by +6.4.
	/// </summary>
	private void moveGreatMans(string side)
	{
		if (_mode != Mode.SELECT) {
			return;
		}
		
		if (_isMove) {
			return;
		}
		_isMove = true;
		
		int length = _greatManInfos.Count;
		float fromValue = _positionValue;
		float toValue = _positionValue;
		int nextNo = 0;

		if (side == "Left") {
			fromValue = -fromValue;
			nextNo = _currentShowGreatManNo + 1;
		} else {
			toValue = -toValue;
			nextNo = _currentShowGreatManNo - 1;
		}

		// Indexes wrap at both ends. With 3 entries, Left from index 2 gives 3, which becomes 0,
		// and Right from 0 gives -1, which becomes 2.
		if (nextNo < 0) {
			nextNo = length - 1;
		}
		if (nextNo >= length) {
			nextNo = 0;
		}

		onCompleteMoveParam ocParams = new onCompleteMoveParam ();
		ocParams.current = _currentShowGreatManNo;
		ocParams.next = nextNo;

		Transform next = _greatManTFs [nextNo];
		next.localPosition = new Vector3 (toValue, 0, 0);
		next.gameObject.SetActive (true);
		_isPlayingMotion = false;
		
		_greatMans [_currentShowGreatManNo].startMotion ("idle", false, false);

		iTween.MoveBy (_greatManTFs [_currentShowGreatManNo].gameObject, iTween.Hash (
			"x", fromValue,
			"time", 0.5f)
		);
		// Only this tween has a completion callback; both tweens take 0.5s, so it marks the end of
		// the whole slide. iTween calls completeMoveGreatMans by name on this object, so renaming
		// that method would stop the slide from completing and leave _isMove set.
		iTween.MoveBy (next.gameObject, iTween.Hash (
			"x", fromValue,
			"time", 0.5f,
			"oncomplete", "completeMoveGreatMans",
			"oncompletetarget", this.gameObject,
			"oncompleteparams", ocParams)
		);
	}

	/// <summary>
	/// The old centred container is deactivated before the index moves on. Then the name text
	/// updates, slides are unlocked, and the new model plays its enter action.
	/// </summary>
	private void completeMoveGreatMans(onCompleteMoveParam ocParams)
	{
		_greatManTFs [_currentShowGreatManNo].gameObject.SetActive (false);
		
		_currentShowGreatManNo = ocParams.next;
		
		changeSelectedGreatManNameText ();
		_isMove = false;

		_actionManager.isForcibly = true;
		_actionManager.playAction (_greatManInfos [_currentShowGreatManNo].id, GreatManActionManager.Situation.enter, _greatMans [_currentShowGreatManNo]);
	}


	// 決定ボタンタッチ時のハンドラ
	private void onClickDecideSelectBtn()
	{
		// Ignored while a slide is still running, as its completion changes the shown model.
		if (_isMove) return;
		// Guests store the choice in local save data. A fresh Guest is written when none exists or
		// on the first visit; otherwise only its favorite id changes.
		if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST) {
			// ゲストの場合
			SaveDataManager.load<Guest>(
				"guest_user_data", delegate(object obj) {

				Guest guest = null;

				Debug.Log("_currentShowGreatManNo : " + _currentShowGreatManNo);
				if(obj == null || GameManager.gameManager.isFirst){
					guest = new Guest();
					guest.favoriteGreatManId = _greatManInfos[_currentShowGreatManNo].id;
				}else{

					guest = (Guest) obj;
					guest.favoriteGreatManId = _greatManInfos[_currentShowGreatManNo].id;
				}

				SaveDataManager.save(
					guest,
					"guest_user_data",
					delegate{
						// On the first visit the flag is cleared and the Announce scene is loaded
						// with onLogin set.
						if(obj == null || GameManager.gameManager.isFirst){
							GameManager.gameManager.isFirst = false;
							loadScene("Announce", new Dictionary<string, string>{ {"onLogin", "true"} });
						}
						changeMode(Mode.DEFAULT);
					},
					delegate{
						ErrorModalManager.show(new Error(){
							messages = new List<string>{GameTextsAssetManager.getText("error_modal_message_savedata")}
						}, GameDefine.ERROR_CODE_SAVE_DATA, delegate{}, ErrorModalManager.ErrorType.UNEXPECTED);
					}
				);
			}, delegate{
					ErrorModalManager.show(new Error(){
						messages = new List<string>{GameTextsAssetManager.getText("error_modal_message_savedata")}
					}, GameDefine.ERROR_CODE_SAVE_DATA, delegate{}, ErrorModalManager.ErrorType.UNEXPECTED);
			});
			
		} else if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.LANVETRO_PC || GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.LANVETRO_NON_PC) {

			// ミクシィログインの場合場合
			Dictionary<object, object> parametors = null;
			// A first platform login registers the user with the chosen favorite. The returned
			// code and api_code are saved to user_data, and api_code is also kept on the
			// GameManager for later requests.
			if(GameManager.gameManager.isFirst){
				int id = _greatManInfos[_currentShowGreatManNo].id;
				parametors = new Dictionary<object, object> {
					{"favorite_greatman_id", id},
					{"platform_user_id", GameManager.gameManager.lanvetroUserId}
				};
				Debug.Log("ユーザー登録");

				ApiAccessor.request("user", parametors, delegate(Results results ) {

					Debug.Log("status : " + results.core.status);
					Debug.Log("Code : " + results.success.code);
					Debug.Log("Api_code : " + results.success.api_code);
					
					// 取得したデータをセーブ
					UserData userData = null;
					
					SaveDataManager.load<UserData>("user_data", delegate( object objects ) {
						
						if(objects == null){
							userData = new UserData();
						}else{
							userData = (UserData) objects;
						}
						
						userData.code = results.success.code;
						userData.api_code = results.success.api_code;
						GameManager.gameManager.apiCode = results.success.api_code;
						
						SaveDataManager.save(userData, "user_data", delegate {
							GameManager.gameManager.isFirst = false;
							loadScene("Announce", new Dictionary<string, string>{ {"onLogin", "true"}, {"loginDate", results.core.server_datetime} });
						},
							delegate{
							ErrorModalManager.show(new Error(){
								messages = new List<string>{GameTextsAssetManager.getText("error_modal_message_savedata")}
							}, GameDefine.ERROR_CODE_SAVE_DATA, delegate{}, ErrorModalManager.ErrorType.UNEXPECTED);
						});
						
					}, delegate {
						ErrorModalManager.show(new Error(){
							messages = new List<string>{GameTextsAssetManager.getText("error_modal_message_savedata")}
						}, GameDefine.ERROR_CODE_SAVE_DATA, delegate{}, ErrorModalManager.ErrorType.UNEXPECTED);
					});
					
				}, delegate(Results results) {
					// The API error modal's callback runs this whole handler again, repeating the
					// request with whichever character is shown at that moment.
					ErrorModalManager.show(results.errors, results.core.status, delegate{
						onClickDecideSelectBtn();
					}, ErrorModalManager.ErrorType.API);

				}, ApiAccessor.TYPE.POST, true);
				
			}else{

				// Later changes post the new favorite together with the stored api_code.
				parametors = new Dictionary<object, object> {
					{"favorite_greatman_id", _greatManInfos[_currentShowGreatManNo].id},
					{"api_code", GameManager.gameManager.apiCode}
				};
				
				ApiAccessor.request("user/change_favorite_greatman", parametors, delegate(Results results ) {

					// The favorite id comes from the server response, and its master-list index
					// replaces _favoriteGreatManNo, so the DEFAULT switch below centres the newly
					// chosen model.
					GameManager.gameManager.favorite_greatman_id = results.success.favorite_greatman_id;

					int favoriteId = results.success.favorite_greatman_id;
					Debug.Log (favoriteId);
					_favoriteGreatManNo = MasterDataManager.greatManInfos.FindIndex(delegate(JsonDeserialization.GreatManInfo info) {
						return info.id == favoriteId;
					});
					Debug.Log("change favorite : " + favoriteId);
					
					_actionManager.isForcibly = true;
					// The decide action plays on the model still centred, just before changeMode
					// re-centres the favorite.
					_actionManager.playAction(favoriteId, GreatManActionManager.Situation.decide, _greatMans[_currentShowGreatManNo]);
					changeMode(Mode.DEFAULT);

				}, delegate(Results results) {
					ErrorModalManager.show(results.errors, results.core.status, delegate{
						onClickDecideSelectBtn();
					}, ErrorModalManager.ErrorType.API);
					
				}, ApiAccessor.TYPE.POST, true);
			}
		}
	}

	// キャンセルボタンタッチ時のハンドラ
	private void onClickCancelSelectBtn()
	{	
		// Cancel is ignored mid-slide; otherwise DEFAULT mode re-centres the unchanged favorite.
		if (_isMove) return;
		changeMode (Mode.DEFAULT);
	}

	/// <summary>
	/// Opens a modal with the favorite's profile image. Browsing inside it changes only
	/// _currentShowProfileImgNo and leaves the carousel untouched.
	/// </summary>
	private void showProfileModal()
	{
		_currentShowProfileImgNo = _favoriteGreatManNo;

		InertFilter.show (this.canvas, false);

		Modal modal = Modal.create (this.canvas);
		modal.setHeaderText (GameTextsAssetManager.getText ("scene_greatman_modal_profile_header"));

		Image profileImage = modal.addImage (
			ProfileImageAssetManager.getSprite (_greatManInfos [_currentShowProfileImgNo].id),
			new Vector2 (GameDefine.PROFILE_IMG_SIZE_WIDTH, GameDefine.PROFILE_IMG_SIZE_HEIGHT)
		);
		profileImage.raycastTarget = false;
		modal.addButton (GameTextsAssetManager.getText ("scene_greatman_modal_profile_btn_ok"), delegate() {
				
			// The input filter shown above is removed only after the close animation finishes.
			modal.onCompleteClose.Add(delegate{
				InertFilter.hide();
			});
			modal.close ();
		}, Modal.ButtonColor.GREEN);

		// Swipe handling and arrow guides are created once the modal finishes opening and torn
		// down when it starts closing, so they exist only while it is open.
		modal.onCompleteOpen = delegate() {

			// モーションを再生
			_actionManager.playAction(_greatManInfos [_currentShowProfileImgNo].id, GreatManActionManager.Situation.profile, null);

			TouchEventManager touchEventManager = modal.gameObject.AddComponent<TouchEventManager> ();
		
			// スワイプガイドの生成
			GameObject swipeGideArrowObj = (GameObject) Instantiate(Resources.Load("Prefabs/UI/SwipeGideArrows"));
			Transform swipeGideArrowTF = swipeGideArrowObj.transform;
			// The arrows are parented to the scene canvas rather than the modal, which is why
			// onStartClose destroys them explicitly.
			swipeGideArrowTF.SetParent(canvasTF);
			swipeGideArrowTF.localScale = Vector3.one;
			swipeGideArrowTF.localPosition = Vector3.zero;
			
			Button arrowLeft = swipeGideArrowTF.FindChild ("ArrowLeft").GetComponent<Button> ();
			Button arrowRight = swipeGideArrowTF.FindChild ("ArrowRight").GetComponent<Button> ();
			// Guests get neither arrows nor swipe handlers, so they see only their favorite's
			// profile.
			if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST) {
				arrowLeft.gameObject.SetActive(false);
				arrowRight.gameObject.SetActive(false);
			} else {

				// Swiping right or pressing the left arrow steps back one character; swiping left
				// or pressing the right arrow steps forward.
				touchEventManager.onSwipeRight = delegate {

					changeProfileImage (profileImage, -1);
				};
				touchEventManager.onSwipeLeft = delegate {

					changeProfileImage (profileImage, 1);
				}; 

				arrowLeft.onClick.AddListener (delegate {

					changeProfileImage (profileImage, -1);
				});
				arrowRight.onClick.AddListener (delegate {
					
					changeProfileImage (profileImage, 1);
				}); 
			}
			
			modal.onStartClose.Add(delegate {
				
				Destroy(swipeGideArrowObj);
				swipeGideArrowObj = null;
				
				Destroy(touchEventManager);
				touchEventManager = null;
			});
		};

		modal.open (false);
	}
	
	/// <summary>
	/// Steps the profile index by side with wrap-around over the master list; for example, with 4
	/// entries, -1 from 0 gives 3. The sprite and the profile action both use the new index.
	/// </summary>
	private void changeProfileImage(Image image, int side)
	{
		_currentShowProfileImgNo = _currentShowProfileImgNo + side;
		
		if (_currentShowProfileImgNo < 0) {
			_currentShowProfileImgNo = MasterDataManager.greatManInfos.Count - 1;
		}

		if (_currentShowProfileImgNo > MasterDataManager.greatManInfos.Count - 1) {
			_currentShowProfileImgNo = 0;
		}

		int id = MasterDataManager.greatManInfos [_currentShowProfileImgNo].id;
		image.sprite = ProfileImageAssetManager.getSprite (id);

		_actionManager.playAction(_greatManInfos [_currentShowProfileImgNo].id, GreatManActionManager.Situation.profile, null);
	}
	
	/// <summary>
	/// Loads the favorite's stories first and shows the view and header only in the callback; the
	/// filter blocks input until then.
	/// </summary>
	private void showStories()
	{	
		InertFilter.show (this.canvas, true);
		_currentShowStoryGreatManNo = _favoriteGreatManNo;

		updateStorieViewContent (_currentShowStoryGreatManNo, string.Empty, delegate
		{
			SceneHeader.setTitle (GameTextsAssetManager.getText ("scene_header_greatman_ministorylist"));
			_storiesViewObj.SetActive (true);
			InertFilter.hide ();
		});
	}

	/// <summary>
	/// Fills the stories view for one character. Guests read the master story list and get no pager
	/// updates, while other logins fetch one page from the server. onDone may be null and runs once
	/// the contents are set.
	/// </summary>
	private void updateStorieViewContent(int greatManNo, string pageUrl, UnityAction onDone)
	{
		// ゲストプレイの場合
		if(GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST){

			List<Story> stories = MasterDataManager.storyMaster;

			SaveDataManager.load<Guest>("guest_user_data", delegate(object obj) {

				// When guest save data exists, the story from the last lottery is marked obtained
				// with quantity 1 in the list before display.
				if(obj != null){
					Guest guest = (Guest) obj;
					int obtainedId = guest.last_obtained_lotterie.story.id;
					int index = stories.FindIndex(delegate(Story s) {
						return s.id == obtainedId;
					});
					if(index > -1){
						stories[index].is_obtained = 1;
						stories[index].user_quantity = 1;
					}

					_storiesView.updateContents(greatManNo, stories);
					if(onDone != null){
						onDone();
					}
				}else{
					_storiesView.updateContents(greatManNo, stories);
					if(onDone != null){
						onDone();
					}
				}

			}, delegate {

				// A failed load still shows the list, so the view opens anyway.
				_storiesView.updateContents(greatManNo, stories);
				if(onDone != null){
					onDone();
				}
			});
			
		}else{

			Dictionary<object, object> parametors = new Dictionary<object, object>(){
				{"api_code", GameManager.gameManager.apiCode}
			};

			// An empty pageUrl means the first page, built from the character's id; for example,
			// id 12 gives /greatmen/12/stories?page=1. Otherwise the server's link is used as is.
			string method = string.Empty;
			if( pageUrl == string.Empty){
				method = "/greatmen/id/stories";
				method = method.Replace("id", MasterDataManager.greatManInfos [greatManNo].id.ToString());
				method += "?page=1";
			}else{
				method = pageUrl;
			}
			
			ApiAccessor.request(method, parametors, delegate(Results results) {
				
				List<Story> stories = results.success.stories;

				string nextUrl = results.success.links.next;
				string prevUrl = results.success.links.prev;
				
				// An empty next or prev link disables that side of the pager and clears its
				// handler, so an earlier character's link cannot fire.
				if(nextUrl == string.Empty){
					_storiesView.pager.setButtonInterractable(Pager.Side.RIGHT, false);
					_storiesView.pager.onClickRightBtn = null;
				}else{

					Debug.Log ("RIGHT : " + nextUrl);
					_storiesView.pager.setButtonInterractable(Pager.Side.RIGHT, true);
					_storiesView.pager.onClickRightBtn = delegate{
						// Page links keep the character being browsed.
						updateStorieViewContent(greatManNo, nextUrl, null);
					};
				}
				
				if(prevUrl == string.Empty){
					_storiesView.pager.setButtonInterractable(Pager.Side.LEFT, false);
					_storiesView.pager.onClickLeftBtn = null;
				}else{
					Debug.Log (prevUrl);
					_storiesView.pager.setButtonInterractable(Pager.Side.LEFT, true);
					_storiesView.pager.onClickLeftBtn = delegate{
						updateStorieViewContent(greatManNo, prevUrl, null);
					};
				}
				
				PageStatus pageStatus = results.success.page_status;
				// Shows the position as current over last, e.g. 2 / 5.
				_storiesView.pager.setText(pageStatus.current + " / " + pageStatus.last); 
				
				_storiesView.updateContents(greatManNo, stories);
				
				// Each response creates a bonus manager for the collecting bonus it carries, and
				// the manager is destroyed once remunerate finishes.
				CollectingBonusManager bonusManager = CollectingBonusManager.create();
				bonusManager.init(results.success.collecting_bonus);
				bonusManager.remunerate(delegate{
					Destroy(bonusManager.gameObject);
				});
				
				if(onDone != null){
					onDone();
				}
				
			}, delegate(Results results) {

				ErrorModalManager.show(results.errors, results.core.status, delegate{

					// The retry repeats the same request with the same arguments, including
					// onDone, so a first-time open still reveals the view after success.
					updateStorieViewContent(greatManNo, pageUrl, onDone);

				}, ErrorModalManager.ErrorType.API);
				
			}, ApiAccessor.TYPE.POST, true);
		}
	}

	/// <summary>
	/// Adds side to current and wraps over the master list count. Any value below 0 becomes the
	/// last index and any value past the end becomes 0; with 5 entries, 4 + 1 gives 0 and 0 - 1
	/// gives 4.
	/// </summary>
	private int getPrevNextNo(int current, int side)
	{
		int result = current + side;

		if (result < 0) {
			result = MasterDataManager.greatManInfos.Count - 1;
		}
		
		if (result > MasterDataManager.greatManInfos.Count - 1) {
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Hides the scene canvas and the favorite's model while StoryDetail is loaded additively. The
	/// onUnloadScene callback registered first restores both when that scene unloads.
	/// </summary>
	private void showStoryDetail(Story story)
	{
		// ストーリー詳細を閉じた時の処理を登録
		GameManager.gameManager.onUnloadScene = delegate {
			canvas.gameObject.SetActive(true);
			_greatManTFs[_favoriteGreatManNo].gameObject.SetActive(true);
			Debug.Log("End story detail");
		};

		_greatManTFs [_favoriteGreatManNo].gameObject.SetActive (false);
		loadSceneAdd ("StoryDetail", story);
		canvas.gameObject.SetActive (false);
	}

	public void playMiniStory(Story story)
	{
		Loading.show();
		// The main camera's orthographic size is 568 during the story and goes back to 5 when it
		// ends; the canvas and models stay hidden meanwhile.
		Camera.main.orthographicSize = 568;
		canvas.gameObject.SetActive (false);
		_live2dModelsContainer.SetActive (false);

		StoryViewer viewer = StoryViewer.create ();
		// The viewer's pause and resume requests are forwarded to the Live2D time manager.
		viewer.onPause = delegate {
			pause ();
		};
		viewer.onResume = delegate {
			resume ();
		};

		viewer.play(story.greatman_id, story.id, delegate{
			Camera.main.orthographicSize = 5f;
			canvas.gameObject.SetActive (true);
			_live2dModelsContainer.SetActive (true);
			// If the story ended while paused, the time manager is resumed so the models animate
			// again.
			if(_timeManager.isPause){
				resume();
			}
			Debug.Log ("End play story");
		});
	}

	/// <summary>
	/// Pausing goes through the Live2D time manager, whose isPause flag playMiniStory checks when a
	/// story ends.
	/// </summary>
	public void pause()
	{
		_timeManager.pause();
	}

	public void resume()
	{
		_timeManager.resume();
	}
}
