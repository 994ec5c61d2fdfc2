/*
 * A button that shows one Story as an icon. init fills the thumbnail, story number, rarity badge
 * and owned quantity, and hides a badge whose value is negative or, for quantity, not positive.
 * Pressing starts a short gray tween and a timer. Releasing runs the tap callback, and holding for
 * more than one second runs the long-tap callback. Inside a ScrollRectExtension the press is also
 * handed to the scroll rect, which can cancel it or fire it through executeTapAction,
 * executeLongTapAction and endPress. Tap and long tap can each be switched off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


using JsonDeserialization;





public class StoryIcon   : Button,IPointerDownHandler ,IPointerUpHandler{


    // クリックイベント
		private UnityAction _onTap;
		public UnityAction onTap { set { _onTap = value; } }

		// 長押しイベント
		private UnityAction _onLongTap;
		public UnityAction onLongTap { set { _onLongTap = value; } }

		// タップフラグ
		private bool _isDown;

		// 前回時間保持用
		private float _prevTime;

		// 稼働時間 
		private float _deltaTime;

		private GameObject _inOfferIcon;
		private GameObject _notOfferIcon;

		private Image _iconImage;
		private GameObject _storyNoObj;
		private GameObject _rarityObj;
		/// <summary>
		/// The resting tint that the release tweens return to; setDefaultColor changes it, setColor
		/// does not.
		/// </summary>
		private Color _defaultColor;

		private IconsScrollView _scrollView;
        private ScrollRectExtension _scrollRect;

		private bool _tapEnabled = true;
		public bool tapEnabled { set { _tapEnabled = value; } }

		/// <summary>
		/// Checked only in Update; executeLongTapAction, called from the scroll rect, runs the
		/// long-tap callback without reading this flag.
		/// </summary>
		private bool _longTapEnabled = true;
		public bool logTapEnabled { set { _longTapEnabled = value; } }

		public static StoryIcon create(Story story)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/StoryIcon"));
			StoryIcon icon = obj.GetComponent<StoryIcon>();
			icon.init(story);
			return icon;
		}

		// 初期化
		public void init(Story story)
		{
			_defaultColor = Color.white;
			Transform tf = transform;

			_iconImage = tf.GetComponent<Image>();

			// ストーリーナンバーのセット
			_storyNoObj = tf.FindChild("StoryNo").gameObject;

        
            // A negative sort order hides the number badge.
            if (story.sort_order >= 0)
			{
				_storyNoObj.GetComponentInChildren<Text>().text = story.sort_order.ToString();

			}
			else
			{
				_storyNoObj.SetActive(false);
			}


			// サムネイルのセット
			if (story.greatman_id >= 0)
			{
				//偉人サムネイルのセット
                

				Sprite sprite = GreatManStoryThumbnailManager.getThumbnail(story.greatman_id, story.thumbnail_code);
				_iconImage.sprite = sprite;

			}
			else
			{
                // A negative greatman_id still asks for a thumbnail with that id, but it leaves
                // the button non-interactable, so every pointer handler and Update return at once.
                _iconImage.sprite = GreatManStoryThumbnailManager.getThumbnail(story.greatman_id,story.thumbnail_code);
				
				//非活性状態にする
				interactable = false;
			}

			// レアリティのセット
			_rarityObj = tf.FindChild("Rarity").gameObject;
			if (story.rarity >= 0)
			{
				// The rarity integer is cast to the GameDefine.STORY_RARITY enum, and the member's
				// name is appended to rarity to form the sprite name.
				_rarityObj.GetComponent<Image>().sprite = UIAssetsManager.getSprite("rarity" + (GameDefine.STORY_RARITY)story.rarity);
			}
			else
			{
				_rarityObj.SetActive(false);
			}



            Transform quantityTF = transform.transform.FindChild("Quantity");
            if (story.user_quantity > 0)
            {
                quantityTF.gameObject.SetActive(true);
                // For example, a quantity of 3 shows as ×3; zero or less hides the badge.
                quantityTF.GetComponentInChildren<Text>().text = "×" + story.user_quantity;
            }
            else
            {
                quantityTF.gameObject.SetActive(false);
            }

			// Both offer markers start hidden; setInOfferIcon and setNotOfferIcon only ever turn
			// them on.
			_inOfferIcon = tf.FindChild("InApply").gameObject;
			_inOfferIcon.SetActive(false);

			_notOfferIcon = tf.FindChild("NotApply").gameObject;
			_notOfferIcon.SetActive(false);
		}

		// 鍵アイコンに変更する
		public void setKeyImage()
		{
			_iconImage.sprite = GreatManStoryThumbnailManager.getKeyIcon();
		}

		// 空のアイコンに変更する 黒いただの四角
		public void setEmpty()
		{
			_iconImage.sprite = GreatManStoryThumbnailManager.getEmpty();
		}

		//付帯情報を消す。
		public void hideContent()
		{
			_rarityObj.SetActive(false);
			_storyNoObj.SetActive(false);
		}

		//見るコーナーで使う
		public void setInOfferIcon()
		{
			_inOfferIcon.SetActive(true);
		}

		//見るコーナーで使う
		public void setNotOfferIcon()
		{
			_notOfferIcon.SetActive(true);
		}

		public void setDefaultColor(Color color)
		{
			//常時想定色だ。
			_iconImage.color = color;
			_defaultColor = color;
		}

		public void setColor(Color color)
		{
			//一時的な色変化の時に使う。発動条件が次のデフォルトカラーに戻る場合。
			_iconImage.color = color;
		}
		// アイコン押した時の処理
		public override void OnPointerDown(PointerEventData e)
		{
          
			if (!interactable) { return; }

			_isDown = true;
			_deltaTime = 0;
			// The press start is kept as level time, and Update measures the hold from it, so the
			// one-second test does not depend on frame rate.
			_prevTime = Time.timeSinceLevelLoad;


            if (_longTapEnabled || _tapEnabled)
            {
                // The nearest ScrollRectExtension among the parents is looked up once and cached.
                // Without one, the icon handles tap and long tap on its own.
                if (_scrollRect == null)
                {
                    _scrollRect = GetComponentInParent<ScrollRectExtension>();
                }

                if (_scrollRect != null)
                {
                    Debug.Log("スクロールビューに制御を移譲 : "+_scrollView);
                    _scrollRect.setPressedIcon(this);
                }

            }

			// The tween is named so that OnPointerUp can stop just this one. It tweens through
			// setColor, which leaves the default color untouched.
			iTween.ValueTo(gameObject, iTween.Hash("name", "iconDown", "from", _defaultColor, "to", Color.gray, "time", 0.1f, "onupdate", "setColor", "onupdatetarget", gameObject));

		}

	

		// アイコンを離したときの処理
		public override void OnPointerUp(PointerEventData e)
		{
          
			if (!interactable) { return; }

            Debug.Log("Pointer Up");


            if (_scrollRect != null) {
                Debug.Log("スクロール");
                // While the scroll rect drags with both tap kinds on, the release is left to its
                // end-drag handling and the press flag stays set.
                if (_scrollRect.isDrag && _tapEnabled && _longTapEnabled) {
       
                    return;
                }
            }

			// The flag is already cleared when a long tap fired or the scroll rect ended the
			// press, so a late release does nothing more.
			if (!_isDown)
			{
				//押されていない
				return;
			}

			_isDown = false;

			if (_tapEnabled && _onTap != null)
			{
				_onTap();
			}
            iTween.StopByName (gameObject,"iconDown");
			iTween.ValueTo(gameObject, iTween.Hash("from", Color.gray, "to", _defaultColor, "time", 0.1f, "onupdate", "setColor", "onupdatetarget", gameObject));

		}

		// 経過時間チェック
		void Update()
		{
			//押されていない
			if (!interactable) { return; }
			if (!_isDown) { return; }

	

			// No hold timing here during a drag; the scroll rect times the hold instead.
			if (_scrollRect != null && _scrollRect.isDrag)
			{
				return;
			}

			_deltaTime = Time.timeSinceLevelLoad - _prevTime;
			// For example, pressed at 10.0 and checked at 11.05 gives 1.05, so the long tap fires
			// once and clears the press. With long tap off or unset, every held frame just returns
			// here.
			if (_deltaTime > 1)
			{
				if (!_longTapEnabled) { return; }
				if (_onLongTap == null) { return; }
				_onLongTap();
				_isDown = false;
				// Stops every tween on the object, including a press tween still running, before
				// fading back.
				iTween.Stop(gameObject);
				iTween.ValueTo(gameObject, iTween.Hash("from", Color.gray, "to", _defaultColor, "time", 0.1f, "onupdate", "setColor", "onupdatetarget", gameObject));

			}
            
		}

        public void executeTapAction()
        {
            if (!_tapEnabled) {
                return; }

            if (_onTap != null)
            {
  
                _onTap();

            }
        }

        public void executeLongTapAction() {
            if (_onLongTap != null){
                _onLongTap();
            }
        }

        /// <summary>
        /// The scroll rect's way to finish or cancel a press: it clears the flag so that neither
        /// Update nor OnPointerUp acts on it again, then fades back to the default color.
        /// </summary>
        public void endPress() {
            _isDown = false;
            iTween.Stop(gameObject);
            iTween.ValueTo(gameObject, iTween.Hash("from", Color.gray, "to", _defaultColor, "time", 0.1f, "onupdate", "setColor", "onupdatetarget", gameObject));
        }

        public void OnDestroy(){

            _scrollView = null;
            _scrollRect = null;
            iTween.Stop(gameObject);
           

        }
}
