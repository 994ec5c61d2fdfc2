/*
 * Lists trade candidates as rows, one per user, each holding five slot icons. Three alternative
 * views cover invalid GPS, no result and the default state, and a search-type pager and an
 * application counter sit on top. init must run first to cache children and hide the alternative
 * views. updateList clears every row under the container and rebuilds rows in a fixed order: dummy
 * users (only when that list is given), then PC users, then GPS users. It also updates the counter
 * and isUpperLimit. changeView activates one entry of _views by its enum index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

using JsonDeserialization;

namespace Scenes.Trade {
	public class TradeListView : MonoBehaviour {

		private Transform _tf;

		/// <summary>
		/// The order must match _views in init: MAIN is the ScrollView, followed by the
		/// invalid-GPS, no-result and default views.
		/// </summary>
		public enum View {
			MAIN,
			INVALIDGPS,
			NORESULT,
			DEFAULT
		}

		private GameObject _listPanelsContainer;
		private Transform _listPanelsContainerTF;
		private UnityEngine.UI.Button _updateListBtn;
		public UnityEngine.UI.Button updateListBtn{
			set { _updateListBtn = value; }
		}

		private UnityAction _onClickUpdateListBtn;
		public UnityAction onClickUpdateListBtn{
			set { _onClickUpdateListBtn = value; }
		}

		private UnityAction<string, Exhibition> _onTapIcon;
		public UnityAction<string, Exhibition> onTapIcon{
			set { _onTapIcon = value; }
		}

		private UnityAction<Story> _onLongTapIcon;
		public UnityAction<Story> onLongTapIcon{
			set { _onLongTapIcon = value; }
		}

		private Pager _searchTypePager;
		private Text _applyPossibleNum;

		private GameObject[] _listPanels;

		private GameObject _invalidGpsView;
		private GameObject _noResultView;
		private GameObject _defaultView;

		/// <summary>
		/// Stays false until updateList compares the counts.
		/// </summary>
		private bool _isUpperLimit = false;

		private GameObject[] _views;
		public bool isUpperLimit{
			get{ return _isUpperLimit; }
		}

		public void init(){
			_tf = transform;
			_listPanelsContainer = _tf.FindChild( "ScrollView/Viewport/TradeListPanels" ).gameObject;
			_listPanelsContainerTF = _listPanelsContainer.transform;

			_searchTypePager = _tf.FindChild( "UpdateListPanel/Pager" ).GetComponent<Pager>();
			_searchTypePager.init();

			_updateListBtn = _tf.FindChild( "UpdateListPanel/UpdateListButton" ).GetComponent<UnityEngine.UI.Button>();
			_updateListBtn.onClick.AddListener( () => {
				if( _onClickUpdateListBtn != null ){
					_onClickUpdateListBtn();
				}
			} );

			_applyPossibleNum = _tf.FindChild( "ApplyPossibleNumText" ).GetComponent<Text>();

			_invalidGpsView = _tf.FindChild( "InvalidGpsView" ).gameObject;
			// The alternative views start hidden; the ScrollView keeps whatever state the scene
			// gave it.
			_invalidGpsView.SetActive( false );
			_noResultView = _tf.FindChild( "NoResultView" ).gameObject;
			_noResultView.SetActive( false );
			_defaultView = _tf.FindChild( "DefaultView" ).gameObject;
			_defaultView.SetActive( false );

			_views = new GameObject[]{ _tf.FindChild( "ScrollView" ).gameObject,
				_invalidGpsView,
				_noResultView,
				_defaultView };
		}

		/// <summary>
		/// pcUsers and gpsUsers are iterated without a null check, so only dummyUsers may be null.
		/// </summary>
		public void updateList( 
			List<UserExhibitions> dummyUsers, 
			List<UserExhibitions> gpsUsers, 
			List<UserExhibitions> pcUsers, 
			JsonDeserialization.Count offerCount ){

			clearList();

			if( dummyUsers != null ){
				foreach( UserExhibitions user in dummyUsers ){
					GameObject row = createListPanel( user );
					Transform rowTF = row.transform;
					UISpriteSetter panelSprite = rowTF.FindChild( "Name" ).GetComponent<UISpriteSetter>();
					// Dummy rows and GPS rows swap the Name sprite to headline01 and headline00
					// respectively; PC rows keep the prefab's sprite.
					panelSprite.changeSprite( "headline01" );
					rowTF.SetParent( _listPanelsContainerTF );
					rowTF.localScale = Vector3.one;
				}
			}
			foreach( UserExhibitions user in pcUsers ){
				GameObject row = createListPanel( user );
				Transform rowTF = row.transform;
				rowTF.SetParent( _listPanelsContainerTF );
				rowTF.localScale = Vector3.one;
			}
			foreach( UserExhibitions user in gpsUsers ){
				GameObject row = createListPanel( user );
				Transform rowTF = row.transform;
				UISpriteSetter panelSprite = rowTF.FindChild( "Name" ).GetComponent<UISpriteSetter>();
				panelSprite.changeSprite( "headline00" );
				rowTF.SetParent( _listPanelsContainerTF );
				rowTF.localScale = Vector3.one;
			}

			// With current 2 and max 3 the label reads "(" + localized label + "2/3)".
			_applyPossibleNum.text = "(" + GameTextsAssetManager.getText( "scene_trade_label_apply_possible_num" ) + offerCount.current + "/" + offerCount.max + ")";

			// The limit counts as reached when current is at or above max, so 3/3 gives true and
			// 2/3 gives false.
			if( offerCount.current >= offerCount.max ){
				_isUpperLimit = true;
			} else {
				_isUpperLimit = false;
			}
		}

		/// <summary>
		/// Always creates five icons, looking up slots 1 to 5 in user.exhibitions; a slot without
		/// an exhibition gets an empty icon built from a new Story.
		/// </summary>
		private GameObject createListPanel( UserExhibitions user ){
			GameObject rowObj = (GameObject)Instantiate( Resources.Load( "Prefabs/UI/TradeListPanel" ) );
			Transform rowTF = rowObj.transform;
			Transform iconsContainerTF = rowTF.FindChild( "StoryIcons" );

			for( int i=0; i < 5; i++ ){
				// Find evaluates the lambda immediately, so i holds this iteration's value, and it
				// returns the first matching exhibition or null.
				Exhibition exhibition = user.exhibitions.Find( ( Exhibition e ) => e.slot == i + 1 );

				StoryIcon icon = null;
				Story story = null;
				if( exhibition != null ){
					story = exhibition.story;
					icon = StoryIcon.create( story );
					icon.onTap = () => {
						if( _onTapIcon != null ){
							_onTapIcon( user.user_name, exhibition );
						}
					};
					// Exhibitions already under offer show the in-offer mark and have tapping
					// disabled, although the tap handler stays assigned.
					if( exhibition.is_offer == 1 ){
						icon.setInOfferIcon();
						icon.tapEnabled = false;
					}

					icon.onLongTap = () => {
						if( _onLongTapIcon != null ){
							_onLongTapIcon( story );
						}
					};
				} else {
					story = new Story();
					icon = StoryIcon.create( story );
					icon.setEmpty();
				}

				Transform iconTF = icon.gameObject.transform;
				iconTF.SetParent( iconsContainerTF );
				iconTF.localScale = Vector3.one;
			}

			rowTF.FindChild( "Name" ).GetComponentInChildren<Text>().text = user.user_name;

			return rowObj.gameObject;
		}

		private void clearList(){
			if( _listPanelsContainerTF.childCount < 1 ){
				return;
			}
			// Unity's Destroy takes effect at the end of the frame, so iterating the children
			// while destroying them does not skip any.
			foreach( Transform child in _listPanelsContainerTF ){
				Destroy( child.gameObject );
			}
		}

		public void changeView( View view ){
			for( int i=0; i < _views.Length; i++ ){
				if( (int)view == i ){
					_views[i].SetActive( true );
				} else {
					_views[i].SetActive( false );
				}
			}
		}

		/// <summary>
		/// Forwards both handlers straight to the pager.
		/// </summary>
		public void setSearchTypePagerActions( UnityAction onClickLeftBtn, UnityAction onClickRightBtn ){
			_searchTypePager.setContents( onClickLeftBtn, onClickRightBtn );
		}

		public void setSearchTypePagerText( string text ){
			_searchTypePager.setText( text );
		}
	}
}
