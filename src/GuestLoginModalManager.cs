/*
 * Runs a two-step guest sign-in prompt on targetCanvas and reports the choice through endParams
 * under the key guestlogin. Step 0 explains guest login and offers login or back; login closes the
 * modal and opens step 1, which asks for confirmation. Both answers, and back from step 0, add yes
 * or no and then call end, which passes on to ModalManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GuestLoginModalManager : ModalManager
{

	public static GuestLoginModalManager create()
	{
		GameObject go = new GameObject("GuestLoginModalManager");
		GuestLoginModalManager component = go.AddComponent<GuestLoginModalManager>();
		return component;
	}
	public void init (Canvas targetCanvas, UnityAction<Dictionary<string,string>> onEnd)
	{
		this.targetCanvas = targetCanvas;
		this.onEnd = onEnd;
	}
	/// <summary>
	/// Each step builds a fresh Modal, and the next step is opened from onCompleteClose, so the
	/// previous modal has finished closing first. An index other than 0 or 1 opens a modal with no
	/// content.
	/// </summary>
	public override void openModal (int index = 0)
	{
		modal = Modal.create(targetCanvas);
		switch(index){
			case 0:
				modal.setHeaderText(GameTextsAssetManager.getText("scene_title_modal_guestlogin_header"));
				modal.addTextContent(GameTextsAssetManager.getText("scene_title_modal_guestlogin_guide"), GameDefine.Color.Main, TextAnchor.MiddleLeft);
				modal.addTextContent(GameTextsAssetManager.getText("scene_title_modal_guestlogin_attention"), GameDefine.Color.Main, TextAnchor.MiddleLeft);
				modal.addButton(GameTextsAssetManager.getText("scene_title_modal_guestlogin_btn_login"),()=>{
					modal.onCompleteClose.Add(()=>{openModal(1);});
					modal.close();
				},Modal.ButtonColor.BLUE);
				modal.addButton(GameTextsAssetManager.getText("scene_title_modal_guestlogin_btn_back_to_title"),()=>{
					modal.onCompleteClose.Add(()=>{
						// Going back from the first step counts the same as refusing at
						// confirmation: guestlogin is no.
						endParams.Add("guestlogin", "no");
						end();
					});
					modal.close();
				},Modal.ButtonColor.BLUE);
				break;
			case 1:
				modal.setHeaderText(GameTextsAssetManager.getText("scene_title_modal_confirm_guestlogin_header"));
				modal.addTextContent(GameTextsAssetManager.getText("scene_title_modal_confirm_guestlogin_gide"), GameDefine.Color.Main, TextAnchor.MiddleLeft);
				modal.addButton(GameTextsAssetManager.getText("scene_title_modal_confirm_guestlogin_btn_ok"),()=>{
					modal.onCompleteClose.Add(()=>{
						endParams.Add("guestlogin", "yes");
						end();
					});
					modal.close();
				},Modal.ButtonColor.BLUE);
				modal.addButton(GameTextsAssetManager.getText("scene_title_modal_confirm_guestlogin_btn_ng"),()=>{
					modal.onCompleteClose.Add(()=>{
						endParams.Add("guestlogin", "no");
						end();
					});
					modal.close();
				},Modal.ButtonColor.RED);
				break;
		}
        modal.open();
	}
	public override void end ()
	{
		base.end ();
	}
}
