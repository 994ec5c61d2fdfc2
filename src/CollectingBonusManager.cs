/*
 * Shows one reward modal per collection bonus, in list order, and reports when all have been
 * shown. create makes a host GameObject, init finds the scene's Canvas and keeps the caller's
 * list, and remunerate starts a coroutine that polls a flag. That flag is set at the end of a
 * recursive chain in which each modal's close callback removes the shown bonus and shows the next
 * one. The list given to init is emptied in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonDeserialization;
using SaveData;

public class CollectingBonusManager : MonoBehaviour {

	#region プライベート変数

	// 検証用のベースデータ
	private List<CollectionBonus>			_collectingBonus;
	
	#endregion

	#region 参照

	private Canvas							_canvas;
	private UnityEngine.Events.UnityAction	_onDone;

	#endregion

	#region パブリックメソッド

	public static CollectingBonusManager create() {
		GameObject gobj = new GameObject("CollectingBonusManager");
		CollectingBonusManager component = gobj.AddComponent<CollectingBonusManager>();
		return component;
	}

	public void init( List<CollectionBonus> bonusList ) {
		_canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
		
		_collectingBonus = bonusList;
	}

	public void remunerate( UnityEngine.Events.UnityAction onDone ) {
		_onDone = onDone;
		StartCoroutine( startRemunerate() );
	}

	private IEnumerator startRemunerate() {
		bool isDone = false;
		remunerateCollectingBonus( () => { isDone = true; } );
		while(!isDone) {
			yield return null;
		}

		_onDone();
	}

	#endregion

	#region プライベートメソッド

	private void remunerateCollectingBonus( UnityEngine.Events.UnityAction onDone ) {
		// Ends the chain once every bonus has been removed, and also right away when the list
		// starts empty.
		if(_collectingBonus.Count < 1) {
			onDone();
			return;
		}

		var bonus = _collectingBonus[0];
		var info = MasterDataManager.greatManInfos.Find( info_ => info_.id == bonus.condition.greatman_id );
		string name = info.name;
		int storyNum = bonus.condition.count;
		string text = GameTextsAssetManager.getText("reward_modal_story_message");
		text = text.Replace( "{GREATMAN_NAME}", name );
		text = text.Replace( "{N}", storyNum.ToString() );
		RewardModal.show( _canvas, bonus.bonus, text,
			() => {
				_collectingBonus.Remove( bonus );
				this.remunerateCollectingBonus( onDone );
			}
		);
	}

	#endregion
}
