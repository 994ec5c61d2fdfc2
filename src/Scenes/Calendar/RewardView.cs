/*
 * Drives the stamp reward list screen: one of three views (signed in, guest, maintenance) is shown
 * at a time, and the signed-in view lists every stamp reward with a mark on those already earned.
 * init must run first; it caches child objects, hides all views and wires the buttons to callbacks
 * the owner sets through the properties. changeView switches views by index, and updateContents
 * rebuilds the list from scratch on each call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using JsonDeserialization;

/*
 * スタンプ報酬一覧画面制御
 */
namespace Scenes.Calendar {
	public class RewardView : MonoBehaviour {

		/// <summary>
		/// Member order must match _viewTFs in init, because changeView compares each array index
		/// with the enum's int value.
		/// </summary>
		public enum View {
			MAIN,
			GUEST,
			MAINTENANCE,
		}
		
		#region プライベート変数

		private Transform		_tf;

		private Button			_showMainViewBtn;

		private Button			_backToCalendarBtn;		// ゲスト時の戻るボタン
		private Button			_backToTitleBtn;		// ゲスト時のタイトルに戻るボタン

		private UnityAction		_onClickBackButton;
		private UnityAction		_onClickBackTitleButton;

		private Text			_stampNumText;

		private Transform		_mainViewTF;			// ビュー画面
		private Transform		_guestViewTF;			// ゲストビュー画面
		private Transform		_maintenanceViewTF;		// メンテナンスビュー画面
		private Transform[]		_viewTFs;

		private GameObject[]	_listPanels;
		private Transform		_listContainer;

		#endregion

		#region プロパティ

		public UnityAction onClickBackButton { set { _onClickBackButton = value; } }
		public UnityAction onClickBackTitleButton { set { _onClickBackTitleButton = value; } }

		#endregion

		#region パブリックメソッド

		public void init() {
			_tf = transform;

			// ビュー画面に戻るボタン
			_showMainViewBtn = _tf.FindChild("ShowMainViewButton").GetComponent<Button>();
			// The lambda reads the field at click time, so onClickBackButton can be set after
			// init.
			_showMainViewBtn.onClick.AddListener( () => _onClickBackButton() );

			// ビュー（サインイン状態時）
			_mainViewTF = _tf.FindChild("MainView");
			_mainViewTF.gameObject.SetActive(false);

			// ビュー（ゲスト状態時）
			_guestViewTF = _tf.FindChild("GuestView");
			_guestViewTF.gameObject.SetActive(false);

			// ビュー（メンテナンス状態時）
			_maintenanceViewTF = _tf.FindChild("MaintenanceView");
			_maintenanceViewTF.gameObject.SetActive(false);
			
			// ゲスト状態時のビュー戻るボタン
			_backToCalendarBtn = _guestViewTF.FindChild("BackToCalendarButton").GetComponent<Button>();
			_backToCalendarBtn.onClick.AddListener( () => _onClickBackButton() );

			// ゲスト時の戻るボタン
			_backToTitleBtn = _guestViewTF.FindChild("BackToTitleButton").GetComponent<Button>();
			_backToTitleBtn.onClick.AddListener( () => _onClickBackTitleButton() );

			_viewTFs = new Transform[]{ _mainViewTF, _guestViewTF, _maintenanceViewTF };

			// 集めたスタンプの数
			_stampNumText = _mainViewTF.FindChild("ObtainedStampNum").GetComponent<Text>();

			// スタンプ報酬一覧表示パネルの親
			_listContainer = _mainViewTF.FindChild("ScrollView/Viewport/RewardListPanels");
		}

		public void changeView( View view ) {
			// Guests get their own back buttons inside GuestView, so the shared ShowMainViewButton
			// is hidden for them.
			if(view == View.GUEST) {
				_showMainViewBtn.gameObject.SetActive( false );
			} else {
				_showMainViewBtn.gameObject.SetActive( true );
			}
			for(int i=0; i < _viewTFs.Length; i++) {
				if(i == (int)view) {
					_viewTFs[i].gameObject.SetActive( true );
				} else {
					_viewTFs[i].gameObject.SetActive( false );
				}
			}
		}

