/*
 * Builds and runs a modal for proposing a trade against another user's exhibition. The modal shows
 * that exhibition's icon and owner name, the period, a guide line, the user's own stories in a
 * scroll view, a pager and a cancel button. The intended order is create, then init, then show.
 * changeModalPagerContent and updateStoryIcons can later refresh the pager and the icon list.
 * Choosing an exchangeable story or pressing the change button queues work on the modal's
 * onCompleteClose and then closes the modal: the matching handler runs first, then this manager's
 * GameObject is destroyed. Cancel instead hides InertFilter before destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using JsonDeserialization;

public class TradeApplayModalManager : MonoBehaviour {
  
	private Modal _modal;
	private Pager _pager;

	private UnityAction<string, Exhibition, UserStory> _onTapIcon;
	public UnityAction<string, Exhibition, UserStory> onTapIcon{
		set { _onTapIcon = value; }
	}

	private UnityAction<Story> _onLongTapIcon;
	public UnityAction<Story> onLongTapIcon{
		set { _onLongTapIcon = value; }
	}

	private UnityAction<string, Exhibition, int> _onClickChangeBtn;
	public UnityAction<string, Exhibition, int> onClickChangeBtn{
		set{ _onClickChangeBtn = value; }
	}

	private UnityAction<string> _onClickPagerLeftBtn;
	public UnityAction<string> onClickPagerLeftBtn{
		set{ _onClickPagerLeftBtn = value; }
	}

	private UnityAction<string> _onClickPagerRightBtn;
	public UnityAction<string> onClickPagerRightBtn{
		set{ _onClickPagerRightBtn = value; }
	}

	/// <summary>
	/// Only creates a host GameObject carrying this component; nothing is built until init is
	/// called.
	/// </summary>
	public static TradeApplayModalManager create(){
		TradeApplayModalManager self = new GameObject( "TradeApplayModalManager" ).AddComponent<TradeApplayModalManager>();
		return self;
	}

	public void init( Canvas canvas, string username, Exhibition exhibition, List<UserStory> userStories ){

		_modal = Modal.create( canvas );

		// Kept in fields so the tap callbacks in createStoryIcons can report them.
		_userName = username;
		_exhibition = exhibition;

		var userInfo = new GameObject( "UserInfo" ).AddComponent<HorizontalLayoutGroup>();
		Transform userInfoTF = userInfo.transform;
		userInfo.childAlignment = TextAnchor.MiddleLeft;
		userInfo.childForceExpandHeight = false;
		userInfo.childForceExpandWidth = false;
		userInfo.spacing = 28;
		// Left-aligned row with a fixed preferred width of 420, holding the exhibition icon and
		// the owner name.
		userInfo.gameObject.AddComponent<LayoutElement>().preferredWidth = 420;

		// icon
		StoryIcon exhibitionStoryIcon = StoryIcon.create( exhibition.story );
		exhibitionStoryIcon.onLongTap = () => {
			if( _onLongTapIcon != null ){
				_onLongTapIcon( exhibition.story );
			}
		};
		// The exhibition icon responds only to long taps.
		exhibitionStoryIcon.tapEnabled = false;
		exhibitionStoryIcon.transform.SetParent( userInfoTF );

		// name
		GameObject nameObj = (GameObject)Instantiate( Resources.Load( "Prefabs/UI/Text" ) );
		Text name = nameObj.GetComponent<Text>();
		name.text = _userName;
		name.transform.SetParent( userInfoTF );

		// scroll view
		_iconsScrollView = IconsScrollView.create();
Debug.Log(userStories);
		// The scroll view must exist before this call because createStoryIcons adds each icon to
		// it.
		createStoryIcons( userStories );

		// header
		_modal.setHeaderText( GameTextsAssetManager.getText( "scene_trade_modal_offer_header" ) );

		// main content ----------------------------------------
		// user name
		_modal.addContent( userInfo.gameObject );

		// period
		_modal.addTextContent( GameTextsAssetManager.getText( "scene_trade_modal_offer_label_period" ) + exhibition.end_date + "迄", GameDefine.Color.Main, TextAnchor.MiddleCenter );

		// guide attention
		_modal.addTextContent( GameTextsAssetManager.getText( "scene_trade_modal_offer_gide_offer" ), GameDefine.Color.Main, TextAnchor.MiddleLeft );

		// icon list header
		ListHeader listHeader = ListHeader.create();
		listHeader.addText( GameTextsAssetManager.getText( "scene_trade_modal_offer_listheader_ownlist" ) );
		Button changeBtn = listHeader.addButton( GameTextsAssetManager.getText( "scene_trade_modal_offer_btn_change" ) );
		// The callback is registered on onCompleteClose before close(0), so the change handler
		// (given 1 as its third argument) and the destroy run once closing completes.
		changeBtn.onClick.AddListener( () => {
			_modal.onCompleteClose.Add( () => {
				if( _onClickChangeBtn != null ){
					_onClickChangeBtn( username, exhibition, 1 );
				}

				Destroy( gameObject );
			} );
			_modal.close( 0 );
		} );
		_modal.addContent( listHeader.gameObject );

		// icons
		_modal.addContent( _iconsScrollView.gameObject );

		// pager
		_pager = Pager.create();
		_modal.addContent( _pager.gameObject );

		// bottom buttons
		_modal.addButton( GameTextsAssetManager.getText( "scene_trade_modal_offer_btn_cancel" ), () => {
			_modal.onCompleteClose.Add( () => {
				InertFilter.hide();
				Destroy( gameObject );
			} );
			_modal.close( 0 );
		}, Modal.ButtonColor.RED );
	}

	private List<StoryIcon> _ownIcons;
	private IconsScrollView _iconsScrollView;
 

	private string _userName;
	private Exhibition _exhibition;

	/// <summary>
	/// init must have run, since _modal is created there.
	/// </summary>
	public void show(){
		_modal.open( false );
	}

	/// <summary>
	/// Shows "current / last", for example "2 / 5". Each side that has a non-empty link gets an
	/// enabled button whose handler is passed that link string; a side with an empty link has its
	/// handler cleared and its button disabled.
	/// </summary>
	public void changeModalPagerContent( PageStatus pageStatus, PageLinks links ){
		_pager.setText( pageStatus.current + " / " + pageStatus.last );
		if( links.prev != string.Empty ){
			_pager.onClickLeftBtn = () => {
				if( _onClickPagerLeftBtn != null ){
					_onClickPagerLeftBtn( links.prev );
				}
			};
			_pager.setButtonInterractable( Pager.Side.LEFT, true );
		} else {
			_pager.onClickLeftBtn = null;
			_pager.setButtonInterractable( Pager.Side.LEFT, false );
		}

		if( links.next != string.Empty ){
			_pager.onClickRightBtn = () => {
				if( _onClickPagerRightBtn != null ){
					_onClickPagerRightBtn( links.next );
				}
			};
			_pager.setButtonInterractable( Pager.Side.RIGHT, true );
		} else {
			_pager.onClickRightBtn = null;
			_pager.setButtonInterractable( Pager.Side.RIGHT, false );
		}
	}

	/// <summary>
	/// Starts a fresh _ownIcons list on each call. Stories with can_exchange equal to 1 become
	/// tappable, while every other story gets the not-offer mark, grey colour and tapping disabled.
	/// Every icon gets a long-tap handler.
	/// </summary>
	private void createStoryIcons( List<UserStory> stories ){
		_ownIcons = new List<StoryIcon>();
		foreach( UserStory story in stories ){
			UserStory ownUserStory = null;
			// The closures below capture this per-iteration local, so each icon reports its own
			// story.
			ownUserStory = story;
			StoryIcon icon = StoryIcon.create( story.story );
			if( story.can_exchange == 1 ){
				// The tap closes the modal first; the tap handler and the destroy then run from
				// onCompleteClose.
				icon.onTap = () => {
					_modal.onCompleteClose.Add( () => {
						if( _onTapIcon != null ){
							_onTapIcon( _userName, _exhibition, ownUserStory );
						}

						Destroy( gameObject );
					} );
					_modal.close( 0 );
				};
			} else {
				icon.setNotOfferIcon();
				icon.setDefaultColor( Color.grey );
				icon.tapEnabled = false;
			}
			icon.onLongTap = () => {
				if( _onLongTapIcon != null ){
					_onLongTapIcon( ownUserStory.story );
				}
			};
			_iconsScrollView.addIcon( icon.gameObject );
			_ownIcons.Add( icon );
		}
	}

	/// <summary>
	/// The order matters: the old icons are destroyed before createStoryIcons replaces _ownIcons
	/// with a new list.
	/// </summary>
	public void updateStoryIcons( List<UserStory> stories ){
		clearStoryIcons();
		createStoryIcons( stories );
	}

	/// <summary>
	/// Destroys each icon's GameObject; the list itself is replaced on the next createStoryIcons
	/// call.
	/// </summary>
	public void clearStoryIcons(){
		if( _ownIcons != null && _ownIcons.Count > 0 ){
			foreach( StoryIcon storyIcon in _ownIcons ){
				Destroy( storyIcon.gameObject );
			}
		}
	}
}
