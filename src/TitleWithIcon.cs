/*
 * Creates a title row from its prefab and caches its Title text on init. setContent writes the
 * title and reparents the given StoryIcon under the row's root, resetting its scale to one after
 * the move.
 */
using UnityEngine;
using UnityEngine.UI;

using JsonDeserialization;

public class TitleWithIcon : MonoBehaviour {

    public static TitleWithIcon create()
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/TitleWithIcon"));
        TitleWithIcon titleWithIcon = obj.GetComponent<TitleWithIcon>();
        titleWithIcon.init();
        return titleWithIcon;
    }

    private Transform _tf;
    private Text _titleTxt;

    public void init()
    {
        _tf = transform;
        _titleTxt = _tf.FindChild("Title").GetComponent<Text>();
    }

    public void setContent(string title, StoryIcon icon)
    {
        _titleTxt.text = title;

        Transform iconTF = icon.transform;
        iconTF.SetParent(_tf);
        iconTF.localScale = Vector3.one;
    }
}
