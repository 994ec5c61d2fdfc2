/*
 * Shows a reward row. Awake finds the name, quantity and icon children when create instantiates
 * the prefab, and setContent fills them from a bonus.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItemPanel : MonoBehaviour {
	private Text _itemNameText;
	private Text _quantityText;
	private Image _icon;

	void Awake () {
		Transform _tf = transform;

		_itemNameText = _tf.FindChild( "Name" ).GetComponent<Text>();
		_quantityText = _tf.FindChild( "Quantity" ).GetComponent<Text>();
		_icon = _tf.FindChild( "Icon" ).GetComponent<Image>();
	}

	public static RewardItemPanel create(){
		RewardItemPanel panelObj = ((GameObject)Instantiate( Resources.Load("Prefabs/UI/RewardItemPanel") ) ).GetComponent<RewardItemPanel>();
		return panelObj;
	}

	public void setContent( JsonDeserialization.Bonus bonus ){
		_itemNameText.text = bonus.item.name;
		_quantityText.text = "x" + bonus.item.quantity;

		Sprite iconSprite = null;
		// Type 1 looks up the story master by item id and uses that story's thumbnail, and type 2
		// takes a sprite from PcItemAssetManager. Any other type, or a story missing from the
		// master, leaves the icon sprite null.
		if( bonus.item.item_type == 1 ){
			JsonDeserialization.Story story = MasterDataManager.storyMaster.Find(
				delegate ( JsonDeserialization.Story master ){
					return master.id == bonus.item.id;
				}
			);
			if( story != null ){
				iconSprite = GreatManStoryThumbnailManager.getThumbnail( story.greatman_id, story.thumbnail_code );
			}
		}else if( bonus.item.item_type == 2 ){
			iconSprite = PcItemAssetManager.getSprite( bonus.item.pc_item_type, bonus.item.id );
		}
		
		_icon.sprite = iconSprite;

	}
}
