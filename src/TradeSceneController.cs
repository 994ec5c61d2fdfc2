using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using JsonDeserialization;
using static GameDefine;

using Color = GameDefine.Color;

/// <summary>
/// 交換所のコントローラ
/// </summary>
public class TradeSceneController : SceneController
{
  //*==========================================================================================*//
  // Private

  private GameObject _listViewsContainer;
  private GameObject[] _listViews;
  private Scenes.Trade.TradeListView _tradeListView;
  private Scenes.Trade.MyTradeListView _myTradeListView;
  private OfferListView _offerListView;
  private GameObject _invalidView;
  private GameObject _maintenanceView;

  private GameObject _toggleBtnsContainer;
  private Button _tutorialBtn;

  private GameObject _offerMark;

  /// <summary>
  /// 交換所の種類
  /// </summary>
  private string[] _searchTypeLabels;
  private int _searchTypeIndex;

  private enum Mode
  {
    TRADE,
    MYTRADE,
    INAPPLY,
    HISTORY
  }
  private Mode _currentMode;

  private enum SearchCondition
  {
    FRIEND_AND_GPS,
    FRIEND,
    GPS
  }

  /// <summary>
  /// Awake
  /// </summary>
  protected override void Awake()
  {
    // 親クラスのメソッド
    base.Awake();

    //Initialize Live2D
    Live2dTimeManager live2dManager = Live2dTimeManager.create();
  }

  /// <summary>
  /// Start event function
  /// </summary>
  protected override void Start()
  {
    // Start in base class
    base.Start();

    // Show loading
    Loading.show();

    Debug.Log("TEST : " + GameTextsAssetManager.getText("scene_trade_modal_complete_cancel_offer_message"));

    // set scene title
    SceneHeader.setTitle(GameTextsAssetManager.getText("scene_header_trade"));

    /**
     * ページ情報からスコープ割り出す
     */
    Transform rootTransform = canvas.transform;

    // get views and buttons
    _listViewsContainer = rootTransform.FindChild("ListViews").gameObject;
    _toggleBtnsContainer = rootTransform.FindChild("SwitchModeButtons").gameObject;

    _invalidView = rootTransform.FindChild("InvalidView").gameObject;
    _invalidView.SetActive(false);

    _maintenanceView = rootTransform.FindChild("MaintenanceView").gameObject;
    _maintenanceView.SetActive(false);

    if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.LANVETRO_PC)
    {
      var requestParams = new Dictionary<object, object>()
      {
        {"api_code", GameManager.gameManager.apiCode}
      };
      // exchange/permission/valid
      ApiAccessor.request("exchange/permission/valid",
                          requestParams,
                          (JsonDeserialization.Results results) => {
                            return;
                          },
                          (JsonDeserialization.Results results) => {
                            if (results.core.status == GameDefine.API_STATUS_CODE_MAINTENANCE_PC) {
                              showMaintenanceView();
                            } else if (results.core.status == GameDefine.API_STATUS_CODE_MASTER_OLD) {
                              ErrorModalManager.show(results.errors, results.core.status, null, ErrorModalManager.ErrorType.API);
                            } else {
                              showInvalidView();
                              Loading.hide();
                            }
                            return;
                          },
                          ApiAccessor.TYPE.POST);
    }
    else
    {
      showInvalidView();
      Loading.hide();

      return;
    }

    /**
     * API プリロード
     */
    base.Init();

