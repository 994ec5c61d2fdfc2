/*
 * Shows the sign-in rewards from a server result one modal at a time, and records each one in the
 * saved user data so it is not shown again. init picks the rewards out of the result. remunerate
 * starts a coroutine that loads the user data, then runs the stamp, continuous sign-in and extra
 * bonus steps in that order, each waiting on a completion flag before the next starts. Every
 * reward shown is written to the user data and saved before the next one appears. A load or save
 * failure shows an error modal, and the final callback is not reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonDeserialization;

/*
 * 報酬チェック用
 * 進み方：
 *      １，Resultクラスを読み込んで受け取る
 *      ２，各種データをセットアップ
 *      ３，各種報酬をチェックして報酬モーダルを開く
 *      ４，ユーザーデータ更新
 *      ５，次の報酬チェック
 */

public class RewardManager : MonoBehaviour {

	#region プライベート変数

	// 検証用のベースデータ
	private StampBonus						_stampBonus;
	private List<ContinuousSigninBonus>		_continuousSigninBonus;
	private List<ExtraBonus>				_extraBonus;
	
	private UnityEngine.Events.UnityAction	_onDone;
	
	#endregion

	#region 参照

	private Canvas _canvas;
	private SaveData.UserData _userData;

	#endregion

	#region パブリックメソッド

	public static RewardManager create() {
		GameObject gobj = new GameObject("RewardManager");
		RewardManager component = gobj.AddComponent<RewardManager>();
		return component;
	}

	public void init( Result result ) {
		_canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

		// Keeps the last entry with a non-empty gotten_date, that is the latest stamp reward
		// already earned; null when none is earned or the list is empty.
		_stampBonus = result.stamp_bonus.FindLast( bonus => bonus.gotten_date != string.Empty );
		_continuousSigninBonus = result.continuous_signin_bonus;
		_extraBonus = result.extra_bonus;

		if(_stampBonus != null) {
			Debug.Log( "スタンプ報酬: " + _stampBonus.bonus );
		}
		if(_continuousSigninBonus != null) {
			Debug.Log( "連続ログインボーナス件数 : " + _continuousSigninBonus.Count );
		}
		if(_extraBonus != null) {
			Debug.Log( "期間ログイン追加ボーナス件数 : " + _extraBonus.Count );
		}
	}

	public void remunerate( UnityEngine.Events.UnityAction onDone ) {
		_onDone = onDone;
		StartCoroutine( startRemunerate() );
	}

	private IEnumerator startRemunerate() {
		// ユーザーデータ取得・参照登録
		bool isDoneDataLoad = false, isErrorDataLoad = false;
		// The load is asynchronous, so the loop below polls both flags each frame; the user data
		// must be loaded before any bonus step, because each step reads and writes _userData.
		SaveData.SaveDataManager.load<SaveData.UserData>( "user_data",
			( object obj ) => {
				// セーブしたユーザーデータの読込成功時
				// With no save yet, the bonuses are recorded in new user data.
				_userData = (SaveData.UserData)obj ?? new SaveData.UserData();
				isDoneDataLoad = true;
			},
			() => {
				// セーブしたユーザーデータの読込失敗時
				isErrorDataLoad = true;
			}
		);
		while(!isDoneDataLoad) {
			// ステータス取得エラーの場合エラー表示
			if(isErrorDataLoad) {
				// After the error modal the coroutine stops, so no bonus is shown and _onDone is
				// never invoked.
				Error errors = new Error();
				errors.messages = new List<string> { GameTextsAssetManager.getText("error_modal_message_savedata") };
				ErrorModalManager.show( errors, GameDefine.ERROR_CODE_SAVE_DATA );
				yield break;
			}
			yield return null;
		}

		// ログインスタンプ報酬
		bool isDoneStampBonus = false;
		// Each step runs its own modal chain and sets its flag only after its last reward is
		// saved, so the three kinds never overlap on screen.
		remunerateStampBonus( () => { isDoneStampBonus = true; } );
		while(!isDoneStampBonus) {
			yield return null;
		}

		// 連続ログイン報酬
		bool isDoneContinuousSigninBonus = false;
		remunerateContinuousSigninBonus( () => { isDoneContinuousSigninBonus = true; } );
		while(!isDoneContinuousSigninBonus) {
			yield return null;
		}

		// 追加ログイン報酬
		bool isDoneExtraBonus = false;
		remunerateExtraBonus( () => { isDoneExtraBonus = true; } );
		while(!isDoneExtraBonus) {
			yield return null;
		}

		if(_onDone != null) _onDone.Invoke();
	}

	#endregion

	#region プライベートメソッド