		/// <summary>
		/// Old panels are destroyed before new ones are built, so repeated calls do not stack rows.
		/// </summary>
		public void updateContents( List<StampBonus> stampBonus, int obtainedStampNum ) {
			_stampNumText.text = GameTextsAssetManager.getText("scene_calendar_label_obtained_stampnum") + obtainedStampNum.ToString();
			clearRewardList();
			createRewardList( stampBonus );

		}

		#endregion

		#region プライベートメソッド

		private void createRewardList( List<StampBonus> stampBonus ) {
			
			_listPanels = new GameObject[stampBonus.Count];

			for(int num=0; num < stampBonus.Count; num++) {
				bool isObtained = false;
				// A reward counts as earned when gotten_date is non-empty, the same test
				// RewardManager uses to pick the latest earned stamp bonus.
				if(stampBonus[num].gotten_date != string.Empty) {
					isObtained = true;
				}
				ListPanel item = createRewardItem(stampBonus[num], isObtained);
				_listPanels[num] = item.gameObject;
				var itemTF = item.transform;
				itemTF.SetParent( _listContainer );
				// Reset after SetParent, which adjusts local scale to keep world scale, so rows
				// keep their prefab size under the container.
				itemTF.localScale = Vector3.one;
			}
		}

		private ListPanel createRewardItem( StampBonus stampBonus, bool isObtained ) {
			var listPanel = ListPanel.create();
			var itemPanel = ItemPanel.create();

			var listHeader = ListHeader.create();
			listHeader.addText( "スタンプ" + stampBonus.stamp_quantity + "個" );
			if(isObtained) {
				// 取得済みの場合はハンコ表示
				var getMark = (GameObject)Instantiate( Resources.Load("Prefabs/UI/GetMark") );
				var getTF = getMark.transform;
				getTF.SetParent( listHeader.transform );
				getTF.localScale = Vector3.one;
				// Places the earned mark at a fixed offset to the right inside the header.
				getTF.localPosition = new Vector3( 210f, 0f, 0f );
			}
			listPanel.addContent( listHeader.gameObject );

			int itemNum = 0;	// 現状一つしかないので、itemのForeachは必要ない
			Sprite itemImage = null;
			string itemName = string.Empty;
			int itemQuantity = 0;

			// item_type 1 takes its icon and name from the story master via the story's greatman
			// id, with quantity left at 0; item_type 2 uses the item's own sprite, name and
			// quantity; any other type gives an empty panel.
			if(stampBonus.bonus[itemNum].item.item_type == 1) {
				Story itemInfo = MasterDataManager.storyMaster.Find( master => master.id == stampBonus.bonus[itemNum].item.id );
				itemImage = GreatManIconAssetsManager.getSprite( itemInfo.greatman_id );
				itemName = itemInfo.name;
			} else if(stampBonus.bonus[itemNum].item.item_type == 2) {
				itemImage = PcItemAssetManager.getSprite( stampBonus.bonus[itemNum].item.pc_item_type, stampBonus.bonus[itemNum].item.id );
				itemName = stampBonus.bonus[itemNum].item.name;
				itemQuantity = stampBonus.bonus[itemNum].item.quantity;
			}
			itemPanel.setContent( itemImage, itemName, itemQuantity );
			listPanel.addContent( itemPanel.gameObject );

			return listPanel;
		}

		private void clearRewardList() {
			// Nothing to destroy before the first build; destroyed panels stay in the array until
			// createRewardList replaces it.
			if(_listPanels == null) return;
			if(_listPanels.Length < 1) return;
			foreach(var panel in _listPanels) {
				Destroy( panel );
			}
		}
		#endregion
	}
}
