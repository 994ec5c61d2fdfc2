/*
 * Builds and switches between two screens of offer data: a main list of the user's pending offers
 * and a paged trade history. init must run first, because it caches child transforms by path and
 * wires the show-history and back buttons that the other methods depend on. updateOfferLists and
 * updateHistoryView each destroy the panels they built last time, then build one ListPanel per
 * record. Each panel gets a header, a StoryIconPair and a date line. Handlers supplied through the
 * setter-only properties are called from the listeners attached to buttons and icons. changeView
 * shows exactly one screen, picked by its index in View.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using JsonDeserialization;

public class OfferListView : MonoBehaviour {

	private Transform _tf;

	/// <summary>
	/// Values are used as indices into _viewTFs, so the order here must match the array built in
	/// init (MAIN = 0 main view, HISTORY = 1 history view).
	/// </summary>
	public enum View {
		MAIN,
		HISTORY
	}

	private Transform _mainViewTF;
	/// <summary>
	/// Panels created by the last updateOfferLists call; clearOfferList destroys them and resets
	/// this to null.
	/// </summary>
	private GameObject[] _offerPanelObjs;
	private Text _offerNoResultText;
	private Transform _offerListPanelsTF;
	private RectTransform _offerListPanelsRT;
	private VerticalLayoutGroup _offerListPanelsVLG;

	private Transform _historyViewTF;
	private Transform _historyListPanelsTF;
	private Text _historyNoResultText;
	private GameObject[] _historyPanelObjs;
	private Pager _historyPager;

	private Transform[] _viewTFs;

	/// <summary>
	/// Stored handlers are invoked from listeners added in init and in the update methods, so they
	/// can be set or replaced at any time before a click.
	/// </summary>
	private UnityAction<int> _onClickCancelOfferBtn;
	public UnityAction<int> onClickCancelOfferBtn{
		set { _onClickCancelOfferBtn = value; }
	}

	private UnityAction _onClickShowHistoryBtn;
	public UnityAction onClickShowHistoryBtn{
		set { _onClickShowHistoryBtn = value; }
	}

	private UnityAction _onClickBackBtn;
	public UnityAction onClickBackBtn{
		set { _onClickBackBtn = value; }
	}

	private UnityAction<Story> _onLongTapIcon;
	public UnityAction<Story> onLongTapIcon{
		set { _onLongTapIcon = value; }
	}

	/// <summary>
	/// Every FindChild path must exist under this object, otherwise the following GetComponent or
	/// SetActive call throws.
	/// </summary>
	public void init(){

		_tf = transform;
		_mainViewTF = _tf.FindChild( "MainView" );
		_historyViewTF = _tf.FindChild( "HistoryView" );
		// Array order mirrors the View enum, which changeView relies on.
		_viewTFs = new Transform[]{ _mainViewTF, _historyViewTF };

		// main view
		_offerListPanelsTF = _mainViewTF.FindChild( "ScrollView/Viewport/OfferListPanels" );
		_offerListPanelsRT = _offerListPanelsTF.GetComponent<RectTransform>();
		_offerListPanelsVLG = _offerListPanelsTF.GetComponent<VerticalLayoutGroup>();

		_offerNoResultText = _mainViewTF.FindChild( "NoResultText" ).GetComponent<Text>();
		// Stays hidden until an update is given an empty list.
		_offerNoResultText.gameObject.SetActive( false );

		Button showHistoryBtn = _mainViewTF.FindChild( "ShowHistoryButton" ).GetComponent<Button>();
		showHistoryBtn.onClick.AddListener( () => {
			if( _onClickShowHistoryBtn != null ){
				_onClickShowHistoryBtn();
			}
		} );

		// history view
		_historyListPanelsTF = _historyViewTF.FindChild( "ScrollView/Viewport/HistoryListPanels" );

		_historyNoResultText = _historyViewTF.FindChild( "NoResultText" ).GetComponent<Text>();
		_historyNoResultText.gameObject.SetActive( false );

		Button backBtn = _historyViewTF.FindChild( "BackButton" ).GetComponent<Button>();
		backBtn.onClick.AddListener( () => {
			if( _onClickBackBtn != null ){
				_onClickBackBtn();
			}
			// The back button runs the external handler first and then returns to MAIN itself, so
			// a handler does not need to switch views.
			changeView( View.MAIN );
		} );

		_historyPager = _historyViewTF.FindChild( "Pager" ).GetComponent<Pager>();
		_historyPager.init();
	}

	/// <summary>
	/// Activates the view whose index equals the enum value and deactivates the rest; for example,
	/// HISTORY (1) shows the history view and hides the main view.
	/// </summary>
	public void changeView( View view ){
		for( int i=0; i < _viewTFs.Length; i++ ){
			if( i == (int)view ){
				_viewTFs[i].gameObject.SetActive( true );
			} else {
				_viewTFs[i].gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Rebuilds the offer panels from scratch; offers must be non-null, since its Count is read
	/// before the loop.
	/// </summary>
	public void updateOfferLists( List<UserOffer> offers ){

		clearOfferList();

		_offerPanelObjs = new GameObject[ offers.Count ];

		// The content height starts with the vertical padding, and each panel then adds its
		// preferred height plus spacing; two 300-high panels with padding 10/10 and spacing 20
		// give 20 + 320 + 320 = 660.
		float listPanelsContainerPreferredHeight = ( _offerListPanelsVLG.padding.bottom + _offerListPanelsVLG.padding.top );

		for( int i=0; i < offers.Count; i++ ){
			// ListHeader
			ListHeader listHeader = ListHeader.create();
			listHeader.addText( "あなた" );
			listHeader.addChangeMark();
			listHeader.addText( offers[i].other.user_name );

			// StoryIconPair
			StoryIconPair pair = StoryIconPair.create( offers[i].me.story, offers[i].other.story );
			pair.onLongTapIcon = ( Story story ) => {
				if( _onLongTapIcon != null ){
					_onLongTapIcon( story );
				}
			};

			// CancelApplyButton
			GameObject btnObj = (GameObject)Instantiate( Resources.Load( "Prefabs/UI/ButtonRed" ) );
			Transform cancelApplyButtonTF = btnObj.transform;
			Button btn = btnObj.GetComponent<Button>();
			btnObj.GetComponentInChildren<Text>().text = GameTextsAssetManager.getText( "scene_trade_inapply_btn_cancel_apply" );
			// The id is copied into a loop-local variable so each listener keeps its own offer's
			// id instead of reading offers[i] through the shared loop counter.
			int offerId = offers[i].me.offer_id;
			btn.onClick.AddListener( () => {
				_onClickCancelOfferBtn( offerId );
			} );
			// Setting parent keeps the world transform, so localScale is reset to one to undo any
			// scale inherited from the canvas.
			cancelApplyButtonTF.parent = pair.transform;
			cancelApplyButtonTF.localScale = Vector3.one;

			// PairContainer
			pair.setWidth( 540 );

			// Period
			GameObject txtObj = (GameObject)Instantiate( Resources.Load( "Prefabs/UI/Text" ) );
			txtObj.GetComponent<Text>().text = GameTextsAssetManager.getText( "scene_trade_inapply_label_period" ) + " " + offers[i].other.end_date + "迄";
			LayoutElement txtLE = txtObj.AddComponent<LayoutElement>();
			// A fixed preferred height gives the period line a 48-unit row inside the panel's
			// layout.
			txtLE.preferredHeight = 48;

			// ListPanel
			ListPanel listPanel = ListPanel.create();
			Transform panelTF = listPanel.transform;
			listPanel.init();
			listPanel.addContent( listHeader.gameObject );
			listPanel.addContent( pair.gameObject );
			listPanel.addContent( txtObj );
			panelTF.SetParent( _offerListPanelsTF );
			panelTF.localScale = Vector3.one;

			// This needs ListPanel to carry a LayoutElement whose preferredHeight already includes
			// the three added contents.
			listPanelsContainerPreferredHeight += listPanel.GetComponent<LayoutElement>().preferredHeight + _offerListPanelsVLG.spacing;

			_offerPanelObjs[i] = listPanel.gameObject;
		}

		// With zero offers the no-result text is shown and the content height stays at padding
		// only.
		if( offers.Count < 1 ){
			_offerNoResultText.gameObject.SetActive( true );
		} else {
			_offerNoResultText.gameObject.SetActive( false );
		}

		// The scroll content is sized explicitly from the summed height, so the scroll range
		// covers every panel.
		_offerListPanelsRT.sizeDelta = new Vector2( GameDefine.SCROLLVIEW_CONTENT_WIDTH, listPanelsContainerPreferredHeight );
	}

	/// <summary>
	/// Does nothing when no panels exist; otherwise destroys each one and nulls the array, so a
	/// repeat call is harmless.
	/// </summary>
	public void clearOfferList(){
		if( _offerPanelObjs == null ){
			return;
		}

		if( _offerPanelObjs.Length < 1 ){
			return;
		}

		foreach( GameObject obj in _offerPanelObjs ){
			Destroy( obj );
		}

		_offerPanelObjs = null;
	}

	/// <summary>
	/// Same rebuild pattern as updateOfferLists but without the height calculation. Each side of
	/// the header shows a fixed label when is_me is 1, and the other party's user name otherwise.
	/// </summary>
	public void updateHistoryView( List<ExhibitionHistory> history, PageLinks links ){
		clearHistoryView();

		_historyPanelObjs = new GameObject[ history.Count ];
		for( int i=0; i < history.Count; i++ ){
			// list header
			ListHeader listHeader = ListHeader.create();
			if( history[i].exhibition.is_me == 1 ){
				listHeader.addText( "あなた" );
			} else {
				listHeader.addText( history[i].exhibition.user_name );
			}
			listHeader.addChangeMark();
			if( history[i].offer.is_me == 1 ){
				listHeader.addText( "あなた" );
			} else {
				listHeader.addText( history[i].offer.user_name );
			}

			// StoryIconPair
			StoryIconPair historyIcons = StoryIconPair.create( history[i].exhibition.story, history[i].offer.story );
			historyIcons.onLongTapIcon = ( Story story ) => {
				if( _onLongTapIcon != null ){
					_onLongTapIcon( story );
				}
			};

			// Period
			GameObject period = (GameObject)Instantiate( Resources.Load( "Prefabs/UI/Text" ) );
			LayoutElement periodLE = period.AddComponent<LayoutElement>();
			periodLE.preferredHeight = 48;
			Text periodText = period.GetComponent<Text>();
			periodText.text = GameTextsAssetManager.getText( "scene_trade_history_trade_date" ) + history[i].exchanged_date;

			// list panel
			ListPanel listPanel = ListPanel.create();
			Transform panelTF = listPanel.transform;
			listPanel.init();
			listPanel.addContent( listHeader.gameObject );
			listPanel.addContent( historyIcons.gameObject );
			listPanel.addContent( periodText.gameObject );
			panelTF.SetParent( _historyListPanelsTF );
			panelTF.localScale = Vector3.one;

			_historyPanelObjs[i] = listPanel.gameObject;
		}

		if( history.Count < 1 ){
			_historyNoResultText.gameObject.SetActive( true );
		} else {
			_historyNoResultText.gameObject.SetActive( false );
		}

		UnityAction onClickHistoryPagerLeftBtn = null;
		// The pager gets the stored left handler only when links.prev is not string.Empty;
		// otherwise it gets null. The right side follows the same rule using links.next.
		if( links.prev != string.Empty ){
			onClickHistoryPagerLeftBtn = _onClickHistoryPagerLeftBtn;
		} else {
			onClickHistoryPagerLeftBtn = null;
		}
		UnityAction onClickHistoryPagerRightBtn = null;
		if( links.next != string.Empty ){
			onClickHistoryPagerRightBtn = _onClickHistoryPagerRightBtn;
		} else {
			onClickHistoryPagerRightBtn = null;
		}
		_historyPager.setContents( onClickHistoryPagerLeftBtn, onClickHistoryPagerRightBtn );
	}

	/// <summary>
	/// Mirrors clearOfferList for the history panels.
	/// </summary>
	private void clearHistoryView(){
		if( _historyPanelObjs == null ){
			return;
		}

		if( _historyPanelObjs.Length < 1 ){
			return;
		}

		foreach( GameObject obj in _historyPanelObjs ){
			Destroy( obj );
		}

		_historyPanelObjs = null;
	}

	private UnityAction _onClickHistoryPagerLeftBtn;
	private UnityAction _onClickHistoryPagerRightBtn;
}