	// ログインスタンプ報酬チェックのエントリーポイント
	private void remunerateStampBonus( UnityEngine.Events.UnityAction onDone ) {
		if(_stampBonus == null) {
			onDone.Invoke();
			return;
		}

		// Shows the stamp modal unless the saved last bonus has the same first item id as the
		// current one; for example, saved id 5 with current id 5 skips the modal, while saved 5
		// with current 7 shows it.
		if(_userData.last_obtained_bonus == null) {
			showStampBonusModal( onDone );
		} else {
			if(_userData.last_obtained_bonus.bonus.Count < 1) {
				showStampBonusModal( onDone );
			} else {
				if(_userData.last_obtained_bonus.bonus[0].id == _stampBonus.bonus[0].id) {
					onDone.Invoke();
				} else {
					showStampBonusModal( onDone );
				}
			}
		}
	}

	private void showStampBonusModal( UnityEngine.Events.UnityAction onComplete ) {
		StampRewadModal.show( _canvas, _stampBonus, () => {
			// Recorded before saving so that the next run's comparison in remunerateStampBonus
			// sees this bonus.
			_userData.last_obtained_bonus = _stampBonus;
			saveUserData( () => { if(onComplete != null) onComplete.Invoke(); } );
		} );
	}

	private void remunerateContinuousSigninBonus( UnityEngine.Events.UnityAction onDone ) {
		if(_continuousSigninBonus == null) {
			if(onDone != null) onDone.Invoke();
			return;
		}
		if(_continuousSigninBonus.Count < 1) {
			if(onDone != null) onDone.Invoke();
			return;
		}

		var bonus = _continuousSigninBonus[0];
		// Condition ids already obtained are dropped without a modal and the next entry is tried;
		// the list is consumed from the front.
		if(_userData.obtained_continuous_signin_bonus_ids != null && _userData.obtained_continuous_signin_bonus_ids.FindIndex(id => id == bonus.condition_id) > -1) {
			_continuousSigninBonus.Remove( bonus );
			this.remunerateContinuousSigninBonus( onDone );
			return;
		}

		string message = GameTextsAssetManager.getText("reward_modal_continuous_message");
		message = message.Replace( "{N}", bonus.signin_count.ToString() );
		RewardModal.show( _canvas, bonus.bonus, message,
			() => {
				// Creates the id list on first use, since the saved data may hold it as null.
				_userData.obtained_continuous_signin_bonus_ids = _userData.obtained_continuous_signin_bonus_ids ?? new List<int>();
				_userData.obtained_continuous_signin_bonus_ids.Add( bonus.condition_id );
				saveUserData( () => {
					// Removal and recursion happen only inside the save success callback, so a
					// failed save leaves this bonus at the head of the list.
					_continuousSigninBonus.Remove( bonus );
					this.remunerateContinuousSigninBonus( onDone );
				} );
			}
		);
	}

	private void remunerateExtraBonus( UnityEngine.Events.UnityAction onDone ) {
		if(_extraBonus == null) {
			if(onDone != null) onDone.Invoke();
			return;
		}
		if(_extraBonus.Count < 1) {
			if(onDone != null) onDone.Invoke();
			return;
		}

		var bonus = _extraBonus[0];
		// Same skip rule as the continuous bonus, keyed on obtained_extra_bonus_ids.
		if(_userData.obtained_extra_bonus_ids != null && _userData.obtained_extra_bonus_ids.FindIndex(id => id == bonus.condition_id) > -1) {
			_extraBonus.Remove( bonus );
			this.remunerateExtraBonus( onDone );
			return;
		}

		string message = GameTextsAssetManager.getText("reward_modal_extra_message");
		RewardModal.show( _canvas, bonus.bonus, message,
			() => {
				_userData.obtained_extra_bonus_ids = _userData.obtained_extra_bonus_ids ?? new List<int>();
				_userData.obtained_extra_bonus_ids.Add( bonus.condition_id );
				saveUserData( () => {
					_extraBonus.Remove( bonus );
					this.remunerateExtraBonus( onDone );
				} );
			}
		);
	}

	/// <summary>
	/// Calls onDone only on success; on failure it shows the save-data error modal and never calls
	/// onDone, so the calling chain halts there.
	/// </summary>
	private void saveUserData( UnityEngine.Events.UnityAction onDone ) {
		SaveData.SaveDataManager.save( 
			_userData, 
			"user_data",
			() => { onDone.Invoke(); },
			() => {
				Error errors = new Error();
				errors.messages = new List<string> { GameTextsAssetManager.getText("error_modal_message_savedata") };
				ErrorModalManager.show( errors, GameDefine.ERROR_CODE_SAVE_DATA ); 
			}
		);
	}

	#endregion
}
