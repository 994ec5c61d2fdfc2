/*
 * Shows a reward modal on the given canvas over a filter from InertFilter.showUnique: a header,
 * the message text, and one item panel per bonus inside a scroll view. A green OK button closes
 * the modal. The caller's callback and the filter's removal wait until the close has finished.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using JsonDeserialization;

public class RewardModal : MonoBehaviour
{
    public static void show(Canvas canvas, List<Bonus> bonusList, string message, UnityAction onCompleteClose = null)
    {
        GameObject filter = InertFilter.showUnique(canvas);
        Modal modal = Modal.create(canvas);
        modal.setHeaderText(GameTextsAssetManager.getText("reward_modal_header"));
        modal.addTextContent(message, GameDefine.Color.Main, TextAnchor.MiddleLeft);

        RewardScrollView view = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/RewardScrollView"))).GetComponent<RewardScrollView>();
        modal.addContent(view.gameObject);

        foreach (Bonus bonus in bonusList)
        {
            RewardItemPanel panel = RewardItemPanel.create();
            panel.setContent(bonus);
            view.addContent(panel.gameObject);
        }

        modal.addButton(GameTextsAssetManager.getText("reward_modal_btn_ok"), () =>
        {
            // The close callback is registered only when OK is pressed, so the caller's callback
            // and the filter's removal both run after the modal has finished closing.
            modal.onCompleteClose.Add(() =>
            {
                if (onCompleteClose != null) { onCompleteClose(); }
                Destroy(filter);
            });
            modal.close(0f);

        }, Modal.ButtonColor.GREEN);
        modal.open(false);
    }
}
