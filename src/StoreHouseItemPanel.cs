/*
 * Fills a storehouse item panel: an item image chosen by item type and id, plus name, date and
 * count texts, with each child looked up by name on every call. init must run before the setters
 * because they read the cached transform, and create does not call it.
 */
using UnityEngine;
using UnityEngine.UI;



using JsonDeserialization;

public class StoreHouseItemPanel : MonoBehaviour {

    public static StoreHouseItemPanel create()
    {
        StoreHouseItemPanel panel = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/StoreHouseItemPanel"))).GetComponent<StoreHouseItemPanel>();
        return panel;
	}


    private Transform _tf;



    public void init()
    {
        _tf = transform;

    }

    public void setItemImage(int pcItemType,int id)
    {
        Image itemImage = _tf.FindChild("ItemImage").GetComponent<Image>();
        itemImage.sprite = PcItemAssetManager.getSprite(pcItemType,id);
    }

    public void setTextContents(string itemName,string date,int num)
    {
        Text itemNameTxt = _tf.FindChild("ItemNameText").GetComponent<Text>();
        itemNameTxt.text = itemName;

        Text dateTxt = _tf.FindChild("DateText").GetComponent<Text>();
        dateTxt.text = date;

        Text numTxt = _tf.FindChild("ItemNumText").GetComponent<Text>();
        // The count is prefixed with x, so 3 shows as x3.
        numTxt.text= "x" + num;
    }
}
