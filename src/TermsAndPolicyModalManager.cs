/*
 * Runs the terms-of-service consent flow as two screens, each built as a new Modal on
 * targetCanvas. Screen 0 shows the terms text, buttons that open the terms and privacy pages in a
 * web view, and agree, not-agree and close buttons. Each footer button closes the current modal
 * and defers its next step to onCompleteClose, so the next screen or end() runs only after the
 * close animation has finished. Not agreeing shows screen 1, whose OK button returns to screen 0.
 * The outcome reaches the caller through endParams, so init must be called before openModal.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class TermsAndPolicyModalManager : ModalManager {

	

	public static TermsAndPolicyModalManager create() {
		TermsAndPolicyModalManager manager = new GameObject("TermsAndPolicyModal").AddComponent<TermsAndPolicyModalManager>();
		return manager;
	}
	
	public void init(Canvas targetCanvas, UnityAction<Dictionary<string, string>> onEnd, Dictionary<string, string> args) {
		this.targetCanvas = targetCanvas;
		this.onEnd = onEnd;
		this.args = args;
	}

	public override void openModal(int index = 0) {
		modal = Modal.create(targetCanvas);
		
		// The modal is created before the switch and opened after it, so an index other than 0 or
		// 1 opens an empty dialog with no close button.
		Debug.Log(getArg("guest"));
		
		switch (index) {
			case 0:
			//--同意する--//

				modal.setHeaderText(GameTextsAssetManager.getText("scene_title_modal_termsandpolicy_header"));
				modal.addTextContent(GameTextsAssetManager.getText("scene_title_modal_termsandpolicy_title"), GameDefine.Color.Main, TextAnchor.MiddleCenter);
				modal.addTextContent(GameTextsAssetManager.getText("scene_title_modal_termsandpolicy_gide"), GameDefine.Color.Main, TextAnchor.MiddleLeft);
			
				// Both page buttons are added as body content rather than footer buttons, so they
				// are not part of the three-column footer grid.
				Button termsBtn = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/ButtonGreenB"))).GetComponent<Button>();
				termsBtn.GetComponent<ButtonController>().setText(GameTextsAssetManager.getText("scene_title_modal_termsandpolicy_btn_termsandpolicy"));
				termsBtn.onClick.AddListener(() => {
					string url = GameTextsAssetManager.getUrl("termsofservice");
					WebView.open(url, GameTextsAssetManager.getText("termsandpolicytitle"), targetCanvas);
				});
				modal.addContent(termsBtn.gameObject);
			
				Button privacyBtn = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/ButtonGreenB"))).GetComponent<Button>();
				privacyBtn.GetComponent<ButtonController>().setText(GameTextsAssetManager.getText("scene_title_modal_termsandpolicy_btn_privacy"));
				privacyBtn.onClick.AddListener(() => {
					string url = GameTextsAssetManager.getUrl("privacypolicy");
					WebView.open(url, GameTextsAssetManager.getText("termsandpolicytitle"), targetCanvas);
				});
				modal.addContent(privacyBtn.gameObject);
			
				// With neither "guest" nor "lanvetro" set to "yes", this button does nothing and the
				// modal stays open.
				modal.addButton(GameTextsAssetManager.getText("scene_title_modal_termsandpolicy_btn_agree"), () => {
					// The "guest" argument is checked first, so if both flags are "yes" the result
					// is the guest login.
					if ( getArg("guest") == "yes" ) {
						modal.onCompleteClose.Add(() => {
							endParams.Add("guestlogin", "yes");
							end();
						});
						modal.close();
					} else if ( getArg("lanvetro") == "yes" ) {
						modal.onCompleteClose.Add(() => {
							endParams.Add("mixilogin", "yes");
							end();
						});
						modal.close();
					}
				});
			
				// Screen 1 is built only after this modal has closed and been destroyed, so the
				// two screens never overlap.
				modal.addButton(GameTextsAssetManager.getText("scene_title_modal_termsandpolicy_btn_notagree"), () => {
					modal.onCompleteClose.Add(() => {
						openModal(1);
					});
					modal.close();
				}, Modal.ButtonColor.RED);
			
				// Ending with "cancel" lets the caller tell that the dialog was closed without
				// agreeing.
				modal.addButton(GameTextsAssetManager.getText("scene_title_modal_termsandpolicy_btn_close"), () => {
					modal.onCompleteClose.Add(() => {
						endParams.Add("cancel", "yes");
						end();
					});
					modal.close();
				}, Modal.ButtonColor.RED);
				break;
			case 1:
				//--同意しない--//
				
				modal.setHeaderText(GameTextsAssetManager.getText("scene_title_modal_notagree_header"));
				modal.addTextContent(GameTextsAssetManager.getText("scene_title_modal_notagree_gide"), GameDefine.Color.Main, TextAnchor.MiddleCenter);
				modal.addButton(GameTextsAssetManager.getText("scene_title_modal_notagree_btn_ok"), () => {
					modal.onCompleteClose.Add(() => {
						openModal(0);
					});
					modal.close();
				});
				break;
			default:
			break;
		}
		
		modal.open(false);
	}

	public override void end() {
		base.end();
	}
}
