/*
 * Shows one great man's story icons. init must run first: it finds the child UI elements,
 * initialises the icon and pager, and wires the back button, swipe gestures and arrow buttons to
 * callbacks the owner sets through write-only properties. updateContents then fills the read-count
 * header, portrait and name, and rebuilds the icon scroll view from the given stories. Only
 * stories with user_quantity above zero get tap and long-tap handlers.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using JsonDeserialization;

namespace Scenes.GreatMan
{
  public class StoriesView : MonoBehaviour
  {
    private Transform _tf;

    /// <summary>
    /// These setters only store the delegates. The back and swipe handlers call them without a null
    /// check, so they must be assigned before the user can interact.
    /// </summary>
    public UnityAction onClickBackBtn { set { _onClickBackBtn = value; } }
    public UnityAction<int> onSwipeGreatManIconPanel { set { _onSwipeGreatManIconPanel = value; } }
    public UnityAction<Story> onTapStoryIcon { set { _onTapStoryIcon = value; } }
    public UnityAction<Story> onLongTapStoryIcon { set { _onLongTapStoryIcon = value; } }

    private UnityAction _onClickBackBtn;
    private GreatManIcon _greatManIcon;
    private Text _greatManName;
    private Text _greatManStoryNumText;
    private IconsScrollView _iconScrollView;
    private Button _backBtn;
    private UnityAction<int> _onSwipeGreatManIconPanel;
    private UnityAction<Story> _onTapStoryIcon;
    private UnityAction<Story> _onLongTapStoryIcon;

    private Pager _pager;
    public Pager pager { get { return _pager; } }

    public void init()
    {
      _tf = transform;
      _greatManIcon = _tf.FindChild("Contents/GreatManIconPanel/GreatManIcon").GetComponent<GreatManIcon>();
      _greatManIcon.init();
      _greatManName = _tf.FindChild("Contents/GreatManIconPanel/GreatManName").GetComponent<Text>();

      _backBtn = _tf.FindChild("Contents/BackDefaultModeButton").GetComponent<Button>();
      _backBtn.onClick.AddListener(() => { _onClickBackBtn(); });
      _greatManStoryNumText = _tf.FindChild("Contents/GreatManStoryNumHeader/Contents/GreatManStoryNumText").GetComponent<Text>();
      _iconScrollView = _tf.FindChild("Contents/IconsScrollView").GetComponent<IconsScrollView>();

      TouchEventManager touchEvMgr = _tf.FindChild("Contents/GreatManIconPanel").GetComponent<TouchEventManager>();
      // Swiping right or pressing the left arrow passes -1, and swiping left or pressing the right
      // arrow passes +1. The owner receives this step value.
      touchEvMgr.onSwipeRight = delegate () { _onSwipeGreatManIconPanel(-1); };
      touchEvMgr.onSwipeLeft = delegate () { _onSwipeGreatManIconPanel(1); };

      Button arrowBtn;
      arrowBtn = _tf.FindChild("Contents/GreatManIconPanel/SwipeGideArrows/ArrowLeft").GetComponent<Button>();
      arrowBtn.onClick.AddListener(() => { _onSwipeGreatManIconPanel(-1); });
      arrowBtn = _tf.FindChild("Contents/GreatManIconPanel/SwipeGideArrows/ArrowRight").GetComponent<Button>();
      arrowBtn.onClick.AddListener(() => { _onSwipeGreatManIconPanel(1); });

      _pager = _tf.FindChild("Contents/Pager").GetComponent<Pager>();
      _pager.init();

    }

    public void updateContents(int greatManNo, List<Story> stories)
    {
      int storySum = stories.Count;
      // For example, five stories with two having user_quantity above zero give "(2/5)" after the
      // label.
      int readCount = stories.FindAll(s => s.user_quantity > 0).Count;
      _greatManStoryNumText.text = GameTextsAssetManager.getText("scene_greatman_label_greatman_story_num") + "(" + readCount + "/" + storySum + ")";
      // greatManNo is used directly as the index into MasterDataManager.greatManInfos.
      GreatManInfo info = MasterDataManager.greatManInfos[greatManNo];
      _greatManIcon.setImage(info.id);
      _greatManName.text = info.name;

      // Re-initialised and cleared on every call, so icons from the previously shown great man are
      // removed before the new ones are added.
      _iconScrollView.init();
      _iconScrollView.clearIcons();

      foreach (Story story in stories)
      {
        // A per-iteration copy, so each tap delegate passes its own story.
        Story iconStory = story;
        StoryIcon storyIcon = StoryIcon.create(iconStory);
        // Unowned stories show a key image when is_obtained is 0 and an empty icon for any other
        // value. In every case all interaction is disabled and the content is hidden.
        if (story.user_quantity < 1)
        {
          if (story.is_obtained >= 0)
          {
            if (story.is_obtained == 0)
            {
              storyIcon.setKeyImage();
            }
            else
            {
              storyIcon.setEmpty();
            }
          }
          else
          {
            // is_obtained = -1ならアイコンなし
            storyIcon.setEmpty();
          }
          storyIcon.tapEnabled = false;
          storyIcon.logTapEnabled = false;
          storyIcon.hideContent();
          storyIcon.interactable = false;
        }
        else
        {
          // The tap callbacks are null-checked when invoked, so onTapStoryIcon and
          // onLongTapStoryIcon may be set after the icons are built.
          storyIcon.tapEnabled = true;
          storyIcon.onTap = delegate()
          {
            if (_onTapStoryIcon != null) _onTapStoryIcon(iconStory);
          };
          storyIcon.onLongTap = delegate()
          {
            if (_onLongTapStoryIcon != null) _onLongTapStoryIcon(iconStory);
          };
        }

        _iconScrollView.addIcon(storyIcon.gameObject);

      }
    }
  }
}
