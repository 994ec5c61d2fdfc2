/*
 * Builds the guild support screen, where the player spends a limited number of supports on guild
 * members to receive an item. Start hides all four views and sends guests straight to the invalid
 * view. Otherwise it requests the member list, the remaining and maximum support counts and the
 * reward item, and stores them in fields. The success callback calls initScene, which fills the
 * texts and then shows the limited view, the invalid view or the member list. Each member panel's
 * button calls doSupport with that member's index. A successful support replaces the stored fields
 * and opens a completion modal, and the list and counter are rebuilt only after that modal closes.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using JsonDeserialization;
public class GuildSceneController : SceneController
{

  /// <summary>
  /// The numeric values double as indexes into _views, so they must stay 0 to 3 to match the
  /// four-slot array built in Start.
  /// </summary>
  private enum ViewType
  {
    MAIN = 0,
    LIMITED = 1,
    INVALID = 2,
    PC_MAINTENANCE = 3
  }

  private Text _supportNumText;
  private Text _itemNameAndNumText;
  private Transform _memberListPanelTF;
  private RectTransform _memberListPanelRT;
  private VerticalLayoutGroup _memberListPanelVLG;
  private GameObject _memberListScrollView;
  private GameObject _invalidView;
  private GameObject _supportLimitedView;
  private GameObject _pcMaintenanceView;
  /// <summary>
  /// Indexed by (int)ViewType and holds the same GameObjects as the named view fields, so
  /// changeView and direct SetActive calls act on the same objects.
  /// </summary>
  private GameObject[] _views;
  private Button _tutorialBtn;

  protected override void Awake()
  {
    base.Awake();
  }

  protected override void Start()
  {
    base.Start();

    SceneHeader.setTitle(GameTextsAssetManager.getText("scene_guild_title"));

    _invalidView = canvasTF.FindChild("InvalidView").gameObject;
    _invalidView.SetActive(false);

    _supportLimitedView = canvasTF.FindChild("SupportLimitedView").gameObject;
    _supportLimitedView.SetActive(false);

    _pcMaintenanceView = canvasTF.FindChild("MaintenanceView").gameObject;
    _pcMaintenanceView.SetActive(false);

    _views = new GameObject[4];
    _views[(int)ViewType.MAIN] = canvasTF.FindChild("MainView").gameObject;
    _views[(int)ViewType.LIMITED] = _supportLimitedView;
    _views[(int)ViewType.INVALID] = _invalidView;
    _views[(int)ViewType.PC_MAINTENANCE] = _pcMaintenanceView;

    // Every view starts hidden, so initScene can show _supportLimitedView alone without calling
    // changeView.
    foreach (GameObject view in _views)
    {
      view.SetActive(false);
    }

    //not request
    if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST)
    {
      changeView(ViewType.INVALID);
      return;
    }

    var options = new Dictionary<object, object>()
				{
					{"api_code", GameManager.gameManager.apiCode},
        };
    // The callbacks run later, so _members and the other response fields are unset until the
    // success callback has stored them.
    ApiAccessor.request("/guildsupport/members", options, results =>
    {
      _members = results.success.members;
      _supportNumRemain = results.success.times.remain;
      Debug.Log("残り支援回数 : " + _supportNumRemain);
      _supportNumMax = results.success.times.max;
      Debug.Log("最大支援回数 : " + _supportNumMax);
      _supportItem = results.success.guild_support_item;
      initScene();
    }, results =>
    {
      // On a PC-maintenance status the maintenance view is shown. On a master-old status only the
      // error modal appears and every view stays hidden. Any other failure shows the invalid view.
      if (results.core.status == GameDefine.API_STATUS_CODE_MAINTENANCE_PC)
      {
        changeView(ViewType.PC_MAINTENANCE);
      }
      else if (results.core.status == GameDefine.API_STATUS_CODE_MASTER_OLD)//token エラー
      {
        ErrorModalManager.show(results.errors, results.core.status);
      }
      else
      {
        changeView(ViewType.INVALID);
      }
    }, ApiAccessor.TYPE.POST, true);


    // This runs as soon as the request is issued, without waiting for either callback.
    base.Init();
  }

  /// <summary>
  /// Filled from the members response and replaced after each successful support. The member
  /// panels' indexes point into this list.
  /// </summary>
  private List<Member> _members;
  private int _supportNumRemain;
  private int _supportNumMax;
  private GuileSupportItem _supportItem;

  private void initScene()
  {
    _supportNumText = canvasTF.FindChild("MainView/SupportNumText").GetComponent<Text>();
    setSupportNum();

    Image itemImage = canvasTF.FindChild("MainView/ItemPanel/itemImage").GetComponent<Image>();
    itemImage.sprite = PcItemAssetManager.getSprite(_supportItem.item.type, _supportItem.item.id);

    _itemNameAndNumText = canvasTF.FindChild("MainView/ItemPanel/ItemNameAndNumText").GetComponent<Text>();
    setIemNameAndNum();
    _tutorialBtn = canvasTF.FindChild("TutorialButton").GetComponent<Button>();
    _tutorialBtn.gameObject.SetActive(false);
    _tutorialBtn.onClick.AddListener(() =>
    {
      TutorialModal.show(canvas, GameDefine.TUTORIAL_CATEGORY.GUILD);
    });

    // max回数実行済み
    if (_supportNumRemain == 0)
    {
      // 記念写メ表示
      _supportLimitedView.SetActive(true);
      return;
    }
    //ギルメン存在なし
    if (_members.Count < 1)
    {
      changeView(ViewType.INVALID);
      return;
    }

    _memberListPanelTF = canvasTF.FindChild("MainView/MemberListScrollView/Viewport/MemberListPanels");
    _memberListPanelRT = _memberListPanelTF.GetComponent<RectTransform>();
    _memberListPanelVLG = _memberListPanelTF.GetComponent<VerticalLayoutGroup>();

    setMemberList();

    changeView(ViewType.MAIN);

    TutorialModal.showFirst(canvas, GameDefine.TUTORIAL_CATEGORY.GUILD);
  }

  private void setSupportNum()
  {
    // For example, 2 remaining out of 5 gives the label text followed by "2/5".
    _supportNumText.text = GameTextsAssetManager.getText("scene_guild_label_supportnum") + _supportNumRemain + "/" + _supportNumMax;
  }

  private void setIemNameAndNum()
  {
    // For example, a quantity of 3 gives the item name followed by "x3".
    _itemNameAndNumText.text = _supportItem.item.name + "x" + _supportItem.item.quantity;
  }

  /// <summary>
  /// Leaves exactly the view at index (int)type active and deactivates all the others.
  /// </summary>
  private void changeView(ViewType type)
  {
    for (int i = 0; i < _views.Length; i++)
    {
      if (i == (int)type)
      {
        _views[i].SetActive(true);
      }
      else
      {
        _views[i].SetActive(false);
      }
    }
  }

  private void setMemberList()
  {
    // The content height is padding plus each panel's preferred height plus spacing, with spacing
    // also added after the last panel. For example, 10+10 padding and three 100-high panels with
    // spacing 5 give 20 + 3×105 = 335.
    float sumHeight = _memberListPanelVLG.padding.top + _memberListPanelVLG.padding.bottom;
    for (int i = 0; i < _members.Count; i++)
    {
      // A per-iteration copy, so each panel's delegate passes its own index rather than the final
      // loop value.
      var memberPanelIndex = i;
      MemberPanel memberPanel = MemberPanel.create();
      Transform memberPanelTF = memberPanel.transform;
      memberPanel.setContent(_members[i]);
      memberPanel.onClickSupportBtn = delegate ()
      {
        doSupport(memberPanelIndex);
      };

      memberPanelTF.SetParent(_memberListPanelTF);
      // Resets the scale after reparenting so the panel keeps unit scale under the list panel.
      memberPanelTF.localScale = Vector3.one;
      sumHeight += memberPanelTF.GetComponent<LayoutElement>().preferredHeight + _memberListPanelVLG.spacing;
    }
    // Sizes the scroll content to the computed height so the whole list can be scrolled. The width
    // is a fixed constant.
    _memberListPanelRT.sizeDelta = new Vector2(GameDefine.SCROLLVIEW_CONTENT_WIDTH, sumHeight);
  }

  private void clearMemberList()
  {
    foreach (Transform child in _memberListPanelTF)
    {
      // Unity defers Destroy until the end of the frame, so setMemberList right after this still
      // computes the height only from the new panels it adds.
      Destroy(child.gameObject);
    }
  }

  private void doSupport(int index)
  {
    // The index is resolved against _members as it stands when the button is pressed.
    Debug.Log(_members[index].name + "さんをサポート!");

    var options = new Dictionary<object, object>()
				{
					{"api_code", GameManager.gameManager.apiCode},
					{"pc_user_id", _members[index].pc_user_id}
				};
    // The member's name is read from the old list before _members is replaced by the response. The
    // list is not rebuilt until the modal closes, so the panels still hold indexes into the old
    // list until then.
    ApiAccessor.request("guildsupport/support", options, result =>
    {
      if (result.core.status == GameDefine.API_STATUS_CODE_SUCCESS)
      {
        InertFilter.show(canvas, false);
        showCompleteSupportModal(_members[index].name);
        _members = result.success.members;
        _supportNumRemain = result.success.times.remain;
        _supportNumMax = result.success.times.max;
        _supportItem = result.success.guild_support_item;
      }
    }, results =>
    {
      // The error modal receives a retry delegate that repeats the support for the same index.
      ErrorModalManager.show(results.errors, results.core.status, delegate ()
      {
        doSupport(index);
      });
    }, ApiAccessor.TYPE.POST, true);
  }

  private void showCompleteSupportModal(string memberName)
  {
    Modal modal = Modal.create(canvas);
    modal.setHeaderText(GameTextsAssetManager.getText("scene_guild_modal_header_completesupport"));
    modal.addTextContent(memberName + GameTextsAssetManager.getText("scene_guild_modal_label_membername"), GameDefine.Color.Main, TextAnchor.MiddleCenter);
    modal.addButton("OK", delegate()
    {
      // The refresh is deferred to onCompleteClose so it runs after the modal finishes closing.
      // InertFilter.hide here pairs with the InertFilter.show call in doSupport.
      modal.onCompleteClose.Add(delegate () {
        // 表示内容の更新
        clearMemberList();
        setMemberList();
        setSupportNum();
        // If this support used the last remaining count, the screen switches to the limited view.
        if (_supportNumRemain == 0)
        {
          changeView(ViewType.LIMITED);
        }
        InertFilter.hide();
      });
      modal.close();
    }, Modal.ButtonColor.GREEN);
    modal.open(false);
  }
}
