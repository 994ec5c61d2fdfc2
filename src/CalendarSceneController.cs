/*
 * Drives a monthly stamp calendar scene that has a main view, a reward view and a storehouse view,
 * and switches between them. Start optionally asks for push permission, then signIn loads the
 * user's story lotteries, from a local guest save or from the session/sign_in API. If the user has
 * a login-bonus story due today, it plays first through playMiniStory, and the calendar is built
 * by initScene only after the story ends. Otherwise initScene runs at once. Paging through months
 * goes through updateCalendar, which uses isTouchEnabled on the calendar manager as a busy flag.
 * The fields _dateNow and _dateShow hold today and the month on screen, and most header titles and
 * button states are derived from them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;
using static GameDefine;
using JsonDeserialization;

public class CalendarSceneController : SceneController
{

    /// <summary>
    /// Stamps shown on the calendar for the current month. Guests hold at most the one saved
    /// lotterie; other users get the list from sign-in. changeView also passes its Count to the
    /// reward view.
    /// </summary>
    private List<Lotterie> _userStoryLotteries;
    /// <summary>
    /// Today's login-bonus lotterie. It is kept apart from _userStoryLotteries while its story
    /// plays, and added back once the stamp effect finishes. It stays null for guests.
    /// </summary>
    private Lotterie _loginBonusLotterie;
    private StampBonus _userStampBonus;//ログインボーナスを管理するもの。

    /// <summary>
    /// Each value's integer matches an index in _viewTFs: MAIN is 0, REWARD is 1 and WAREHOUSE is
    /// 2. Reordering either the enum or the array breaks the show/hide loop at the end of
    /// changeView.
    /// </summary>
    private enum View
    {
        MAIN,
        REWARD,
        WAREHOUSE,
    }
    private Calendar.CalenderManager _calendarManager;
    private Pager _calendarPager;

    //偉人お気に入り用
    private Button _backPresentMonthBtn;
    private StorehouseButton _wareHouseBtn;

    private int _favoriteGreatManId;
    private GreatManIcon _favoriteGreatManIcon;
    private Text _favoriteGreatManNameText;
    private Button _gotoGreatManSceneBtn;

    /// <summary>
    /// Taken from the server's server_datetime for signed-in users, and from the device clock
    /// (DateTime.Now) for guests.
    /// </summary>
    private DateTime _dateNow; //本日
    /// <summary>
    /// Moves by whole months through updateCalendar. It starts equal to _dateNow in initScene.
    /// </summary>
    private DateTime _dateShow; //表示中の月
    /// <summary>
    /// Set just before a login-bonus story plays. It makes the end-of-story callback in
    /// playMiniStory build the scene, play the stamp effect and save. It is cleared there, so later
    /// stamp taps only replay the story.
    /// </summary>
    private bool _isLoginBonus = false; //ログインボーナスか否か

    private Button _tapToNextBtn;
    private Button _showRewardViewBtn;

    //Views
    private Transform _mainViewTF;
    private Transform _rewardViewTF;
    private Scenes.Calendar.RewardView _rewardView;
    private Transform _storeHouseViewTF;
    private Scenes.Calendar.StoreHouseView _storeHouseView;
    private Transform[] _viewTFs;

    /// <summary>
    /// Created during non-guest sign-in. It is destroyed after remunerate completes, so it is
    /// absent for guests.
    /// </summary>
    private RewardManager _rewardManager;

    /// <summary>
    /// Paused and resumed by the story viewer's onPause/onResume callbacks.
    /// </summary>
    private Live2dTimeManager _timeManager;


    //チュートリアル
    private Button _tutorialBtn;
    private GameObject _tutorialBtnObj;

    /// <summary>
    /// Looks up scene objects only. Listeners are attached later in initScene, once the sign-in
    /// data exists.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _timeManager = Live2dTimeManager.create();

        _mainViewTF = canvasTF.FindChild("MainView");
        _rewardViewTF = canvasTF.FindChild("RewardView");
        _storeHouseViewTF = canvasTF.FindChild("StoreHouseView");

        // The order here must follow the View enum, because changeView activates
        // _viewTFs[(int)view].
        _viewTFs = new Transform[]
        {
            _mainViewTF,
            _rewardViewTF,
            _storeHouseViewTF,
        };

        _calendarManager = _mainViewTF.FindChild("CalendarManager").GetComponent<Calendar.CalenderManager>();

        _wareHouseBtn = _mainViewTF.FindChild("StorehouseButton").GetComponent<StorehouseButton>();
        // Hidden until initScene confirms a non-guest login, since guests have no storehouse.
        _wareHouseBtn.gameObject.SetActive(false);

        //TutorialButton
        _tutorialBtnObj = canvasTF.FindChild("TutorialButton").gameObject;

        //TapGide
        _tapToNextBtn = canvasTF.FindChild("TapGide").GetComponent<Button>();
        // Stays hidden until the non-guest stamp save succeeds. Tapping it then hands out rewards.
        _tapToNextBtn.gameObject.SetActive(false);
    }

    protected override void Start()
    {
        base.Start();

        // The loading indicator is hidden at the end of initScene, so it stays up through push
        // registration, sign-in and any login-bonus story.
        Loading.show();

        //PUSH認可
        if (GameManager.gameManager.loginType != GameDefine.LOGIN_TYPE.GUEST)
        {
            Debug.Log("PUSH通知認可ロジック");
            // Setup and sign-in wait for registerPushNotification's callback. On platforms other
            // than iPhone and Android, that callback runs immediately.
            registerPushNotification(() =>
            {
                changeView(View.MAIN);
                Init();
                signIn();
            });
        }
        else
        {
            //ゲスト = 端末にログインデータ保存
            changeView(View.MAIN);
            Init();
            signIn();
        }
    }

    // Login
    private void signIn()
    {
        // Guests are handled locally from the "guest_user_data" save. Everyone else goes through
        // the session/sign_in API.
        if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST)
        {
            //ゲストログイン

            _dateNow = DateTime.Now;

            Debug.Log("カレンダー：ゲストログイン");

            SaveData.SaveDataManager.load<SaveData.Guest>("guest_user_data",
                (object obj) =>
                {
                    // A missing save is treated as a first visit: a fresh Guest record whose
                    // favourite great man id is 1.
                    SaveData.Guest data = null;
                    if (obj == null)
                    {
                        data = new SaveData.Guest();

                        //初回アクセスの偉人
                        data.favoriteGreatManId = 1;
                    }
                    else
                    {
                        data = (SaveData.Guest)obj;
                    }

                    GameManager.gameManager.favorite_greatman_id = data.favoriteGreatManId;

                    //偉人アイコンとかもろもろの情報を保管する
                    _favoriteGreatManId = GameManager.gameManager.favorite_greatman_id;

                    //ストーリー
                    _userStoryLotteries = new List<Lotterie>();

                    // Today's date in unpadded year/month/day form, for example "2016/7/5". It
                    // must match the format playMiniStory saves in last_obtained_lotterie.date, or
                    // the comparison below never matches.
                    string oneDateBefore = _dateNow.Year.ToString() + "/" + _dateNow.Month.ToString() + "/" + _dateNow.Day.ToString();

                    // Draws a new story when nothing was saved yet or the saved lotterie is from
                    // another day. A lotterie saved for today is just shown as a stamp.
                    if (data.last_obtained_lotterie == null ||
                        data.last_obtained_lotterie.date != oneDateBefore)
                    {
                        //ストーリーの中からランダムで出す
                        int _rundomStoryNum = UnityEngine.Random.Range(0, MasterDataManager.storyMaster.Count);

                        // Only the story of this lotterie is used here. The record that gets saved
                        // is rebuilt in playMiniStory after the stamp effect.
                        Lotterie _lotterie = new Lotterie();
                        _lotterie.story = MasterDataManager.storyMaster[_rundomStoryNum];
                        _lotterie.date = _dateNow.Year.ToString() + "/" + _dateNow.Month.ToString() + "/" + _dateNow.Day.ToString();
                        // The id is year, month and day concatenated without padding. For 2016/7/5
                        // that is "201675", which parses to 201675.
                        _lotterie.id = int.Parse(_dateNow.Year.ToString() + _dateNow.Month.ToString() + _dateNow.Day.ToString());

                        //ミニストーリーが再生されます。
                        _isLoginBonus = true;
                        // Requires storyMaster to be non-empty, because Random.Range(0, Count)
                        // with integer bounds excludes Count.
                        playMiniStory(_lotterie.story);
                    }
                    else
                    {
                        // The login bonus was already taken today. The saved lotterie becomes the
                        // only stamp shown, and the scene is built without a story.
                        _userStoryLotteries.Add(data.last_obtained_lotterie);

                        initScene();
                    }
                },
                () =>
                {
                    //データ読み込みに失敗
                    Error error = new Error();
                    error.messages = new List<string>() { GameTextsAssetManager.getText("error_modal_message_savedata") };
                    ErrorModalManager.show(error, ERROR_CODE_SAVE_DATA, null, ErrorModalManager.ErrorType.UNEXPECTED);
                }
            );
        }
        else
        {
            //ゲストログインではない場合
            var _params = new Dictionary<object, object>()
            {
                { "api_code", GameManager.gameManager.apiCode },
            };
            // Sign-in returns the lotteries, warehouse counts, favourite great man, calendar
            // events and reward data. All of these must be stored before LoginBonusManager.get
            // runs its callback, because initScene reads them.
            ApiAccessor.request("session/sign_in", _params, (Results results) =>
            {
                // FindLast returns null when no bonus has a non-empty gotten_date.
                _userStoryLotteries = results.success.story_lotteries;

                //報酬
                _userStampBonus = results.success.stamp_bonus.FindLast(bonus => bonus.gotten_date != string.Empty);

                //サーバーの日時をDate型に変換
                _dateNow = DateTime.Parse(results.core.server_datetime);

                //ストレージボタンに所持数をセット
                _wareHouseBtn.setItemNum(results.success.warehouse_count.current, results.success.warehouse_count.max);

                //偉人情報（お気に入り)
                _favoriteGreatManId = results.success.favorite_greatman_id;
                // Events are set before initScene calls updateContents, so the first month is
                // drawn with them.
                _calendarManager.events = results.success.events;

                //おきにいりの偉人をセット
                GameManager.gameManager.favorite_greatman_id = _favoriteGreatManId;



                _rewardManager = RewardManager.create();
                // Initialised with the same sign-in payload. remunerate is called later, either
                // right away when no bonus is due or after the tap guide following the stamp
                // effect.
                _rewardManager.init(results.success);

                LoginBonusManager _loginBonusManager = LoginBonusManager.create();
                _loginBonusManager.get(_userStoryLotteries, _dateNow,
                    (Lotterie lotterie) =>
                    {
                        // A null lotterie means no login bonus is due today.
                        if (lotterie != null)
                        {
                            //ミニストーリーが再生されます。
                            _isLoginBonus = true;
                            // Removing it keeps today's stamp out of the calendar until
                            // playGetStampEffect draws it; it is counted again from then on.
                            _loginBonusLotterie = lotterie;
                            _userStoryLotteries.Remove(lotterie);
                            playMiniStory(lotterie.story);
                        }
                        else
                        {
                            //初期化処理
                            initScene();

                            //報酬を付与
                            _rewardManager.remunerate(() =>
                            {
                                _tapToNextBtn.gameObject.SetActive(false);
                                Destroy(_rewardManager.gameObject);
                            });
                        }
                    },
                    () =>
                    {
                        //セーブデータ処理
                        Results _results = new Results();
                        _results.core = new Core();
                        _results.core.status = ERROR_CODE_SAVE_DATA;
                        _results.errors = new Error();
                        _results.errors.messages = new List<string>()
                        {
                            "予期しないエラーが発生しました。",
                        };

                        Error error = new Error();
                        error.messages = new List<string>()
                        {
                        GameTextsAssetManager.getText("error_modal_message_savedata")
                        };
                        // The modal's callback just returns, so the scene stays as it is after the
                        // error.
                        ErrorModalManager.show(error, ERROR_CODE_SAVE_DATA, () =>
                        {
                            return;
                        }, ErrorModalManager.ErrorType.UNEXPECTED);
                    }
                );
            }, (Results results) =>
            {
                // A sign-in failure only shows the API error. Loading is not hidden here, because
                // initScene is never reached.
                ErrorModalManager.show(results.errors, results.core.status, null, ErrorModalManager.ErrorType.API);
            }, ApiAccessor.TYPE.POST, true);
        }
    }

    //初期化処理
    private void initScene()
    {

        // initScene adds listeners with AddListener. Calling it a second time would register every
        // button handler again. The shown paths call it once per sign-in: either from signIn or
        // from the end of the login-bonus story.
        _calendarManager.init();

        _dateShow = _dateNow;
        _calendarManager.updateContents(_dateShow, _dateNow, _userStoryLotteries);

        // The pager must be assigned before checkAndSetCalendarLimit runs below, because that
        // method sets its button states.
        _calendarPager = _mainViewTF.FindChild("CalendarPager").GetComponent<Pager>();
        _calendarPager.init();
        // The first callback pages one month back and the second one month forward.
        _calendarPager.setContents(
            () =>
            {
                updateCalendar(-1);
            },
            () =>
            {
                updateCalendar(1);
            }
        );

        // A swipe to the left moves to the next month and a swipe to the right to the previous
        // one, matching the pager's right and left buttons.
        _calendarManager.onSwipeLeft = () =>
        {
            updateCalendar(1);
        };

        _calendarManager.onSwipeRight = () =>
        {
            updateCalendar(-1);
        };

        _calendarManager.onTap = onTapCalendar;

        checkAndSetCalendarLimit();

        //現在月へ戻る
        _backPresentMonthBtn = _mainViewTF.FindChild("BackPresentMonthButton").GetComponent<Button>();
        _backPresentMonthBtn.onClick.AddListener(() =>
        {
            backPresentMonth();
        });
        // Starts disabled because the calendar opens on the current month. updateCalendar toggles
        // it afterwards.
        _backPresentMonthBtn.interactable = false;

        _favoriteGreatManIcon = _mainViewTF.FindChild("FavoriteGreatManPanel/GreatManIcon").GetComponent<GreatManIcon>();
        _favoriteGreatManIcon.init();
        _favoriteGreatManIcon.setImage(_favoriteGreatManId);

        _favoriteGreatManNameText = _mainViewTF.FindChild("FavoriteGreatManPanel/GreatManNameText").GetComponent<Text>();
        // Requires _favoriteGreatManId to exist in greatManInfos. Find returns null otherwise, and
        // reading .name then throws.
        _favoriteGreatManNameText.text = GameTextsAssetManager.getText("scene_calendar_label_favorite_greatman_name") + "\n" + MasterDataManager.greatManInfos.Find(info => info.id == _favoriteGreatManId).name;

        _gotoGreatManSceneBtn = _mainViewTF.FindChild("FavoriteGreatManPanel/GotoGreatManButton").GetComponent<Button>();
        _gotoGreatManSceneBtn.onClick.AddListener(() =>
        {
            loadScene("GreatMan", null);
        });


        _showRewardViewBtn = _mainViewTF.FindChild("ShowRewardViewButton").GetComponent<Button>();
        _showRewardViewBtn.onClick.AddListener(() =>
        {
            changeView(View.REWARD);
        });
        _rewardView = _rewardViewTF.GetComponent<Scenes.Calendar.RewardView>();
        _rewardView.init();
        _rewardView.onClickBackButton = () =>
        {
            changeView(View.MAIN);
        };
        _rewardView.onClickBackTitleButton = () =>
        {
            showBackToTitleModal();
        };

        _storeHouseView = _storeHouseViewTF.GetComponent<Scenes.Calendar.StoreHouseView>();
        _storeHouseView.init();
        // Leaving the storehouse first refreshes the item count on the storehouse button. The view
        // switches to MAIN only once that succeeds.
        _storeHouseView.onClickBackButton = () =>
        {
            updateStoreHouseNum(() =>
            {
                changeView(View.MAIN);
            });
        };

        //tutorialButton
        _tutorialBtn = canvasTF.FindChild("TutorialButton").GetComponent<Button>();
        _tutorialBtn.onClick.AddListener(() =>
        {
            TutorialModal.show(canvas, TUTORIAL_CATEGORY.CALENDAR);
        });

        // The header reads as year, "年", month, "月"; for example, 2016/7 gives "2016年7月".
        SceneHeader.setTitle(_dateNow.Year + "年" + _dateNow.Month + "月");

        //ゲスト以外の場合のみ収納ボタンを表示する。
        if (GameManager.gameManager.loginType != GameDefine.LOGIN_TYPE.GUEST)
        {
            _wareHouseBtn.gameObject.SetActive(true);

            _wareHouseBtn.onClick.AddListener(() =>
            {
                SoundEffectManager.play(SE_FILE_NAME.push);
                changeView(View.WAREHOUSE);
            });
        }

        Loading.hide();
    }


    public void playMiniStory(Story story)
    {
        // The scene canvas is hidden during the story and shown again from the viewer's completion
        // callback.
        Loading.show();

        canvas.gameObject.SetActive(false);

        StoryViewer storyViewer = StoryViewer.create();

        storyViewer.onPause = () =>
        {
            _timeManager.pause();
        };
        storyViewer.onResume = () =>
        {
            _timeManager.resume();
        };

        // Everything below runs when the story ends. Only when _isLoginBonus is set does it go on
        // to build the scene and record today's stamp.
        storyViewer.play(story.greatman_id, story.id, () =>
        {
            canvas.gameObject.SetActive(true);

            var banner = GetComponentInChildren<BannerManager>();
            if (banner != null)
            {
                banner.setBanner();
            }

            if (_isLoginBonus)
            {
                // Blocks input while the stamp effect plays and the save is in progress.
                InertFilter.show(canvas, true);

                _isLoginBonus = false;

                // The calendar is built now rather than in signIn, so today's stamp can be drawn
                // by the effect that follows.
                initScene();

                Debug.Log("Unload scene on Login bonus");
                // The stamp effect is played on today's day of the month with the story just
                // watched.
                _calendarManager.playGetStampEffect(_dateNow.Day, story, () =>
                {
                    // Puts the withheld lotterie back, so it counts for the reward view from now
                    // on.
                    if (_loginBonusLotterie != null)
                    {
                        _userStoryLotteries.Add(_loginBonusLotterie);
                    }
                    //stamp data のsave
                    if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST)
                    {
                        //ゲストはこれで
                        SaveData.SaveDataManager.load<SaveData.Guest>("guest_user_data",
                        (object obj) =>
                        {
                            SaveData.Guest data = null;
                            if (obj == null)
                            {
                                data = new SaveData.Guest();
                            }
                            else
                            {
                                data = (SaveData.Guest)obj;
                            }

                            // Rebuilds today's lotterie with the same unpadded date format that
                            // signIn compares against on the next launch.
                            Lotterie _lotterie = new Lotterie();
                            _lotterie.story = story;
                            _lotterie.id = int.Parse(_dateNow.Year.ToString() + _dateNow.Month.ToString() + _dateNow.Day.ToString());
                            _lotterie.date = _dateNow.Year + "/" + _dateNow.Month + "/" + _dateNow.Day;
                            data.last_obtained_lotterie = _lotterie;

                            // For guests, the input filter is lifted and the first-time calendar
                            // tutorial shown only after the save succeeds.
                            SaveData.SaveDataManager.save(data, "guest_user_data", () =>
                            {
                            InertFilter.hide();

                                TutorialModal.showFirst(canvas, GameDefine.TUTORIAL_CATEGORY.CALENDAR);
                            }, () =>
                            {
                            //データ保存失敗
                            Error error = new Error();
                                error.messages = new List<string>()
                            {
                                GameTextsAssetManager.getText("error_modal_message_savedata")
                            };
                                ErrorModalManager.show(error, ERROR_CODE_SAVE_DATA, null, ErrorModalManager.ErrorType.UNEXPECTED);
                            });
                        },
                        () =>
                        {
                        //読み込み失敗
                        Error error = new Error();
                            error.messages = new List<string>() {
                            GameTextsAssetManager.getText("error_modal_message_savedata")
                        };
                            ErrorModalManager.show(error, ERROR_CODE_SAVE_DATA, null, ErrorModalManager.ErrorType.UNEXPECTED);
                        }
                    );
                    }
                    else
                    {
                        //GUEST以外はこっち
                        SaveData.SaveDataManager.load<SaveData.UserData>("user_data",
                        (object obj) =>
                        {
                            SaveData.UserData data = null;
                            if (obj == null)
                            {
                                data = new SaveData.UserData();
                            }
                            else
                            {
                                data = (SaveData.UserData)obj;
                            }

                            // Non-guests only record the date of the stamp locally. The stamp list
                            // itself comes from the server.
                            data.last_obrained_stamp_date = (_dateNow.Year + "/" + _dateNow.Month + "/" + _dateNow.Day);

                            // After saving, the tap guide is shown. The tap hands out rewards,
                            // hides the guide, shows the first-time tutorial and destroys the
                            // reward manager.
                            SaveData.SaveDataManager.save(data, "user_data", () =>
                            {
                            //LoginBonus情報保存
                            _tapToNextBtn.gameObject.SetActive(true);

                                // Each time this save succeeds, one more listener is added to the
                                // tap guide.
                                _tapToNextBtn.onClick.AddListener(() =>
                                {
                                //報酬を付与
                                _rewardManager.remunerate(() =>
                                    {
                                        _tapToNextBtn.gameObject.SetActive(false);

                                    TutorialModal.showFirst(canvas, GameDefine.TUTORIAL_CATEGORY.CALENDAR);

                                        Destroy(_rewardManager.gameObject);
                                    });
                                });
                            }, () =>
                            {
                            //データ保存失敗
                            Error error = new Error();
                                error.messages = new List<string>()
                                {
                                GameTextsAssetManager.getText("error_modal_message_savedata")
                                };
                                ErrorModalManager.show(error, ERROR_CODE_SAVE_DATA, null, ErrorModalManager.ErrorType.UNEXPECTED);
                            });
                        },
                        () =>
                        {
                        //読み込み失敗
                        Error error = new Error();
                            error.messages = new List<string>()
                            {
                            GameTextsAssetManager.getText("error_modal_message_savedata")
                            };
                            ErrorModalManager.show(error, ERROR_CODE_SAVE_DATA, null, ErrorModalManager.ErrorType.UNEXPECTED);
                        }
                    );

                        // This is placed after the load call rather than inside its callbacks, so
                        // it does not wait for the save to finish.
                        InertFilter.hide();
                    }
                });
            }
        });
    }



    /// <summary>
    /// The side argument is a month offset: -1 and 1 page the calendar, 0 reloads the month on
    /// screen, and backPresentMonth passes larger jumps.
    /// </summary>
    private void updateCalendar(int side)
    {
        // Acts as a busy lock: while a month is loading, further page, swipe or back requests are
        // dropped. Every path that finishes below re-enables touch, including the retry after an
        // API error.
        if (!_calendarManager.isTouchEnabled)
        {
            return;
        }
        _calendarManager.isTouchEnabled = false;

        _dateShow = _dateShow.AddMonths(side);

        checkAndSetCalendarLimit();

        // The back-to-present button is usable only away from the current month. The reward view
        // button is usable only on it.
        if (_dateShow.Year == _dateNow.Year && _dateShow.Month == _dateNow.Month)
        {
            _backPresentMonthBtn.interactable = false;
            _showRewardViewBtn.interactable = true;
        }
        else
        {
            _backPresentMonthBtn.interactable = true;
            _showRewardViewBtn.interactable = false;
        }

        string yrmn;

        //年：yyyy , 月 mm
        yrmn = _dateShow.Year.ToString() + _dateShow.Month.ToString().PadLeft(2, '0');

        if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST)
        {
            //ゲストログイン
            if (_dateNow.Year == _dateShow.Year && _dateNow.Month == _dateShow.Month)
            {
                // When returning to the current month, the stamp list is replaced with the single
                // saved lotterie. The load has no failure callback.
                SaveData.SaveDataManager.load<SaveData.Guest>("guest_user_data",
                (object obj) =>
                    {
                        SaveData.Guest data = (SaveData.Guest)obj;
                        _userStoryLotteries = new List<Lotterie>();
                        _userStoryLotteries.Add(data.last_obtained_lotterie);
                    },
                    null
                );
            }

            // For guests, any month other than the current one is drawn with the same
            // _userStoryLotteries list.
            _calendarManager.updateContents(_dateShow, _dateNow, _userStoryLotteries);

            SceneHeader.setTitle(_dateShow.Year + "年" + _dateShow.Month + "月");

            _calendarManager.isTouchEnabled = true;
        }
        else
        {
            Debug.Log("スタンプ状況取得");

            var _params = new Dictionary<object, object>()
        { 
            { "api_code",GameManager.gameManager.apiCode },
            //取得する年月（例：201607）
            { "years", int.Parse(yrmn) },
        };
            ApiAccessor.request("stamps", _params, (Results results) =>
            {
                // The fetched lotteries go only to the calendar. The field _userStoryLotteries
                // keeps the sign-in list, which the reward view's count reads.
                var userStoryLotteries = results.success.user_story_lotteries;
                
                _calendarManager.events = results.success.events;
                _calendarManager.updateContents(_dateShow, _dateNow, userStoryLotteries);
                SceneHeader.setTitle(_dateShow.Year + "年" + _dateShow.Month + "月");

                _calendarManager.isTouchEnabled = true;
            }, (Results results) =>
            {
                // After the error modal closes, the lock is released and the same month is
                // requested again with offset 0.
                ErrorModalManager.show(results.errors, results.core.status, ()=>
                {
                    _calendarManager.isTouchEnabled = true;
                    updateCalendar(0);
                }, ErrorModalManager.ErrorType.API);
            }, ApiAccessor.TYPE.POST, true);
        }
    }

    //現在月へ戻る
    public void backPresentMonth()
    {
        // Signed month distance from today to the month on screen. For example, showing 2017/2
        // when today is 2016/11 gives 1×12 + (2−11) = 3, so updateCalendar(-3) is called.
        int _monthBetweenDateShowNow = (_dateShow.Year - _dateNow.Year) * 12 + (_dateShow.Month - _dateNow.Month);

        updateCalendar(-_monthBetweenDateShowNow);
    }

    /// <summary>
    /// Turns the pager buttons and the swipe directions on or off from _dateShow. Callers must
    /// update _dateShow first.
    /// </summary>
    private void checkAndSetCalendarLimit()
    {
        // Year and month are tested separately. For 2016/11 both hold, so the left pager button
        // and the right swipe are switched off. For 2016/12 the month test fails and they stay on.
        if (_dateShow.Year <= 2016 && _dateShow.Month <= 11)
        {
            _calendarPager.setButtonInterractable(Pager.Side.LEFT, false);
            _calendarManager.isSwipeRightEnabled = false;
        }
        else
        {
            _calendarPager.setButtonInterractable(Pager.Side.LEFT, true);
            _calendarManager.isSwipeRightEnabled = true;
        }

        // Because every month is at least 1, this holds for every month from 2050 onward. That
        // switches off the right pager button and the left swipe.
        if (_dateShow.Year >= 2050 && _dateShow.Month >= 1)
        {
            _calendarPager.setButtonInterractable(Pager.Side.RIGHT, false);
            _calendarManager.isSwipeLeftEnabled = false;
        }
        else
        {
            _calendarPager.setButtonInterractable(Pager.Side.RIGHT, true);
            _calendarManager.isSwipeLeftEnabled = true;
        }
    }


    /// <summary>
    /// Only tapped objects that carry a Stamp component replay their story. _isLoginBonus is false
    /// here, so the scene is not rebuilt afterwards.
    /// </summary>
    private void onTapCalendar(GameObject obj)
    {
        Debug.Log(obj.name);
        Stamp stamp = obj.GetComponent<Stamp>();
        if (stamp != null)
        {
            playMiniStory(stamp.getStory());
        }
    }

    private void changeView(View view)
    {

        if (view == View.MAIN)
        {
            // The main view's header shows the month on screen. The reward view's header shows the
            // current month.
            SceneHeader.setTitle(_dateShow.Year + "年" + _dateShow.Month + "月");

            _tutorialBtnObj.SetActive(false);
        }
        else if (view == View.REWARD)
        {
            //チュートリアル非表示
            _tutorialBtnObj.SetActive(false);

            //ヘッダーを今月のものにする
            SceneHeader.setTitle(_dateNow.Year + "年" + _dateNow.Month + "月" + GameTextsAssetManager.getText("scene_header_reward"));

            //ここからはRewardViewの内容
            GameDefine.LOGIN_TYPE loginType = GameManager.gameManager.loginType;

            // Only guest and the two LANVETRO login types get reward content. For any other type,
            // only the header and the view switch below take effect.
            if (loginType == GameDefine.LOGIN_TYPE.GUEST)
            {
                _rewardView.changeView(Scenes.Calendar.RewardView.View.GUEST);

            }
            else if (loginType == GameDefine.LOGIN_TYPE.LANVETRO_PC || loginType == GameDefine.LOGIN_TYPE.LANVETRO_NON_PC)
            {
                var _params1 = new Dictionary<object, object>()
            {
                { "api_code",GameManager.gameManager.apiCode },
            };
                ApiAccessor.request("stampbonus", _params1, (Results result) =>
                {
                    int apiStatusCode = result.core.status;
                    // A maintenance status can come back on either the success or the failure
                    // path. Both show the reward view's maintenance page instead of an error.
                    if (apiStatusCode == API_STATUS_CODE_MAINTENANCE_PC)
                    {
                        _rewardView.changeView(Scenes.Calendar.RewardView.View.MAINTENANCE);
                    }
                    else
                    {
                        //取得済みの報酬を表示
                        List<StampBonus> stampBonus = result.success.stamp_bonus;
                        _rewardView.updateContents(stampBonus, _userStoryLotteries.Count);

                        _rewardView.changeView(Scenes.Calendar.RewardView.View.MAIN);
                    }

                }, (Results results) =>
                {
                    int apiStatusCode = results.core.status;
                    if (apiStatusCode == API_STATUS_CODE_MAINTENANCE_PC)
                    {
                        _rewardView.changeView(Scenes.Calendar.RewardView.View.MAINTENANCE);
                    }
                    else
                    {
                        // When the error modal closes, changeView is called again with the same
                        // view to retry the request.
                        ErrorModalManager.show(results.errors, results.core.status, () =>
                        {
                            changeView(view);
                        }, ErrorModalManager.ErrorType.API);
                    }
                }, ApiAccessor.TYPE.POST, true);
            }

        }
        else if (view == View.WAREHOUSE)
        {
            //チュートリアル非表示
            _tutorialBtnObj.SetActive(false);

            SceneHeader.setTitle(GameTextsAssetManager.getText("scene_header_storehouse"));
            var _params = new Dictionary<object, object>()
            {
                { "api_code",GameManager.gameManager.apiCode },
                { "page","0" },
            };
            // Always asks for page "0" of the storehouse items when the view opens.
            ApiAccessor.request("warehouseitems", _params, (Results result) =>
            {
                int apiStatusCode = result.core.status;
                if (apiStatusCode == API_STATUS_CODE_MAINTENANCE_PC)
                {
                    _storeHouseView.changeView(Scenes.Calendar.StoreHouseView.View.MAINTENANCE);
                }
                else
                {
                    //収納アイテムを表示
                    _storeHouseView.updateContents(result.success.user_warehouse_items, result.success.count);
                    _storeHouseView.changeView(Scenes.Calendar.StoreHouseView.View.MAIN);
                }

            }, (Results results) =>
            {
                int apiStatusCode = results.core.status;
                if (apiStatusCode == API_STATUS_CODE_MAINTENANCE_PC)
                {
                    _storeHouseView.changeView(Scenes.Calendar.StoreHouseView.View.MAINTENANCE);
                }
                else
                {
                    ErrorModalManager.show(results.errors, results.core.status, () =>
                    {
                        changeView(view);
                    }, ErrorModalManager.ErrorType.API);
                }
            }, ApiAccessor.TYPE.POST, true);
        }

        //指定された view だけをアクティブにし、それ以外は非表示にする
        for (int i = 0; i < _viewTFs.Length; ++i)
        {
            if (i == (int)view)
            {
                _viewTFs[i].gameObject.SetActive(true);
            }
            else
            {
                _viewTFs[i].gameObject.SetActive(false);
            }
        }
    }

    private void showBackToTitleModal()
    {
        // The second argument passed here is false, while the login-bonus filter in playMiniStory
        // passes true.
        InertFilter.show(canvas, false);

        var _modal = Modal.create(canvas);
        _modal.setHeaderText(GameTextsAssetManager.getText("scene_calendar_modal_title_back_title"));
        _modal.addTextContent(GameTextsAssetManager.getText("scene_calendar_modal_label_back_title"), GameDefine.Color.Main, TextAnchor.MiddleCenter);

        _modal.addButton(GameTextsAssetManager.getText("scene_calendar_modal_btn_yes"), () =>
        {
            BackToTitle backToTitle = BackToTitle.create();
            backToTitle.back();
        }, Modal.ButtonColor.BLUE);

        // The filter is hidden only after the modal's close completes, through onCompleteClose.
        // The handler is attached at the moment "no" is pressed.
        _modal.addButton(GameTextsAssetManager.getText("scene_calendar_modal_btn_no"), () =>
        {
            _modal.onCompleteClose.Add(() =>
            {
                InertFilter.hide();
            });
            _modal.close(0);
        }, Modal.ButtonColor.RED);

        _modal.open(false);
    }


    //PUSH通知の権限を問い合わせる
    private void registerPushNotification(UnityAction onDone)
    {
        // Only iPhone and Android ask for notification permission. Every platform runs onDone
        // once, after registration or straight away.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.Android)
        {
            NotificationRegister notificationRegister = NotificationRegister.create();
            notificationRegister.register(() =>
            {
                if (onDone != null)
                {
                    onDone();
                }
            });
        }
        else
        {
            //iPhone or Android以外は処理せずそのまま
            if (onDone != null)
            {
                onDone();
            }
        }
    }

    //ストレージボタンの所持数を更新する
    private void updateStoreHouseNum(UnityAction onDone)
    {
        if (GameManager.gameManager.loginType != GameDefine.LOGIN_TYPE.GUEST)
        {
            var _params = new Dictionary<object, object>()
            {
                { "api_code",GameManager.gameManager.apiCode },
            };
            // Re-calls session/sign_in only to read warehouse_count.current and
            // warehouse_count.max for the button.
            ApiAccessor.request("session/sign_in", _params, (Results results) =>
            {
                _wareHouseBtn.setItemNum(results.success.warehouse_count.current, results.success.warehouse_count.max);

                if (onDone != null)
                {
                    onDone();
                }
            }, (Results results) =>
            {
                // On failure onDone is not called, so leaving the storehouse does not switch back
                // to the main view.
                ErrorModalManager.show(results.errors, results.core.status, null, ErrorModalManager.ErrorType.API);
            }, ApiAccessor.TYPE.POST, true);
        }
        else
        {
            // Guests have no storehouse count to refresh, so onDone runs at once.
            if (onDone != null)
            {
                onDone();
            }
        }
    }
}