    // initialize scene
    initScene();
  }

  //. 各 View を初期化
  private void initScene()
  {
    Transform listViewsContainerTF = _listViewsContainer.transform;
    _listViews = new GameObject[] {
      listViewsContainerTF.FindChild("TradeListsView").gameObject,
      listViewsContainerTF.FindChild("MyTrageListsView").gameObject,
      listViewsContainerTF.FindChild("OfferListsView").gameObject
    };

    // _listViews[0] は、はじめからアクティブ
    _listViews[1].SetActive(false);
    _listViews[2].SetActive(false);

    // View scripts
    _tradeListView   = _listViews[0].GetComponent<Scenes.Trade.TradeListView>();
    _myTradeListView = _listViews[1].GetComponent<Scenes.Trade.MyTradeListView>();
    _offerListView   = _listViews[2].GetComponent<OfferListView>();


    // Tutorial button
    _tutorialBtn = canvasTF.FindChild("TutorialButton").GetComponent<Button>();
    _tutorialBtn.gameObject.SetActive(false);
    _tutorialBtn.onClick.AddListener(delegate() {
      TutorialModal.show(canvas, GameDefine.TUTORIAL_CATEGORY.TRADE);
    });

    // 着信マーク
    _offerMark = canvasTF.FindChild("SwitchModeButtons/offerMark").gameObject;
    _offerMark.SetActive(false);

    // Toggles
    Transform toggleBtnsContainerTF = _toggleBtnsContainer.transform;
    Toggle tradeListToggle   = toggleBtnsContainerTF.FindChild("TradeListToggle").GetComponent<Toggle>();
    Toggle myTradeListToggle = toggleBtnsContainerTF.FindChild("MyTradeListToggle").GetComponent<Toggle>();
    Toggle inApplyListToggle = toggleBtnsContainerTF.FindChild("InApplyListToggle").GetComponent<Toggle>();


    // モード切替のイベントハンドラ（レスポンスを改善するため、マイ交換所のリストは、先にViewを切り替えて、そのあとコンテンツを読み込む）
    tradeListToggle.onValueChanged.AddListener((isOn) => {
      _myTradeListView.cancelIconAddedMode();

      if (isOn && _currentMode != Mode.TRADE)
      {
        SoundEffectManager.play(SE_FILE_NAME.push);
        changeMode(Mode.TRADE, "OnToggle");
      }
    });


    myTradeListToggle.onValueChanged.AddListener((isOn) => {
      if (isOn && _currentMode != Mode.MYTRADE)
      {
        SoundEffectManager.play(SE_FILE_NAME.push);
        changeMode(Mode.MYTRADE, null);
      }
    });


    inApplyListToggle.onValueChanged.AddListener((isOn) => {
      _myTradeListView.cancelIconAddedMode();

      if (isOn && _currentMode != Mode.INAPPLY)
      {
        SoundEffectManager.play(SE_FILE_NAME.push);
        changeMode(Mode.INAPPLY, null);
      }
    });


    // ============================================================================================
    // TradeListView

    _tradeListView.init();

    // SearchTypePager
    _searchTypeLabels = new string[] {
      GameTextsAssetManager.getText("scene_trade_label_search_type_all"),
      GameTextsAssetManager.getText("scene_trade_label_search_type_friend"),
      GameTextsAssetManager.getText("scene_trade_label_search_type_gps")
    };
    _tradeListView.setSearchTypePagerText(_searchTypeLabels[_searchTypeIndex]);

    _tradeListView.setSearchTypePagerActions(
      // left
      delegate() {
        _searchTypeIndex--;
        if (_searchTypeIndex < 0) {
          _searchTypeIndex = _searchTypeLabels.Length - 1;
        }

        _tradeListView.setSearchTypePagerText(_searchTypeLabels[_searchTypeIndex]);
      },

      // right
      delegate() {
        _searchTypeIndex++;
        if (_searchTypeIndex > _searchTypeLabels.Length - 1) {
          _searchTypeIndex = 0;
        }

        _tradeListView.setSearchTypePagerText(_searchTypeLabels[_searchTypeIndex]);
      }
    );

    // Add handlers
    _tradeListView.onTapIcon = (userName, exhibition) => {

      if (_tradeListView.isUpperLimit)
      {
        showLimitedApplyNumModal();
      }
      else
      {
        // ストーリーを選ぶモーダル
        InertFilter.show(canvas, false);

        checkExchangeValid(exhibition.id, (valid) => {
          if (valid)
          {
            UnityAction<JsonDeserialization.Result> showModal = (Result result) => {
              showTradeApplyModal(userName, exhibition, result);
            };

            string requestUrl = "stories?page=" + 1;
            StartCoroutine(getUserStories(requestUrl, 1, exhibition.story.id, showModal));
          }
          else
          {
            showInvalidApplyModal();
          }
        });
      }
    };

    _tradeListView.onLongTapIcon = story => {
      this.showStoryDetail(story);
      Debug.Log("Show story detail");
    };

    _tradeListView.onClickUpdateListBtn = () => {
      InertFilter filter = InertFilter.show(canvas, false);
      filter.setSearchingPanel(GameTextsAssetManager.getText("scene_trade_panel_seach"));
      this.updateExhibitions((SearchCondition)_searchTypeIndex, () => {
        InertFilter.hide();
      });
    };


    // ============================================================================================
    // MyTradeList

    _myTradeListView.init();

    _myTradeListView.onClickExhibitionIcon = exhibition => {
      showCancelExhibitModal(exhibition);
      _myTradeListView.cancelIconAddedMode();
    };


    _myTradeListView.onClickSlotIcon = index => {
      _myTradeListView.changeIconAddedMode(index);
    };


    _myTradeListView.onClickOwnIcon = (storyId) => {
      if (_myTradeListView.selectedSlotIndex >= 0)
      {
        Debug.Log("スロット: " + (_myTradeListView.selectedSlotIndex + 1) + " に StoryID : " + storyId + " を出品");

        UnityAction show = delegate() {
          var title = GameTextsAssetManager.getText("scene_trade_modal_complete_exhibit_header");
          var message = GameTextsAssetManager.getText("scene_trade_modal_complete_exhibit_message");
          var okBtnLabel = GameTextsAssetManager.getText("scene_trade_modal_complete_exhibit_btn_ok");

          SimpleModalManager.show(canvas,
                                  title,
                                  message,
                                  okBtnLabel,
                                  null,
                                  delegate() {
                                    InertFilter.hide();
                                  });
        };

        StartCoroutine(exhibit(_myTradeListView.selectedSlotIndex + 1, storyId, show));

        _myTradeListView.cancelIconAddedMode();
      }
    };

    _myTradeListView.onClickApplyNumBtn = (exhibition) => {
      getMyExhibitionOffers(exhibition, (List<Offer> offers) => {
        showReceivedApplyModal(exhibition, offers);
      });

      _myTradeListView.cancelIconAddedMode();
    };

    _myTradeListView.onLongTapIcon = (story) => {
      showStoryDetail(story);
      _myTradeListView.cancelIconAddedMode();
    };

    _myTradeListView.onClickChangeFilterBtn = () => {
      showChangeFilterModal(string.Empty, null, 2);
      _myTradeListView.cancelIconAddedMode();
    };


    // ============================================================================================
    // OfferView

    _offerListView.init();

    _offerListView.onClickCancelOfferBtn = (id) => {
      cancelOffer(id);
    };

    _offerListView.onClickShowHistoryBtn = () => {
      getHistory((results) => {
        _toggleBtnsContainer.SetActive(false);
        SceneHeader.setTitle(GameTextsAssetManager.getText("scene_header_trade_history"));
        _offerListView.updateHistoryView(results.histories, results.links);
        _offerListView.changeView(OfferListView.View.HISTORY);
      });
    };

    _offerListView.onClickBackBtn = () => {
      this.updateOffers(delegate() {
        _toggleBtnsContainer.SetActive(true);
        SceneHeader.setTitle(GameTextsAssetManager.getText("scene_header_trade"));
      });
    };

    _offerListView.onLongTapIcon = (story) => {
      showStoryDetail(story);
    };

    //. アクティブなListViewを切り替え
    changeMode(Mode.TRADE, "onInit");

    // Hide loading
    Loading.hide(delegate() {
      TutorialModal.showFirst(canvas, GameDefine.TUTORIAL_CATEGORY.TRADE);
    });

  }


  /// <summary>
  /// 交換所のViewを切り替える
  /// </summary>
  /// <param name="mode">Mode.</param>
  private void changeMode(Mode mode, string arg)
  {
    _currentMode = mode;

    for (int i = 0; i < _listViews.Length; i++) // i が _listViews の index と一致（TRADE = 0, MYTRADE, INAPPLY, HISTORY）
    {
      int index = i;

      if (index == (int)mode)
      {
        if (mode == Mode.TRADE)
        {
          // 着信確認
          checkOffer();

          if (arg == "OnToggle")
          {
            // レスポンス改善のため、trade以外をクリックした場合：先にリストを更新してから、オンにする
            InertFilter filter = InertFilter.show(canvas, false);
            filter.setSearchingPanel(GameTextsAssetManager.getText("scene_trade_panel_seach"));
            this.updateExhibitions((SearchCondition)_searchTypeIndex, delegate() {
              InertFilter.hide();
              _listViews[index].SetActive(true);
            });
          }
          else if (arg == "onInit")
          {
            // トレードリスト表示時、@normal：中央のページャー表示
            this._tradeListView.changeView(Scenes.Trade.TradeListView.View.DEFAULT);

            _listViews[index].SetActive(true);
          }
          else
          {
            this.updateExhibitions((SearchCondition)_searchTypeIndex, delegate() {
              if (_currentMode == Mode.TRADE)
              {
                _listViews[index].SetActive(true);
              }
            });
          }
        }
        else if (mode == Mode.INAPPLY)
        {
          // 着信確認
          checkOffer();
          this.updateOffers(delegate() {
            if (_currentMode == Mode.INAPPLY)
            {
              _offerListView.changeView(OfferListView.View.MAIN);
              _listViews[index].SetActive(true);
            }
          });
        }
        else if (mode == Mode.MYTRADE)
        {
          this.updateMyExhibitions(delegate()
          {
            if (_currentMode == Mode.MYTRADE)
            {
              _listViews[index].SetActive(true);
            }
          });
        }
        else
        {
          _listViews[index].SetActive(true);
        }
      }
      else
      {
        _listViews[index].SetActive(false);
      }
    }
  }


  /// <summary>
  /// サーバーメンテナンス中表示
  /// 
  /// </summary>
  private void showMaintenanceView()
  {
    _listViewsContainer.SetActive(false);
    _toggleBtnsContainer.SetActive(false);

    _maintenanceView.SetActive(true);
  }


  /// <summary>
  /// GPS未ON表示
  /// </summary>
  private void showInvalidView()
  {
    _listViewsContainer.SetActive(false);
    _toggleBtnsContainer.SetActive(false);

    _invalidView.SetActive(true);
  }


  /// <summary>
  /// 指定条件でトレードリストを更新
  /// </summary>
  /// <param name="type">Type.</param>
  private void updateExhibitions(SearchCondition condition, UnityAction onDone)
  {
    // スクリーンのタッチを無効にする
    InertFilter.show(canvas, false);

    UnityAction<JsonDeserialization.Result> responseAction = delegate (JsonDeserialization.Result results) {
      var dummyUsers  = results.dummy_users;
      var userFriends = results.pc_users;
      var userNeibors = results.gps_users;

      if (dummyUsers.Count < 1 && userFriends.Count < 1 && userNeibors.Count < 1)
      {
        _tradeListView.changeView(Scenes.Trade.TradeListView.View.NORESULT);
      }
      else
      {
        _tradeListView.changeView(Scenes.Trade.TradeListView.View.MAIN);
      }

      _tradeListView.updateList(dummyUsers, userNeibors, userFriends, results.my_offer_count);

      if (onDone != null)
      {
        onDone();
      }
    };

    UnityAction<int> errorAction = delegate (int errorCode) {
      if (errorCode == 1) {
        _tradeListView.changeView(Scenes.Trade.TradeListView.View.INVALIDGPS);

        if (onDone != null) {
          onDone();
        }
      }
      else if (errorCode == 2) {
        _tradeListView.changeView(Scenes.Trade.TradeListView.View.INVALIDGPS);

        if (onDone != null) {
          onDone();
        }
      }
      else if (errorCode == 3) {
        _tradeListView.changeView(Scenes.Trade.TradeListView.View.INVALIDGPS);

        if (onDone != null) {
          onDone();
        }
      } else {
        _tradeListView.changeView(Scenes.Trade.TradeListView.View.NORESULT);

        if (onDone != null) {
          onDone();
        }
      }
    };

    StartCoroutine(getExhibitions(responseAction, errorAction, condition));
  }


  /// <summary>
  /// 指定条件で交換所情報を更新
  /// </summary>
  /// <returns>The exhibitions.</returns>
  /// <param name="onDone">成功時</param>
  /// <param name="onError">エラー時</param>
  /// <param name="condition">検索条件（PC交換 / GPS / 全て）</param>
  private IEnumerator getExhibitions(UnityAction<JsonDeserialization.Result> onDone,
                                     UnityAction<int> onError,
                                     SearchCondition condition)
  {
    // スクリーンのタッチを無効にする
    InertFilter.show(canvas, false);

    string lat = "";
    string lng = "";
    int errorCode = 0;

    if (condition == SearchCondition.FRIEND_AND_GPS || condition == SearchCondition.GPS)
    {
      bool isGetLocationDone = false;

      // location
      GpsChecker.getLocation(
        (Vector2 location) => {
          // success
          lat = location.x.ToString(System.Globalization.CultureInfo.InvariantCulture);
          lng = location.y.ToString(System.Globalization.CultureInfo.InvariantCulture);

          isGetLocationDone = true;
        },
        (int code) => {
          // error
          errorCode = code;
          isGetLocationDone = true;
        }
      );

      // Location取れるまで待つ
      while (!isGetLocationDone)
      {
        yield return null;
      }
    }


    yield return new WaitForSeconds(1f);

    // Invalid GPSを表示
    if (errorCode > 0)
    {
      if (onError != null)
      {
        onError(errorCode);
      }

      yield break;
    }


    // Wait for response
    yield return null;

    // api
    int searchCondition = (int)condition + 1;

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode},
      {"condition", searchCondition},
      {"lat", lat},
      {"lng", lng},
    };
    ApiAccessor.request("exchange/exhibitions",
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          if (onDone != null)
                          {
                            onDone(results.success);
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          // clear session
                          if (results.core.status == GameDefine.API_STATUS_CODE_MASTER_OLD) {
                            ErrorModalManager.show(results.errors, results.core.status, null, ErrorModalManager.ErrorType.API);
                          } else
                          {
                            if (onError != null)
                            {
                              onError(9);
                            }
                          }
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  /// <summary>
  /// 交換所DBの最新情報を受け取り、マイ交換所リストを更新
  /// 
  /// </summary>
  /// <param name="filterInfo">除外するギフトID ＆ フィルタID</param>
  private void updateMyExhibitions(UnityAction onDone, string filterInfo = "")
  {
    UnityAction<JsonDeserialization.Result> responseAction = delegate (JsonDeserialization.Result results) {
      var exhibitions     = results.my_exhibitions;
      var userStoryInfo   = results.user_story_info;   // ストーリー積載数、参照可能ストーリー数
      var pageStatus      = userStoryInfo.page_status; // current_page, max_page, total_items, per_page
      var links           = userStoryInfo.links;       // $left_link, $right_link

      var isOffered = false;
      foreach(var exhibition in exhibitions)
      {
        if (exhibition.offer_count.current > 0)
        {
          isOffered = true;
          break;
        }
      }

      _offerMark.SetActive(isOffered);

      // Update content
      _myTradeListView.updateContent(userStoryInfo, exhibitions);
      _myTradeListView.changePagerContents(pageStatus, links);

      UnityAction<Result> onGetStories = delegate (Result result) {
        var stories = result.user_stories;

        pageStatus = result.page_status; // current_page, max_page, total_items, per_page
        links = result.links;

        _myTradeListView.updateStoryIcons(stories);
        _myTradeListView.changePagerContents(pageStatus, links);

        InertFilter.hide();
      };

      _myTradeListView.onClickPagerLeftBtn = delegate(string url) {
        InertFilter.show(this.canvas, true);
        this.StartCoroutine(getUserStories(url, 1, 0, onGetStories));
      };

      _myTradeListView.onClickPagerRightBtn = delegate(string url) {
        InertFilter.show(this.canvas, true);
        this.StartCoroutine(getUserStories(url, 1, 0, onGetStories));
      };

      if (onDone != null)
      {
        onDone();
      }
    };

    StartCoroutine(getMyExhibitions(responseAction, filterInfo));
  }


  /// <summary>
  /// ログインユーザーの最新のMy交換所情報取得
  /// 
  /// </summary>
  /// <returns>The my exhibitions.</returns>
  /// <param name="onDone">On done.</param>
  /// <param name="filterInfo">お気に入りのギフトID ＆ フィルタID</param>
  private IEnumerator getMyExhibitions(UnityAction<JsonDeserialization.Result> onDone, string filterInfo = "")
  {
    // Wait for response
    yield return null;

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code",            GameManager.gameManager.apiCode},
      {"ignore_greatman_ids", filterInfo},
    };

    ApiAccessor.request("exchange/myexhibitions",
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          if (onDone != null)
                          {
                            onDone(results.success);
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          ErrorModalManager.show(results.errors, results.core.status, delegate() {
                            this.StopCoroutine(getMyExhibitions(onDone));
                            this.StartCoroutine(getMyExhibitions(onDone, filterInfo));
                          }, ErrorModalManager.ErrorType.API);
                        },
                        ApiAccessor.TYPE.POST);
  }


  /// <summary>
  /// 成立交換所の情報取得
  /// 
  /// </summary>
  private void updateOffers(UnityAction onDone)
  {
    // スクリーンのタッチを無効にする
    InertFilter.show(canvas, false);

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode},
    };

    ApiAccessor.request("exchange/offers",
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          var userOffers = results.success.user_offers;
                          _offerListView.updateOfferLists(userOffers);

                          // スクリーンを復活
                          InertFilter.hide();

                          if (onDone != null)
                          {
                            onDone();
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          ErrorModalManager.show(results.errors, results.core.status, delegate() {
                            this.updateOffers(onDone);
                          }, ErrorModalManager.ErrorType.API);
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  /// <summary>
  /// 指定URLからユーザーストーリー持ち物取得
  /// 
  /// </summary>
  /// <returns>The user stories.</returns>
  /// <param name="requestUrl">Request URL.</param>
  /// <param name="filterId">フィルタID</param>
  /// <param name="comparedStoryId">クリックされたストーリーの ID</param>
  /// <param name="onDone">Action on get results</param>
  private IEnumerator getUserStories(string requestUrl, int filterId, int comparedStoryId, UnityAction<JsonDeserialization.Result> onDone, string filterInfo = "")
  {
    InertFilter.show(canvas, false);

    // Wait for response force
    yield return null;

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode},
      {"ignore_greatman_ids", filterInfo},
    };

    if (comparedStoryId > 0)
    {
      requestParams.Add("compared_story_id", comparedStoryId);
    }

    ApiAccessor.request(requestUrl,
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          var result = results.success;
                          var stories = results.success.user_stories;

                          if (onDone != null)
                          {
                            onDone(result);
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          ErrorModalManager.show(results.errors, results.core.status, delegate() {
                            this.StartCoroutine(getUserStories(requestUrl, filterId, comparedStoryId, onDone, filterInfo));
                          }, ErrorModalManager.ErrorType.API);
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  private void getIgnoreGreatManIds(int filterId, UnityAction<string> onDone)
  {
    string ignore_greatman_ids_str = "";

    SaveData.SaveDataManager.load<SaveData.UserData>("user_data",
      delegate(object obj) {
        if (obj != null)
        {
          var userData = (SaveData.UserData)obj;
          var targetFilter = userData.filters.Find(f => f.id == filterId);

          if (targetFilter != null)
          {
            var ignore_greatman_ids = targetFilter.ignore_greatman_ids;
            for (int i = 0; i < ignore_greatman_ids.Count; i++)
            {
              ignore_greatman_ids_str += ignore_greatman_ids[i];

              if (i < ignore_greatman_ids.Count - 1)
              {
                ignore_greatman_ids_str += ",";
              }
            }
          }
        }

        if (onDone != null)
        {
          onDone(ignore_greatman_ids_str);
        }
      }, 
      delegate() {}
    );
  }


  /// <summary>
  /// 自分の出品に対する申請を取得(no auth)
  /// 
  /// </summary>
  /// <returns>The my exhibition offers.</returns>
  /// <param name="exhibition">Exhibition.</param>
  /// <param name="onDone">On done.</param>
  private void getMyExhibitionOffers(Exhibition exhibition, UnityAction<List<Offer>> onDone)
  {
    // スクリーンのタッチを無効にする
    InertFilter.show(canvas, false);

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode},
    };

    // e_id: exhibitions/e_id/offers/o_id
    string requestUrl = "exchange/myexhibitions/e_id/offers";
    requestUrl = requestUrl.Replace("e_id", exhibition.id.ToString());

    ApiAccessor.request(requestUrl,
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          // Get offers data
                          var offers = results.success.offers;

                          Debug.Log(offers);

                          if (onDone != null)
                          {
                            onDone(offers);
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          ErrorModalManager.show(results.errors, results.core.status, delegate() {
                            this.getMyExhibitionOffers(exhibition, onDone);
                          }, ErrorModalManager.ErrorType.API);
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  /// <summary>
  /// 交換履歴の取得
  /// </summary>
  private void getHistory(UnityAction<JsonDeserialization.Result> onDone)
  {
    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode},
    };
    string requestUrl = "exchange/histories?page=1";

    ApiAccessor.request(requestUrl,
                        requestParams,
                        (JsonDeserialization.Results result) => {
                          if (onDone != null)
                          {
                            onDone(result.success);
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          ErrorModalManager.show(results.errors, results.core.status, delegate() {
                            this.getHistory(onDone);
                          }, ErrorModalManager.ErrorType.API);
                        },
                        ApiAccessor.TYPE.POST);
  }


  /// <summary>
  /// トレードリストを更新
  /// 
  /// </summary>
  /// <param name="type"> : 加重平均, 0 : サークル名, 1 : GPS</param>
  private void updateTradeList(SearchCondition type)
  {
    InertFilter filter = InertFilter.show(canvas, false);
    filter.setSearchingPanel(GameTextsAssetManager.getText("scene_trade_panel_seach"));
  }
  

  /// <summary>
  /// ストーリーを選択するモーダルを表示する
  /// </summary>
  /// <param name="userName">User name.</param>
  /// <param name="exhibition">Exhibition.</param>
  private void showTradeApplyModal(string userName, Exhibition exhibition, Result result)
  {
    TradeApplayModalManager tradeApplayModal = TradeApplayModalManager.create();
    tradeApplayModal.init(canvas, userName, exhibition, result.user_stories);
    tradeApplayModal.onTapIcon = showApplyConfirmModal;
    tradeApplayModal.onLongTapIcon = showStoryDetail;
    tradeApplayModal.onClickChangeBtn = showChangeFilterModal;

    tradeApplayModal.changeModalPagerContent(result.page_status, result.links);

    UnityAction<Result> onGetStoryes = delegate (Result getResult) {
      tradeApplayModal.updateStoryIcons(getResult.user_stories);
      tradeApplayModal.changeModalPagerContent(getResult.page_status, getResult.links);
    };

    tradeApplayModal.onClickPagerLeftBtn = delegate(string url) {
      Debug.Log("tradeApplayModal Left");
      this.StartCoroutine(getUserStories(url, 1, exhibition.story.id, onGetStoryes));
    };

    tradeApplayModal.onClickPagerRightBtn = delegate(string url) {
      Debug.Log("tradeApplayModal Right");
      this.StartCoroutine(getUserStories(url, 1, exhibition.story.id, onGetStoryes));
    };

    tradeApplayModal.show();
  }


  /// <summary>
  /// 申請数限界モーダルを表示する
  /// </summary>
  private void showLimitedApplyNumModal()
  {
    InertFilter.show(canvas, false);

    Modal modal = Modal.create(canvas);
    modal.setHeaderText(GameTextsAssetManager.getText("scene_trade_modal_limited_apply_num_header"));
    modal.addTextContent(GameTextsAssetManager.getText("scene_trade_modal_limited_apply_num_attention"), Color.Main, TextAnchor.MiddleLeft);

    modal.addButton(GameTextsAssetManager.getText("scene_trade_modal_limited_apply_num_btn_ok"), delegate() {
      modal.onCompleteClose.Add(
        delegate() {
          InertFilter.hide();
        }
      );

      modal.close();
    }, Modal.ButtonColor.GREEN);

    modal.open(false);
  }


  /// <summary>
  /// 交換不能申請モーダルを表示する
  /// </summary>
  private void showInvalidApplyModal()
  {
    Modal modal = Modal.create(canvas);
    modal.setHeaderText(GameTextsAssetManager.getText("scene_trade_modal_invalid_apply_header"));
    modal.addTextContent(GameTextsAssetManager.getText("scene_trade_modal_invalid_apply_attention"), Color.Main, TextAnchor.MiddleLeft);

    modal.addButton(GameTextsAssetManager.getText("scene_trade_modal_invalid_apply_btn_ok"), delegate() {
      modal.onCompleteClose.Add(
        delegate() {
          InertFilter.hide();
        }
      );

      modal.close();
    }, Modal.ButtonColor.GREEN);

    modal.open(false);
  }


  /// <summary>
  /// 交換所の「申請する」ボタン押された時
  /// </summary>
  /// <param name="username">User name.</param>
  /// <param name="partnerExhibition">Exhibition.</param>
  /// <param name="userStory">User story.</param>
  private void showApplyConfirmModal(string username, Exhibition partnerExhibition, UserStory userStory)
  {
    Modal modal = Modal.create(canvas);
    modal.setHeaderText(GameTextsAssetManager.getText("scene_trade_modal_confirm_offer_header"));
    modal.addTextContent(GameTextsAssetManager.getText("scene_trade_modal_confirm_offer_gide_confirm"), Color.Main, TextAnchor.MiddleCenter);

    ListHeader header = ListHeader.create();
    header.addText("あなた");
    header.addChangeMark();
    header.addText(username);

    StoryIconPair pair = StoryIconPair.create(userStory.story, partnerExhibition.story);
    pair.onLongTapIcon = story => showStoryDetail(story);

    // Modal content
    ListPanel content = ListPanel.create();
    content.addContent(header.gameObject);
    content.addContent(pair.gameObject);
    modal.addContent(content.gameObject);

    // Set buttons
    modal.addButton(GameTextsAssetManager.getText("scene_trade_modal_confirm_offer_btn_ok"), delegate() {
      modal.onCompleteClose.Add(
        delegate () {
          offerExchange(partnerExhibition.id, userStory.story.id, (isExchange) => {
            if (isExchange)
            {
              // ギフト交換が成立した場合
              updateExhibitions((SearchCondition)_searchTypeIndex, delegate() {
                showCompleteExchangeModal(delegate() {
                  InertFilter.hide();
                });
              });
            } else {
              // 申請した場合
              updateExhibitions((SearchCondition)_searchTypeIndex, delegate() {
                // 申請送信完了モーダル表示
                var title = GameTextsAssetManager.getText("scene_trade_modal_complete_offer_header");
                var message = GameTextsAssetManager.getText("scene_trade_modal_complete_offer_message");
                var okBtnLabel = GameTextsAssetManager.getText("scene_trade_modal_complete_offer_btn_ok");

                SimpleModalManager.show(canvas,
                                        title,
                                        message,
                                        okBtnLabel,
                                        null,
                                        delegate() {
                                          InertFilter.hide();
                                        });
              });
            }
          });
        }
      );

      modal.close();
    }, Modal.ButtonColor.BLUE);

    modal.addButton(GameTextsAssetManager.getText("scene_trade_modal_confirm_offer_btn_ng"), delegate() {
      modal.onCompleteClose.Add(
        delegate () {
          var filter = InertFilter.show(this.canvas, false);

          UnityAction<JsonDeserialization.Result> showModal = (Result result) => {
            showTradeApplyModal(username, partnerExhibition, result);
          };

          string requestUrl = "stories?page=" + 1;
          StartCoroutine(getUserStories(requestUrl, 1, partnerExhibition.story.id, showModal));
        }
      );

      modal.close();
    }, Modal.ButtonColor.RED);

    modal.open(false);
  }


  /// <summary>
  /// 友だち全員、持ってないのフィルタ設定モーダルを表示する
  /// </summary>
  private void showChangeFilterModal(string username, Exhibition exhibition, int filterId)
  {
    string filterInfo = string.Empty;

    InertFilter.show(canvas, false);

    ChangeFilterModal modal = ChangeFilterModal.create();
    modal.init(canvas, filterId); // 2 == my_exhibitions

    modal.onCompleteUpdate = () => {
      filterInfo = modal.filterInfo;

      if (username == string.Empty || exhibition == null)
      {
        // from my exhibitions
        InertFilter.hide();
        updateMyExhibitions(delegate() {
          // empty
        }, filterInfo);
      }
      else
      {
        InertFilter.show(canvas, false);

        UnityAction<JsonDeserialization.Result> showModal = (Result result) => {
          showTradeApplyModal(username, exhibition, result);
        };

        string requestUrl = "stories?page=" + 1;
        StartCoroutine(getUserStories(requestUrl, 1, exhibition.story.id, showModal, filterInfo));
      }
    };

    modal.show();
  }


  /// <summary>
  /// 交換所の「交換申請ボタン」ボタン押された時
  /// </summary>
  /// <param name="exhibition">Exhibition.</param>
  /// <param name="offers">Offers.</param>
  private void showReceivedApplyModal(Exhibition exhibition, List<Offer> offers)
  {
    InertFilter.show(canvas, false);

    Modal modal = Modal.create(canvas);

    modal.setHeaderText(GameTextsAssetManager.getText("scene_trade_modal_arrived_apply_header"));
    StoryIcon icon = StoryIcon.create(exhibition.story);

    icon.onLongTap = delegate() {
      showStoryDetail(exhibition.story);
    };

    TitleWithIcon titleWithIcon = TitleWithIcon.create();
    titleWithIcon.setContent(GameTextsAssetManager.getText("scene_trade_modal_arrived_apply_title"), icon);

    modal.addContent(titleWithIcon.gameObject);
    modal.addTextContent(GameTextsAssetManager.getText("scene_trade_modal_arrived_apply_label_period") + exhibition.end_date + "迄", Color.Main, TextAnchor.MiddleLeft);
    modal.addTextContent(GameTextsAssetManager.getText("scene_trade_modal_arrived_apply_label_gide"), Color.Main, TextAnchor.MiddleLeft);

    ListHeader listHeader = ListHeader.create();
    listHeader.init();
    listHeader.changeColor();
    listHeader.addText(GameTextsAssetManager.getText("scene_trade_modal_arrived_apply_listheader_applylist"));
    modal.addContent(listHeader.gameObject);

    // Add offer stories
    IconsScrollView scrollView = IconsScrollView.create();

    foreach(var offer in offers)
    {
      var apply_offer = offer;
      var story = offer.story;

      StoryIcon _icon = StoryIcon.create(story);

      _icon.onTap = delegate() {
        modal.onCompleteClose.Add(
          delegate() {
            showTradeConfirmModal(exhibition, apply_offer);
          }
        );

        modal.close();
      };

      _icon.onLongTap = delegate() {
        showStoryDetail(story);
      };

      scrollView.addIcon(_icon.gameObject);
    }

    modal.addContent(scrollView.gameObject);


    modal.addButton(GameTextsAssetManager.getText("scene_trade_modal_arrived_apply_btn_close"), delegate() {
      modal.onCompleteClose.Add(
        delegate() {
          InertFilter.hide();
        }
      );

      modal.close();
    }, Modal.ButtonColor.RED);

    modal.open(false);
  }


  /// <summary>
  /// 出品ストーリーを取消モーダルを表示する
  /// </summary>
  /// <param name="exhibition">Exhibition.</param>
  private void showCancelExhibitModal(Exhibition exhibition)
  {
    InertFilter.show(canvas, false);

    Modal modal = Modal.create(canvas);

    modal.setHeaderText(GameTextsAssetManager.getText("scene_trade_modal_exhibit_cancel_header"));
    StoryIcon icon = StoryIcon.create(exhibition.story);

    icon.onLongTap = delegate() {
      showStoryDetail(exhibition.story);
    };

    TitleWithIcon titleWithIcon = TitleWithIcon.create();
    titleWithIcon.setContent(GameTextsAssetManager.getText("scene_trade_modal_exhibit_cancel_title"), icon);

    modal.addContent(titleWithIcon.gameObject);

    // Cancel content
    ContentBox cancelContent = ContentBox.create();
    cancelContent.setText(GameTextsAssetManager.getText("scene_trade_modal_exhibit_cancel_gide"));
    cancelContent.setButton(GameTextsAssetManager.getText("scene_trade_modal_exhibit_cancel_btn_cancel"), delegate() {
      modal.onCompleteClose.Add(
        delegate() {
          cancelExhibit(exhibition, (results) => {
            var exhibitions     = results.my_exhibitions;
            var userStoryInfo   = results.user_story_info;   // ストーリー積載数、参照可能ストーリー数

            _myTradeListView.updateContent(userStoryInfo, exhibitions);

            SimpleModalManager.show(canvas,
                                    GameTextsAssetManager.getText("scene_trade_modal_complete_cancel_exhibit_header"),
                                    GameTextsAssetManager.getText("scene_trade_modal_complete_cancel_exhibit_message"),
                                    GameTextsAssetManager.getText("scene_trade_modal_complete_cancel_exhibit_btn_ok"),
                                    null,
                                    delegate() {
                                      InertFilter.hide();
                                    });
          });
        }
      );

      modal.close();
    }, "blue");
    modal.addContent(cancelContent.gameObject);

    // Share content
    ContentBox shareContent = ContentBox.create();
    shareContent.setText(GameTextsAssetManager.getText("scene_trade_modal_exhibit_cancel_share"));
    shareContent.setButton(GameTextsAssetManager.getText("scene_trade_modal_exhibit_cancel_btn_share"), () => {
      ExhibitShareManager.share(exhibition.story.id);
    }, "red");

    modal.addContent(shareContent.gameObject);

    // Close button
    modal.addButton(GameTextsAssetManager.getText("scene_trade_modal_exhibit_cancel_btn_close"), delegate() {
      modal.onCompleteClose.Add(
        delegate() {
          InertFilter.hide();
        }
      );

      modal.close();
    }, Modal.ButtonColor.RED);

    modal.open(false);
  }


  /// <summary>
  /// 交換確認モーダルを表示する
  /// </summary>
  /// <param name="exhibition">Exhibition.</param>
  /// <param name="offer">Offer.</param>
  private void showTradeConfirmModal(Exhibition exhibition, Offer offer)
  {
    Modal modal = Modal.create(canvas);
    modal.setHeaderText(GameTextsAssetManager.getText("scene_trade_modal_trade_confirm_header"));
    modal.addTextContent(GameTextsAssetManager.getText("scene_trade_modal_trade_confirm_gide"), Color.Main, TextAnchor.MiddleCenter);

    var myStory = exhibition.story;

    ListHeader header = ListHeader.create();
    header.addText(offer.user_name);
    header.addChangeMark();
    header.addText(GameTextsAssetManager.getText("scene_trade_modal_trade_confirm_you"));

    StoryIconPair pair = StoryIconPair.create(offer.story, myStory);
    pair.onLongTapIcon = story => showStoryDetail(story);

    ListPanel content = ListPanel.create();
    content.addContent(header.gameObject);
    content.addContent(pair.gameObject);
    modal.addContent(content.gameObject);

    modal.addButton(GameTextsAssetManager.getText("scene_trade_modal_trade_confirm_btn_ok"), delegate() {
      modal.onCompleteClose.Add(
        delegate () {
          doExchange(exhibition.id, offer.id, (results) => {
            var exhibitions     = results.my_exhibitions;
            var userStoryInfo   = results.user_story_info;   // ストーリー積載数、参照可能ストーリー数

            _myTradeListView.updateContent(userStoryInfo, exhibitions);

            showCompleteExchangeModal(delegate() {
              InertFilter.hide();
            });
          });
        }
      );

      modal.close();
    }, Modal.ButtonColor.BLUE);

    modal.addButton(GameTextsAssetManager.getText("scene_trade_modal_trade_confirm_btn_no"), delegate() {
      modal.onCompleteClose.Add(
        delegate () {
          getMyExhibitionOffers(exhibition, (offers) => {
            showReceivedApplyModal(exhibition, offers);
          });
        }
      );

      modal.close();
    }, Modal.ButtonColor.RED);

    modal.open(false);
  }


  /// <summary>
  /// 交換完了モーダルを表示する
  /// </summary>
  private void showCompleteExchangeModal(UnityAction onCompleteClose)
  {
    var completeExchange = GameTextsAssetManager.getText("scene_trade_modal_complete_exchange_message");
    var completeHeader = GameTextsAssetManager.getText("scene_trade_modal_complete_exchange_header");
    var completeBtnLabel = GameTextsAssetManager.getText("scene_trade_modal_complete_exchange_btn_ok");

    SimpleModalManager.show(canvas,
                            completeHeader,
                            completeExchange,
                            completeBtnLabel,
                            null,
                            delegate() {
                              if(onCompleteClose != null)
                              {
                                onCompleteClose();
                              }
                            });
  }

  /// <summary>
  /// Shows the story detail.
  /// 
  /// </summary>
  /// <param name="story">Story.</param>
  private void showStoryDetail(Story story)
  {
    GameManager.gameManager.onUnloadScene = () => {
      canvas.gameObject.SetActive(true);
      Debug.Log("End story detail");
    };

    canvas.gameObject.SetActive(false);
    loadSceneAdd("StoryDetail", story);
  }


  /// <summary>
  /// 交換申請を承諾
  /// </summary>
  /// <param name="exhibitionId">Exhibition identifier.</param>
  /// <param name="offerId">オファーを行ったユーザーのストーリーID</param>
  /// <param name="onDone">Action on done</param>
  private void doExchange(int exhibitionId, int offerId, UnityAction<JsonDeserialization.Result> onDone)
  {
    // スクリーンのタッチを無効にする
    InertFilter.show(canvas, false);

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode}
    };

    string requestUrl = "exchange/myexhibitions/e_id/offers/o_id";
    requestUrl = requestUrl.Replace("e_id", exhibitionId.ToString());
    requestUrl = requestUrl.Replace("o_id", offerId.ToString());

    ApiAccessor.request(requestUrl,
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          if (onDone != null)
                          {
                            onDone(results.success);
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          ErrorModalManager.show(results.errors, results.core.status, delegate() {
                            this.doExchange(exhibitionId, offerId, onDone);
                          }, ErrorModalManager.ErrorType.API);
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  /// <summary>
  /// 交換所へのオファーが可能かどうか判定
  /// 
  /// </summary>
  /// <param name="exhibitionId">Exhibition identifier.</param>
  /// <param name="onDone">On done.</param>
  private void checkExchangeValid(int exhibitionId, UnityAction<bool> onDone)
  {
    InertFilter.show(canvas, false);

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode}
    };

    string requestUrl = "exchange/exhibitions/e_id/valid";
    requestUrl = requestUrl.Replace("e_id", exhibitionId.ToString());

    ApiAccessor.request(requestUrl,
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          if (results.success.result == "ok")
                          {
                            if (onDone != null)
                            {
                              onDone(true);
                            }
                          }
                          else
                          {
                            if (onDone != null)
                            {
                              onDone(false);
                            }
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          if (results.core.status == GameDefine.ERROR_INTERNET_NOT_REACHABLE) {
                            ErrorModalManager.show(results.errors, results.core.status, delegate() {
                              this.checkExchangeValid(exhibitionId, onDone);
                            }, ErrorModalManager.ErrorType.API);
                          } else if (results.core.status == GameDefine.API_STATUS_CODE_MASTER_OLD) {
                            ErrorModalManager.show(results.errors, results.core.status, null, ErrorModalManager.ErrorType.API);
                          } else {
                            if (onDone != null)
                            {
                              onDone(false);
                            }
                          }
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  /// <summary>
  /// 交換所にストーリーをオファーする
  /// </summary>
  /// <param name="exhibitId">Exhibition identifier.</param>
  /// <param name="offerId">Offer identifier.</param>
  /// <param name="onDone">On done.</param>
  private void offerExchange(int exhibitId, int offerId, UnityAction<bool> onDone)
  {
    InertFilter filter = InertFilter.show(canvas, false);
    filter.setSearchingPanel(GameTextsAssetManager.getText("scene_trade_panel_offer"));

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode}, // @caution string で渡したらエラーになる仕組み
      {"story_id", offerId}
    };

    string requestUrl = "exchange/exhibitions/e_id/offer";
    requestUrl = requestUrl.Replace("e_id", exhibitId.ToString());

    ApiAccessor.request(requestUrl,
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          if (results.core.status == GameDefine.API_STATUS_CODE_SUCCESS)
                          {
                            if (results.success.messages != null && results.success.messages.Count > 0)
                            {
                              Debug.Log(results.success.messages[0]);
                            }

                            var IsExchange = results.success.is_exchanged == 1 ? true: false;

                            if (onDone != null)
                            {
                              onDone(IsExchange);
                            }
                          } else {
                            if (results.errors != null)
                            {
                              Debug.Log(results.errors.messages[0]);
                            }
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          ErrorModalManager.show(results.errors, results.core.status, delegate() {
                            this.offerExchange(exhibitId, offerId, onDone);
                          }, ErrorModalManager.ErrorType.API);
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  /// <summary>
  /// ギフトを出品登録する
  /// </summary>
  /// <returns>The exhibit.</returns>
  /// <param name="slotIndex">Slot index.</param>
  /// <param name="storyId">交換所に出品するストーリーのID</param>
  /// <param name="onDone">成功後のメソッド</param>
  private IEnumerator exhibit(int slotIndex, int storyId, UnityAction onDone)
  {
    /**
     * Wait for response
     */
    yield return null;

    bool isGetLocationDone = false;

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode},
      {"story_id", storyId},
      {"slot", slotIndex},
    };

    #if UNITY_ANDROID
    #if UNITY_2017_1_OR_NEWER
    UnityEngine.Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
    #else
	  UnityEngine.Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
    #endif
    #endif

    // スクリーンのタッチを無効にする
    InertFilter.show(canvas, false);
    UnityEngine.Handheld.StartActivityIndicator();

    // location
    GpsChecker.getLocation(
      (Vector2 location) => {
        isGetLocationDone = true;

        requestParams.Add("lat", location.x.ToString(System.Globalization.CultureInfo.InvariantCulture));
        requestParams.Add("lng", location.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
      },
      (int errorCode) => {
        isGetLocationDone = true;
      });

    // Location取れるまで待つ
    while (!isGetLocationDone)
    {
      yield return new WaitForSeconds(1f);
    }

    UnityEngine.Handheld.StopActivityIndicator();

    // 元の処理
    ApiAccessor.request("exchange/myexhibitions/set",
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          List<Exhibition> exhibitions = results.success.my_exhibitions;
                          UserStoryInfo userStoryInfo  = results.success.user_story_info;

                          _myTradeListView.updateContent(userStoryInfo, exhibitions);

                          if (onDone != null)
                          {
                            onDone();
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          ErrorModalManager.show(results.errors, results.core.status, delegate() {
                            this.StartCoroutine(exhibit(slotIndex, storyId, onDone));
                          }, ErrorModalManager.ErrorType.API);
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  /// <summary>
  /// ギフトの出品をキャンセルする
  /// </summary>
  /// <param name="exhibition">Exhibition.</param>
  /// <param name="onDone">作成完了時</param>
  private void cancelExhibit(Exhibition exhibition, UnityAction<Result> onDone)
  {
    string requestUrl = "exchange/myexhibitions/id/cancel";
    requestUrl = requestUrl.Replace("id", exhibition.id.ToString());

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode},
      {"slot", exhibition.slot},
    };

    InertFilter.show(canvas, false);

    ApiAccessor.request(requestUrl,
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          if (onDone != null)
                          {
                            onDone(results.success);
                          }
                        },
                        (JsonDeserialization.Results results) => {
                          ErrorModalManager.show(results.errors, results.core.status, delegate() {
                            this.cancelExhibit(exhibition, onDone);
                          }, ErrorModalManager.ErrorType.API);
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  /// <summary>
  /// 申請をキャンセルする
  /// </summary>
  /// <param name="offerId">Offer identifier.</param>
  private void cancelOffer(int offerId)
  {
    InertFilter.show(canvas, false);

    string requestUrl = "exchange/offers/id/cancel";
    requestUrl = requestUrl.Replace("id", offerId.ToString());

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode}
    };

    ApiAccessor.request(requestUrl,
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          var userOffers = results.success.user_offers;
                          _offerListView.updateOfferLists(userOffers);

                          InertFilter.show(this.canvas, false);

                          var title = GameTextsAssetManager.getText("scene_trade_modal_complete_cancel_offer_header");
                          var message = GameTextsAssetManager.getText("scene_trade_modal_complete_cancel_offer_message");
                          var okBtnLabel = GameTextsAssetManager.getText("scene_trade_modal_complete_cancel_offer_btn_ok");

                          SimpleModalManager.show(canvas,
                                                  title,
                                                  message,
                                                  okBtnLabel,
                                                  null,
                                                  delegate() {
                                                    InertFilter.hide();
                                                  });
                        },
                        (JsonDeserialization.Results results) => {
                          updateOffers(delegate() {
                            ErrorModalManager.show(results.errors, results.core.status, delegate() {
                              cancelOffer(offerId);
                            }, ErrorModalManager.ErrorType.API);
                          });
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  /// <summary>
  /// 受け取り交換所に申請があるかどうか確認
  /// </summary>
  private void checkOffer()
  {
    Debug.Log("自分の出品に申請かあるかどうかチェック");

    var requestParams = new Dictionary<object, object>()
    {
      {"api_code", GameManager.gameManager.apiCode},
    };

    // 受け取り申請着信リストを取得
    ApiAccessor.request("exchange/myexhibitions",
                        requestParams,
                        (JsonDeserialization.Results results) => {
                          var exhibitions = results.success.my_exhibitions;

                          if (exhibitions == null || exhibitions.Count < 1)
                          {
                            return;
                          }

                          var isOffered = false;

                          foreach(var exhibition in exhibitions)
                          {
                            if (exhibition.offer_count.current > 0)
                            {
                              isOffered = true;
                              break;
                            }
                          }

                          _offerMark.SetActive(isOffered);
                        },
                        (JsonDeserialization.Results results) => {
                          // Pass
                        },
                        ApiAccessor.TYPE.POST, false);
  }


  /// <summary>
  /// GPS for Android のチェック処理のメソッド
  /// </summary>
  private void gpsCheckForAndroid()
  {
  }
}
