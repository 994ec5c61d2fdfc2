/*
 * Drives the warehouse screen that lists received items: a main view with one numbered row per
 * item and a current/max count, or a maintenance view. init must run before other calls; it caches
 * children, hides both views and wires the back button to the callback set through
 * onClickBackButton. updateContents destroys the previous rows before building new ones from the
 * given list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using JsonDeserialization;

/*
 * スタンプ報酬受け取り画面制御
 */ 
namespace Scenes.Calendar {
	public class StoreHouseView : MonoBehaviour {

		/// <summary>
		/// Order must match _viewTFs, since changeView compares array indexes with the enum's int
		/// value.
		/// </summary>
		public enum View {
			MAIN,
			MAINTENANCE
		}

		#region プライベート変数

		private Transform		_tf;

		private Transform		_mainViewTF;				// ビュー（メイン）
		private Transform		_maintenanceViewTF;			// ビュー（メンテナンス用）
		private Transform[]		_viewTFs;

		private Button			_backToMainBtn;				// メインビューに戻るボタン
		
		private UnityAction		_onClickBackButton;

		private GameObject[]	_listPanels;
		private Transform		_listContainer;
		private Text			_countText;

		#endregion

		#region プロパティ
		public UnityAction onClickBackButton { set { _onClickBackButton = value; } }

		#endregion

		#region パブリックメソッド
		public void init() {
			_tf = transform;
			
			// ビュー（メイン）
			_mainViewTF = _tf.FindChild("MainView");
			_mainViewTF.gameObject.SetActive(false);
			// スタンプ報酬一覧表示パネルの親
			_listContainer = _mainViewTF.FindChild("ScrollView/Viewport/RewardListPanels");

			// ビュー（メンテナンス状態時）
			_maintenanceViewTF = _tf.FindChild("MaintenanceView");
			_maintenanceViewTF.gameObject.SetActive(false);
			
			_viewTFs = new Transform[]{ _mainViewTF, _maintenanceViewTF };

			// メインビューに戻るボタン
			_backToMainBtn = _tf.FindChild("BackMainViewButton").GetComponent<Button>();
			_backToMainBtn.onClick.AddListener( () => _onClickBackButton() );

			// 現在の所持品数
			_countText = _tf.FindChild("Count").GetComponentInChildren<Text>();
		}

		public void changeView( View view ) {
			for(int i=0; i < _viewTFs.Length; i++) {
				if(i == (int)view) {
					_viewTFs[i].gameObject.SetActive( true );
				} else {
					_viewTFs[i].gameObject.SetActive( false );
				}
			}
		}

		public void updateContents( List<WareHouseItem> items, Count count ) {
			clearRewardList();
			createRewardList( items );
			Debug.Log( count.max );
			// For example, current 3 and max 50 show as 3/50.
			_countText.text = count.current + "/" + count.max;
		}
		
		#endregion

		#region プライベートメソッド
		private void createRewardList( List<WareHouseItem> items ) {
			
			_listPanels = new GameObject[items.Count];

			for(int num=0; num < items.Count; num++) {

				// Rows are numbered in reverse: with 3 items the first row is No3 and the last is
				// No1.
				int no = items.Count - num;
				ListPanel item = createRewardItem( items[num], no );
				_listPanels[num] = item.gameObject;
				var itemTF = item.transform;
				itemTF.SetParent( _listContainer );
				// Resets the scale that SetParent adjusts to keep world scale under the container.
				itemTF.localScale = Vector3.one;
			}
		}

		private ListPanel createRewardItem( WareHouseItem item, int no ) {
			var listPanel = ListPanel.create();

			// ヘッダーにNo.を表示
			var listHeader = ListHeader.create();
			// Unlike RewardView, this builder calls init on the header and item panel before
			// filling them.
			listHeader.init();
			listHeader.addText( "No" + no );
			listPanel.addContent( listHeader.gameObject );


			// コンテンツ表示
			var storeHouseItemPanel = StoreHouseItemPanel.create();
			storeHouseItemPanel.init();
			storeHouseItemPanel.setItemImage( item.pc_item.type, item.pc_item.id );
			// The item's gotten_date is passed through as text.
			storeHouseItemPanel.setTextContents( item.pc_item.name, item.gotten_date, item.pc_item.quantity );
			listPanel.addContent( storeHouseItemPanel.gameObject );
		

			return listPanel;
		}

		private void clearRewardList() {
			// No rows exist before the first build.
			if(_listPanels == null) return;
			if(_listPanels.Length < 1) return;
			foreach(var panel in _listPanels) {
				Destroy( panel );
			}
		}

		#endregion
	}
}
