/*
 * Shows a modal where the player picks which great men to hide, as a paged grid of toggle icons
 * built from the master great-man list. init builds the whole modal, splits the list into pages of
 * _maxIconNum, shows page one and then turns every icon on it OFF. Toggling an icon adds or
 * removes its id in the shared _filter.ignore_greatman_ids list and adjusts _onIconNum, which
 * decides whether OK is enabled. Paging destroys the shown icons and builds the next page's icons.
 * On OK the ignore ids are joined into _filterInfo, the modal closes, the onCompleteUpdate
 * callback runs and the manager object is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChangeFilterModal : MonoBehaviour {

	private Modal _modal;
	private UnityAction _onCompleteUpdate;
	private IconsScrollView _iconScrollView;
	private List<GreatManIcon> _icons;

	private Button _okBtn;

	private Pager _pager;

	/// <summary>
	/// Icons per page; with 120 great men the pages hold 50, 50 and 20.
	/// </summary>
	private int _maxIconNum = 50;
	/// <summary>
	/// One-based; page n reads _greatManInfoByPage[n - 1].
	/// </summary>
	private int _currentPageNo = 1;

	private SaveData.Filter _filter;
	/// <summary>
	/// The master great-man list cut into pages; the outer index is the page number minus one.
	/// </summary>
	private List<List<JsonDeserialization.GreatManInfo>> _greatManInfoByPage;

	/// <summary>
	/// Counts ON icons on the page now shown only, and is reset whenever a page is built; OK stays
	/// disabled while it is zero.
	/// </summary>
	private int _onIconNum = 0;

//	プロパティ========================================

	public UnityAction onCompleteUpdate {
		set { _onCompleteUpdate = value; }
	}

	/// <summary>
	/// Holds the comma-joined ignore ids, filled only when OK is pressed, so it stays empty until
	/// then.
	/// </summary>
	public string filterInfo {
		get { return _filterInfo; }
	}

	/// <summary>
	/// Only adds the component to a new object; init must run before show, because show uses the
	/// modal that init creates.
	/// </summary>
	public static ChangeFilterModal create() {
		ChangeFilterModal modal = new GameObject ("ChangeFilterModalManager").AddComponent<ChangeFilterModal> ();
		return modal;
	}

	public string _filterInfo = string.Empty;

	public void init(Canvas canvas, int filterId) {

		_modal = Modal.create(canvas);
		_onIconNum = 0;

		_filter = new SaveData.Filter ();
		_filter.ignore_greatman_ids = new List<int> ();

		// ヘッダーを表示
		_modal.setHeaderText (GameTextsAssetManager.getText ("scene_trade_modal_changefilter_header"));

		// ガイドを追加
		_modal.addTextContent (GameTextsAssetManager.getText ("scene_trade_modal_changefilter_gide"), GameDefine.Color.Main, TextAnchor.MiddleCenter);

		HorizontalLayoutGroup changeBtnsHLG = new GameObject ("AllChangeBtns").AddComponent<HorizontalLayoutGroup> ();
		changeBtnsHLG.childForceExpandWidth = false;
		changeBtnsHLG.spacing = 30;

		Transform changeBtnsHLGTF = changeBtnsHLG.transform;

		// 表示全切り替えボタンを作成
		Button allShowBtn = ((GameObject)Object.Instantiate (Resources.Load ("Prefabs/UI/ButtonWhite"))).GetComponent<Button>();
		allShowBtn.GetComponent<ButtonController> ().setText (GameTextsAssetManager.getText ("scene_trade_modal_changefilter_btn_allshow"));
		allShowBtn.onClick.AddListener (() => {
			allShow();
		});
		allShowBtn.transform.SetParent (changeBtnsHLGTF);

		// 非表示全切り替えボタンを作成
		Button allHideBtn = ((GameObject)Object.Instantiate (Resources.Load ("Prefabs/UI/ButtonWhite"))).GetComponent<Button>();
		allHideBtn.GetComponent<ButtonController> ().setText (GameTextsAssetManager.getText ("scene_trade_modal_changefilter_btn_allhide"));
		allHideBtn.onClick.AddListener (() => {
			allHide();
		});
		allHideBtn.transform.SetParent (changeBtnsHLGTF);

		_modal.addContent (changeBtnsHLG.gameObject);

		// IconScrollViewを表示(ページ別で偉人カードを表示)----- ▼-------

		_iconScrollView = IconsScrollView.create();
		List<JsonDeserialization.GreatManInfo> infos = MasterDataManager.greatManInfos;
		// Pairs each info with its position and groups by position / _maxIconNum, so indexes 0 to
		// 49 land in page 0 and index 75 in page 1, keeping master order.
		var groupedByPage = infos
			.Select((letter, index) => new { letter, index })
			.GroupBy(entry => entry.index / _maxIconNum, entry => entry.letter);

		_greatManInfoByPage = new List<List<JsonDeserialization.GreatManInfo>> ();

		foreach (var group in groupedByPage) {
			List<JsonDeserialization.GreatManInfo> infoList = group.ToList();
			_greatManInfoByPage.Add(infoList);
		}

		_currentPageNo = 1;
		createIcons(_currentPageNo);

		_modal.addContent (_iconScrollView.gameObject);

		// ----- ▲ -------

		// ページ送り機能を追加
		_pager = Pager.create ();
		_pager.init();
		_modal.addContent (_pager.gameObject);


		// ページ送りのボタンの情報を更新
		updatePager ();

		// OKボタンを作成
		_okBtn = _modal.addButton(GameTextsAssetManager.getText("scene_trade_modal_changefilter_btn_ok"), () => {

			// Rebuilt from scratch on each press; ids 3, 7 and 12 give "3,7,12", with no trailing
			// comma.
			_filterInfo = string.Empty;

			for (int i = 0; i < _filter.ignore_greatman_ids.Count; i++) {
				_filterInfo += _filter.ignore_greatman_ids[i];

				if (i < _filter.ignore_greatman_ids.Count - 1) {
					_filterInfo += ",";
				}
			}

			Debug.Log ("表示しない偉人 : " + _filterInfo);

			// Registered before close so the callback and Destroy run once closing has finished;
			// the callback runs before Destroy, so filterInfo can still be read inside it.
			_modal.onCompleteClose.Add (() => {

				if (_onCompleteUpdate != null) {
					_onCompleteUpdate();
				}

				Destroy(this.gameObject);
			});
			_modal.close(0f);

		}, Modal.ButtonColor.GREEN);

		// The modal starts with every icon on page one OFF, their ids in the ignore list and OK
		// disabled.
		allHide ();
	}


	/// <summary>
	/// Builds icons for one page; an icon whose id is already in the ignore list starts OFF,
	/// otherwise it adds to _onIconNum, which counts this page's icons only.
	/// </summary>
	private void createIcons(int pageNo) {
		_icons = new List<GreatManIcon> ();
		_onIconNum = 0;

		List<JsonDeserialization.GreatManInfo> greatManInfoList = _greatManInfoByPage [pageNo - 1];

		foreach (JsonDeserialization.GreatManInfo info in greatManInfoList) {
			
			GreatManIcon icon = GreatManIcon.create ();
			int greatManId = info.id;
			icon.setImage (greatManId);
			_iconScrollView.addIcon (icon.gameObject);

			// 既存の偉人リストに存在しているかチェック
			if (_filter.ignore_greatman_ids.IndexOf (info.id) >= 0) {
				icon.changeToggle (GreatManIcon.Status.OFF);
			} else {
				_onIconNum++;
			}

			// greatManId and icon are per-iteration locals, so each listener toggles only its own
			// icon; turning it OFF adds the id to the ignore list, turning it ON removes it, and
			// then the OK button state is refreshed.
			icon.onClick.AddListener (() => {

				if (icon.isOn) {

					icon.changeToggle (GreatManIcon.Status.OFF);
					_onIconNum--;
					_filter.ignore_greatman_ids.Add (greatManId);
				} else {
					
					icon.changeToggle (GreatManIcon.Status.ON);
					_onIconNum++;
					_filter.ignore_greatman_ids.Remove (greatManId);
				}

				changeOkBtnStatus ();
			});

			_icons.Add (icon);
		}
	}

	// ページ送りで前のアイテムのスクロールエリアを削除
	private void clearIcons() {
		if (_icons.Count < 1) {
			return;
		}

		// Destroys the GameObjects but leaves _icons holding them; createIcons replaces the list
		// right after.
		foreach (GreatManIcon icon in _icons) {
			Destroy (icon.gameObject);
		}
	}

	// ページ送りでアイテムを更新
	private void updateIcons(int pageNo) {
		_currentPageNo = pageNo;

		// Order matters: the old icons go before the new page is built, and updatePager runs after
		// _currentPageNo is set, so the label and arrows match, e.g. "2 / 3" with both arrows
		// live.
		clearIcons ();
		createIcons (pageNo);

		updatePager ();
	}
		

	private void updatePager() {

		// 現在のページ数を更新
		_pager.setText (_currentPageNo + " / " + _greatManInfoByPage.Count);

		// 左へのページ送りボタンを更新
		if (_currentPageNo <= 1) {
			_pager.onClickLeftBtn = null;
			_pager.setButtonInterractable (Pager.Side.LEFT, false);
		} else {
			// The lambda reads _currentPageNo when clicked, not when created, and it is replaced
			// on every update.
			_pager.onClickLeftBtn = new UnityAction (() => {
				updateIcons (_currentPageNo - 1);
			});
			_pager.setButtonInterractable (Pager.Side.LEFT, true);
		}

		// 右へのページ送りボタンを更新
		if (_currentPageNo >= _greatManInfoByPage.Count) {
			_pager.onClickRightBtn = null;
			_pager.setButtonInterractable (Pager.Side.RIGHT, false);
		} else {
			_pager.onClickRightBtn = new UnityAction (() => {
				updateIcons (_currentPageNo + 1);
			});
			_pager.setButtonInterractable (Pager.Side.RIGHT, true);
		}
	}


	public void show() {
		_modal.open (false);
	}



	// 表示するを全て選択
	private void allShow() {

		foreach (GreatManIcon icon in _icons) {
			icon.changeToggle (GreatManIcon.Status.ON);
		}

		// Only this page's icons are turned ON, but the ignore list is emptied entirely.
		_onIconNum = _icons.Count;
		_filter.ignore_greatman_ids = new List<int> ();

		changeOkBtnStatus ();
	}

	// 表示しないを全て選択
	private void allHide() {
		
		// Rebuilds the ignore list from the current page's ids only, pairing icon i with entry i
		// of that page, since both follow the same order.
		_filter.ignore_greatman_ids = new List<int>();

		for (int i = 0; i < _icons.Count; i++) {
			_icons [i].changeToggle (GreatManIcon.Status.OFF);

			int greatManId = _greatManInfoByPage [_currentPageNo - 1] [i].id;
			
			_filter.ignore_greatman_ids.Add (greatManId);
		}

		_onIconNum = 0;

		changeOkBtnStatus ();
	}

	// OKボタンの状態を変更
	private void changeOkBtnStatus() {
		// OK is usable only while at least one icon on the shown page is ON.
		if (_onIconNum <= 0) {
			_okBtn.interactable = false;
		} else {
			_okBtn.interactable = true;
		}
	}
}
