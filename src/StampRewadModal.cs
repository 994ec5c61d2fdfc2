/*
 * Builds and opens a modal announcing an earned stamp reward, with the month and stamp count, the
 * reward item, guidance texts and an OK button. The OK button closes the modal, hides the input
 * blocker and then runs onComplete, which RewardManager uses to save the reward.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using JsonDeserialization;

public class StampRewadModal : MonoBehaviour {

	public static void show( Canvas canvas, StampBonus stampBonus, UnityAction onComplete ) {
		// Blocks input behind the modal until the close callback hides it.
		InertFilter.show(canvas);

		var modal = Modal.create(canvas);

		modal.setHeaderText( GameTextsAssetManager.getText("scene_calendar_modal_stamp_reward_get_header") );

		// 獲得した日付を表示
		var dateTime = DateTime.Parse( stampBonus.gotten_date );
		modal.addTextContent( dateTime.Year+ "年" +dateTime.Month+ "月のスタンプ " +stampBonus.stamp_quantity+ "個 達成！", GameDefine.Color.Main, TextAnchor.MiddleCenter );

		modal.addTextContent( GameTextsAssetManager.getText("scene_calendar_modal_stamp_reward_get_reward"), GameDefine.Color.Main, TextAnchor.MiddleCenter );
		
		// 報酬
		var itemPanel = ItemPanel.create();
		Sprite itemImage = null;
		string itemName = string.Empty;
		int itemQuantity = 0;

		// パネルの色をつける
		var image = itemPanel.gameObject.AddComponent<Image>();
		image.sprite = UIAssetsManager.getSprite("listBg");
		image.type = Image.Type.Sliced;
		itemPanel.GetComponent<LayoutElement>().preferredHeight = 150;

		// Only the first bonus entry is shown; type 1 uses the story's greatman icon, type 2 the
		// item sprite and quantity.
		if(stampBonus.bonus[0].item.item_type == 1) {
			Story itemInfo = MasterDataManager.storyMaster.Find( story => story.id == stampBonus.bonus[0].item.id );
			itemImage = GreatManIconAssetsManager.getSprite( itemInfo.greatman_id );
			itemName = stampBonus.bonus[0].item.name;
		} else if(stampBonus.bonus[0].item.item_type == 2) {
			itemImage = PcItemAssetManager.getSprite( stampBonus.bonus[0].item.pc_item_type, stampBonus.bonus[0].item.id );
			itemName = stampBonus.bonus[0].item.name;
			itemQuantity = stampBonus.bonus[0].item.quantity;
		}
		itemPanel.setContent( itemImage, itemName, itemQuantity );

		modal.addContent( itemPanel.gameObject );
			
		modal.addTextContent( GameTextsAssetManager.getText("scene_calendar_modal_stamp_reward_get_reward_gide_rewardlist"), GameDefine.Color.Main, TextAnchor.MiddleLeft );

		modal.addTextContent( GameTextsAssetManager.getText("scene_calendar_modal_stamp_reward_get_attention"), GameDefine.Color.Main, TextAnchor.MiddleLeft );

		modal.addButton( GameTextsAssetManager.getText("scene_calendar_modal_stamp_reward_get_btn_ok"),
			() => {
				// Registered before close(0) is called, so the callback is in place when closing
				// completes.
				modal.onCompleteClose.Add(
					() => {
						InertFilter.hide();
						if(onComplete != null) onComplete();
					}
				);
				modal.close(0);
			},
			Modal.ButtonColor.GREEN
		);
		modal.open(false);
	}
}
