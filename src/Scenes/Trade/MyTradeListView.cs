/*
 * Fills the trade screen: five offer slots for the player's own exhibitions, each with an
 * offer-count button, a scroll view of the player's stories, a filter button and a pager driven by
 * server link strings. init must run first, since it finds every part by child path under this
 * object. Taps, long taps, button clicks and paging are passed on to callbacks assigned through
 * the write-only properties. changeIconAddedMode and cancelIconAddedMode mark one slot as selected
 * in _selectedSlotIndex and make that slot blink or stop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JsonDeserialization;

namespace Scenes.Trade {
	public class MyTradeListView : MonoBehaviour {

		private Transform _tf;

		private ListPanel _offerListPanel;
		private Transform _offerListIconsTF;
		private IconsScrollView _ownIconsScrollView;
		/// <summary>
		/// Found in hierarchy order and indexed by slot, 0 to 4, alongside _offerIcons.
		/// </summary>
		private Button[] _applyNumBtns;
		private Text[] _applyNumBtnTexts;

		private UnityAction<int> _onClickSlotIcon;
		private UnityAction<JsonDeserialization.Exhibition> _onClickExhibitionIcon;
		private UnityAction<JsonDeserialization.Story> _onLongTapIcon;
		private UnityAction<int> _onClickOwnIcon;
		private UnityAction<JsonDeserialization.Exhibition> _onClickApplyNumBtn;
		private UnityAction _onClickChangeFilterBtn;

		private Pager _pager;
		private UnityAction<string> _onClickPagerLeftBtn;
		private UnityAction<string> _onClickPagerRightBtn;

		private StoryIcon[] _offerIcons;
		private StoryIcon[] _ownIcons;

		/// <summary>
		/// -1 means no slot is selected.
		/// </summary>
		private int _selectedSlotIndex = -1;

	//	プロパティ======================================
		public UnityAction<int> onClickSlotIcon {
			set { _onClickSlotIcon = value; }
		}

		public UnityAction<JsonDeserialization.Exhibition> onClickExhibitionIcon {
			set { _onClickExhibitionIcon = value; }
		}

		public UnityAction<JsonDeserialization.Story> onLongTapIcon {
			set { _onLongTapIcon = value; }
		}

		public UnityAction<int> onClickOwnIcon {
			set { _onClickOwnIcon = value; }
		}

		public UnityAction<JsonDeserialization.Exhibition> onClickApplyNumBtn {
			set { _onClickApplyNumBtn = value; }
		}

		// フィルター変更ボタン
		public UnityAction onClickChangeFilterBtn {
			set { _onClickChangeFilterBtn = value; }
		}

		public Pager pager {
			get { return _pager; }
		}

		public UnityAction<string> onClickPagerLeftBtn {
			set { _onClickPagerLeftBtn = value; }
		}

		public UnityAction<string> onClickPagerRightBtn {
			set { _onClickPagerRightBtn = value; }
		}

		public int selectedSlotIndex {
			get { return _selectedSlotIndex; }
		}

		public void init() {
			_tf = this.transform;

			_offerListPanel = _tf.FindChild ("OfferListPanel").GetComponent<ListPanel> ();
			_offerListPanel.init ();

			Transform offerListPanelTF = _offerListPanel.transform;

			_offerListIconsTF = offerListPanelTF.FindChild ("Icons");

			_ownIconsScrollView = _tf.FindChild ("StoryIconsScrollView").GetComponent<IconsScrollView> ();
			_ownIconsScrollView.init ();

			Transform applyNumBtnsTF = offerListPanelTF.FindChild ("ApplyNumBtns");
			_applyNumBtns = applyNumBtnsTF.GetComponentsInChildren<Button> ();
			_applyNumBtnTexts = applyNumBtnsTF.GetComponentsInChildren<Text> ();

			// フィルター変更ボタン
			Button changeBtn = _tf.FindChild("ListHeader/ChangeButton").GetComponent<Button>();
			// Invoked with no null check, so onClickChangeFilterBtn must be set before the button
			// can be clicked.
			changeBtn.onClick.AddListener (() => {
				_onClickChangeFilterBtn();
			});

			_pager = _tf.FindChild ("Pager").GetComponent<Pager> ();
			_pager.init ();
		}

		public void updateContent(JsonDeserialization.UserStoryInfo ownUserStoryInfo, List<Exhibition> myExhibitions) {

			// Both icon sets are destroyed before being rebuilt.
			clearContent();

			setMyExhibitionListIcons(myExhibitions);
			setOwnListIcons(ownUserStoryInfo.user_stories);
		}

		public void updateStoryIcons(List<UserStory> userStories) {
			clearStoryIcons ();
			setOwnListIcons (userStories);
		}

		public void clearContent() {
			
			// The arrays keep the destroyed icons until the next set call replaces them.
			if (_offerIcons != null && _offerIcons.Length > 0) {
				foreach (StoryIcon icon in _offerIcons) {
					Destroy (icon.gameObject);
				}
			}

			clearStoryIcons ();
		}

		private void clearStoryIcons() {

			if (_ownIcons != null && _ownIcons.Length > 0) {

				foreach (StoryIcon icon in _ownIcons) {
					Destroy (icon.gameObject);
				}
			}
		}

		public void setMyExhibitionListIcons(List<Exhibition> myExhibitions) {

			// Always five slots; data slots are numbered 1 to 5, so exhibition.slot 3 fills index
			// 2.
			_offerIcons = new StoryIcon[5];

			for (int i = 0; i < 5; i++) {

				Exhibition exhibition = myExhibitions.Find ((Exhibition e) => {
					return (e.slot == (i + 1));
				});

				// A slot with no exhibition, or an exhibition with no story, gets blank objects so
				// that an icon is still made.
				if (exhibition == null) {
					exhibition = new Exhibition ();
				}
				JsonDeserialization.Story story = exhibition.story;

				if (story == null) {
					story = new JsonDeserialization.Story ();
				}

				StoryIcon storyIcon = StoryIcon.create (story);

				Transform storyIconTF = storyIcon.transform;

				storyIconTF.SetParent (_offerListIconsTF);
				storyIconTF.localScale = Vector3.one;

				// Copies the loop counter so each tap closure gets its own slot index; a captured
				// i would be shared by all closures.
				int index = i;
				bool isAdded = false;

				// A story id below zero is handled as an empty slot: it is tappable, has no long
				// tap, and gets an add prompt stretched over the icon.
				if (story.id < 0) {
					isAdded = true;
					storyIcon.interactable = true;
					storyIcon.logTapEnabled = false;

					GameObject obj = (GameObject)Instantiate (Resources.Load ("Prefabs/UI/TouchToAddText"));
					Transform objTF = obj.transform;
					RectTransform rect = obj.GetComponent<RectTransform> ();
					objTF.SetParent (storyIconTF);
					objTF.localScale = Vector3.one;
					rect.offsetMin = new Vector2 (0f, 0f);
					rect.offsetMax = Vector2.zero;

					storyIcon.setEmpty ();
				}

				// Empty slots report their index, filled slots report their exhibition.
				storyIcon.onTap = () => {
					if (isAdded) {
						if (_onClickSlotIcon != null) {
							_onClickSlotIcon (index);
						}
					} else {
						if (_onClickExhibitionIcon != null) {
							_onClickExhibitionIcon (exhibition);
						}
					}
				};

				storyIcon.onLongTap = () => {
					if (_onLongTapIcon != null) {
						_onLongTapIcon (story);
					}
				};

				// The offer-count button is hidden for empty slots; filled slots show
				// "current/max", e.g. "2/5", when current is zero or more.
				if (story.id < 0) {

					_applyNumBtns [i].GetComponent<Image> ().enabled = false;
					_applyNumBtnTexts [i].enabled = false;

				} else {
					_applyNumBtns [i].GetComponent<Image> ().enabled = true;
					_applyNumBtnTexts [i].enabled = true;

					if (exhibition.offer_count.current >= 0) {

						// The buttons outlive each refresh, so old listeners are removed before a
						// listener for this exhibition is added.
						_applyNumBtns [i].onClick.RemoveAllListeners();
						_applyNumBtns [i].onClick.AddListener (() => {
							_onClickApplyNumBtn (exhibition);
						});
						_applyNumBtnTexts [i].text = exhibition.offer_count.current + "/" + exhibition.offer_count.max;

						// With no offers the button is disabled and its blinker removed; with one
						// or more it is enabled, and a blinker is added if missing and then
						// started.
						if (exhibition.offer_count.current < 1) {
							_applyNumBtns [i].interactable = false;
							ImageBlinker blinker = _applyNumBtns [i].gameObject.GetComponent<ImageBlinker> ();
							if (blinker != null) {
								Destroy (blinker);
							}
						} else {
							_applyNumBtns [i].interactable = true;
							ImageBlinker blinker = _applyNumBtns [i].gameObject.GetComponent<ImageBlinker> ();
							if (blinker == null) {
								blinker = _applyNumBtns [i].gameObject.AddComponent<ImageBlinker> ();
							}
							blinker.startBlink ();
						}
					}
				}

				_offerIcons [i] = storyIcon;
			}
		}

		public void setOwnListIcons(List<UserStory> userStories) {

			_ownIcons = new StoryIcon[userStories.Count];

			for (int i = 0; i < userStories.Count; i++) {

				JsonDeserialization.Story story = userStories [i].story;
				StoryIcon storyIcon = StoryIcon.create (userStories [i].story);

				int storyId = story.id;
				// Only stories with can_exchange equal to 1 report their id on tap; the others are
				// greyed and untappable, though long tap still reaches _onLongTapIcon for all of
				// them.
				if (userStories [i].can_exchange == 1) {
					storyIcon.onTap = () => {
						if (_onClickOwnIcon != null) {
							_onClickOwnIcon (storyId);
						}
					};	
				} else {
					storyIcon.setDefaultColor (Color.grey);
					storyIcon.tapEnabled = false;
				}
				storyIcon.onLongTap = () => {
					if (_onLongTapIcon != null) {
						_onLongTapIcon (story);
					}
				};
					
				_ownIcons [i] = storyIcon;
				_ownIconsScrollView.addIcon(storyIcon.gameObject);
			}
		}

		public void changeIconAddedMode(int index) {
			cancelIconAddedMode ();

			_selectedSlotIndex = index;

			// Always adds a new blinker; the one stopped by cancelIconAddedMode removes itself.
			ImageBlinker blinker = _offerIcons [index].gameObject.AddComponent<ImageBlinker> ();
			blinker.startBlink ();
		}

		public void cancelIconAddedMode() {
			// Nothing is selected, so there is no blinker to stop.
			if (_selectedSlotIndex < 0) {
				return;
			}

			ImageBlinker blinker = _offerIcons [_selectedSlotIndex].gameObject.GetComponent<ImageBlinker> ();
			if (blinker) {
				blinker.stopBlink ();
			}

			_selectedSlotIndex = -1;
		}

		public void changePagerContents(JsonDeserialization.PageStatus pageStatus, JsonDeserialization.PageLinks links) {

			// Shows, e.g., "3 / 7" from the server page status.
			_pager.setText (pageStatus.current + " / " + pageStatus.last);

			// An empty link string means there is no page in that direction, so the arrow loses
			// its callback and is disabled; otherwise a click passes the link string to the
			// handler.
			if (links.prev != string.Empty) {
				_pager.onClickLeftBtn = () => {
					if (_onClickPagerLeftBtn != null) {
						_onClickPagerLeftBtn(links.prev);
					}
				};
				_pager.setButtonInterractable (Pager.Side.LEFT, true);
			} else {
				_pager.onClickLeftBtn = null;
				_pager.setButtonInterractable (Pager.Side.LEFT, false);
			}

			if (links.next != string.Empty) {
				_pager.onClickRightBtn = () => {
					if (_onClickPagerRightBtn != null) {
						_onClickPagerRightBtn (links.next);
					}
				};
				_pager.setButtonInterractable (Pager.Side.RIGHT, true);
			} else {
				_pager.onClickRightBtn = null;
				_pager.setButtonInterractable (Pager.Side.RIGHT, false);
			}
		}
	}
}
