/*
 * Asks for a player name in two steps, entry and then confirmation, and returns it in endParams as
 * name. Answering no at confirmation reopens entry, so the loop repeats until yes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InputNameModalManager : ModalManager
{
	private InputField _inputField;
	private string _tempName = string.Empty; 
	public static InputNameModalManager create()
	{
		GameObject go = new GameObject("InputNameModalManager");
		InputNameModalManager component = go.AddComponent<InputNameModalManager>();
		return component;
	}
	/// <summary>
	/// Resets endParams and the pending name, so a reused manager does not hit a duplicate key when
	/// Dictionary.Add stores name again.
	/// </summary>
	public void init(Canvas targetCanvas, UnityAction<Dictionary<string,string>> onEnd, Dictionary<string,string> args)
	{
		this.targetCanvas = targetCanvas;
		this.onEnd = onEnd;
		this.args = args;
		endParams = new Dictionary<string, string>();
		_tempName = string.Empty;
	}
	public override void openModal (int index)
	{
		Debug.Log("OPEN");
		modal = Modal.create(targetCanvas);
		switch(index){
			case 0:
				modal.setHeaderText("名前入力");
				modal.addTextContent("名前を入力してください", Color.white, TextAnchor.MiddleLeft);
				_inputField = modal.addInputField("名前", 8);
				// When args mark a guest login, the field is prefilled with the guest name and
				// locked, so that name is what gets confirmed.
				if(getArg("guestlogin") == "yes"){
					_inputField.text = "ゲスト";
					_inputField.interactable = false;
				}
				modal.addButton("決定",()=>{
					modal.onCompleteClose.Add(()=>{
						// The text is copied after the modal has closed, and step 1 then displays
						// it.
						_tempName = _inputField.text;
						openModal(1);
					});
					modal.close();
				},Modal.ButtonColor.BLUE);
				break;
			case 1:
				modal.setHeaderText("名前入力確認");
				modal.addTextContent("この名前で登録します。\nよろしいですか？", Color.white, TextAnchor.MiddleLeft);
				// An empty name is not displayed, but yes still stores it.
				if(_tempName != string.Empty){
					modal.addTextContent(_tempName, Color.white, TextAnchor.MiddleCenter);
				}
				modal.addButton("はい",()=>{
					modal.onCompleteClose.Add(()=>{
						endParams.Add("name", _tempName);
						end();
					});
					modal.close();
				},Modal.ButtonColor.BLUE);
				modal.addButton("いいえ",()=>{
					modal.onCompleteClose.Add(()=>{
						openModal(0);
					});
					modal.close();
				},Modal.ButtonColor.BLUE);
				break;
		}
        modal.open();
	}
}
