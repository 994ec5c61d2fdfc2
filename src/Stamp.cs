/*
 * Creates a stamp from its prefab and keeps the Story it shows. setContent picks the sprite from
 * StampSpriteAssetsManager by the story's thumbnail code, using the Image cached by init, which
 * create calls first.
 */
using UnityEngine;
using UnityEngine.UI;
using JsonDeserialization;


public class Stamp : MonoBehaviour
{


    public static Stamp create()
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Stamp"));
        Stamp stamp = obj.GetComponent<Stamp>();
        stamp.init();
        return stamp;
    }

    private Image _image;
    private Story _story;

    public void init()
    {
        _image = GetComponent<Image>();
    }

    public void setContent(Story story)
    {
        _story = story;
        _image.sprite = StampSpriteAssetsManager.getSprite(story.thumbnail_code);
    }

    public Story getStory()
    {
        return _story;
    }

}
