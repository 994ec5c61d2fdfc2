/*
 * Shows a one-button message dialog without the header close button. The button runs the caller's
 * action and then closes the dialog, and onCompleteClose runs after the close animation.
 */
using UnityEngine;
using UnityEngine.Events;

public class SimpleModalManager : MonoBehaviour {

	public static Modal show(Canvas canvas, string headerText, string message, string buttonLabel, UnityAction onClickButton, UnityAction onCompleteClose, Modal.ButtonColor btnColor = Modal.ButtonColor.BLUE) {
		Modal modal = Modal.create(canvas);
		modal.setHeaderText(headerText);
		modal.addTextContent(message, GameDefine.Color.Main, TextAnchor.MiddleCenter);
		modal.addButton(buttonLabel, () => {
			if ( onClickButton != null) onClickButton();
			modal.close();
			
		}, btnColor);
		modal.onCompleteClose.Add(() => {
			if ( onCompleteClose != null ) onCompleteClose();
			Destroy(modal.gameObject);
		});
		modal.open(false);
		
		return modal;
	}
}
