/*
 * Builds a prefab with two StoryIcons, one for the partner's story and one for the player's own,
 * each placed in its slot at unit scale and zero local position. Taps are off on both. A long tap
 * on either icon passes that icon's Story to onLongTapIcon. The callback field is read at long-tap
 * time, so it may be set after create.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JsonDeserialization;

public class StoryIconPair : MonoBehaviour {

    public static StoryIconPair create(Story partnerStory, Story ownStory)
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/StoryIconPair"));
        StoryIconPair sip = obj.GetComponent<StoryIconPair>();
        sip.init(partnerStory, ownStory);
        return sip;
    }

    private Transform _tf;

    private UnityAction<Story> _onLongTapIcon;
    public UnityAction<Story> onLongTapIcon { set { _onLongTapIcon = value; } }

    public void init(Story partnerStory, Story ownStory)
    {
        _tf = transform;

        Transform pIconTF = _tf.FindChild("PartnerIcon");
        Transform oIconTF = _tf.FindChild("OwnIcon");

        StoryIcon pStoryIcon = StoryIcon.create(partnerStory);
        pStoryIcon.tapEnabled = false;
        pStoryIcon.onLongTap = () =>
        {
            if (_onLongTapIcon != null)
            {
                _onLongTapIcon(partnerStory);
            }

        };
        Transform pStoryIconTF = pStoryIcon.transform;
        // Assigning parent directly keeps the world position, so local scale and position are
        // reset right after.
        pStoryIconTF.parent = pIconTF;
        pStoryIconTF.localScale = Vector3.one;
        pStoryIconTF.localPosition = Vector3.zero;

        StoryIcon oStoryIcon = StoryIcon.create(ownStory);
        oStoryIcon.tapEnabled = false;
        oStoryIcon.onLongTap = () =>
        {
            if (_onLongTapIcon != null)
            {
                _onLongTapIcon(ownStory);
            }

        };
        Transform oStoryIconTF = oStoryIcon.transform;
        oStoryIconTF.parent = oIconTF;
        oStoryIconTF.localScale = Vector3.one;
        oStoryIconTF.localPosition = Vector3.zero;

    }

    public void setWidth(float width)
    {
        // Needs a LayoutElement on the root; the width goes to preferredWidth for the parent
        // layout.
        _tf.GetComponent<LayoutElement>().preferredWidth = width;
    }
}
