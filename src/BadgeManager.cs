/*
 * Fetches badge counts for announcements and the exchange, and stores them in the saved user data.
 * getBadgeStatus loads "user_data" and posts a "badges" request built from it. It counts the
 * announcement ids the server sends that the save does not yet hold. It writes the new exchange id
 * and badge status back, saves, and then calls onDone. If the load returns null or the API reports
 * an error, onDone is never called.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using SaveData;
using UnityEngine.SceneManagement;

public class BadgeManager : MonoBehaviour {

	/// <summary>
	/// お知らせと交換所に、更新通知が来てるか取得
	/// </summary>
	public void getBadgeStatus(UnityAction<JsonDeserialization.BadgeStatus> onDone){
		// Read before the asynchronous load, so the "Announce" check below uses the scene active
		// at call time.
		string activeSceneName = SceneManager.GetActiveScene ().name;

		SaveDataManager.load<UserData> ("user_data", (obj) => {
			if(obj != null){
				UserData userData = (UserData) obj;
				int latestExchangeNotiId = userData.last_exchange_notification_id;
				List<int> currentInformation = userData.information;

				//リクエストパラメータ
				Dictionary<object, object> requestParams = new Dictionary<object, object> ();
				// An id of 0 or below means nothing seen yet, so the parameter is omitted.
				if(latestExchangeNotiId > 0){
					requestParams.Add("latest_exchange_notification_id", latestExchangeNotiId);
				}
				if (GameManager.gameManager.loginType != GameDefine.LOGIN_TYPE.GUEST) {
					requestParams.Add ("api_code", GameManager.gameManager.apiCode);
				}
				ApiAccessor.request("badges", requestParams, (JsonDeserialization.Results results) => {

					JsonDeserialization.BadgeInfo badgeInfo = results.success.badge_info;
					Debug.Log (results.success.badge_info);
					int exchangeNotiId = badgeInfo.exchange.latest_exchange_notification_id;
					List<int> newInformation = badgeInfo.information;
					// With saved [1,2] and server [2,3,4], ids 3 and 4 are new, giving 2.
					int informationBadgeNum = getInformationBadgeNum (currentInformation, newInformation);

					JsonDeserialization.BadgeStatus badgeStatus = new JsonDeserialization.BadgeStatus();
					badgeStatus.information_num = informationBadgeNum;
					badgeStatus.exchange_num = badgeInfo.exchange.count;

					userData.last_exchange_notification_id = exchangeNotiId;
					userData.badge_statsu = badgeStatus;

					//お知らせ画面の場合、渡されてきている「お知らせ未読ID配列」に上書きする
					if (activeSceneName == "Announce") {
						// On the announcement screen the server list becomes the saved list, so
						// later checks count only ids added after this visit.
						userData.information = newInformation;
						badgeStatus.information_num = 0;
					}

					//バッジ情報をローカルセーブ
					saveData(userData, () => {
						onDone.Invoke(badgeStatus);
					});
				}, (JsonDeserialization.Results results) => {
				}, ApiAccessor.TYPE.POST, true);
			}
		}, () => {
		});
	}
		
	/// <summary>
	/// 未読のお知らせ件数を取得
	/// </summary>
	/// <returns>The information badge number.</returns>
	/// <param name="currentInformation">Current information.</param>
	/// <param name="newInformation">New information.</param>
	private int getInformationBadgeNum(List<int> currentInformation, List<int> newInformation){
		List<int> checkedInformationIds = new List<int> ();

		// Each entry of newInformation is checked separately, so duplicates count twice: saved []
		// and server [5,5] gives 2.
		foreach (int id in newInformation) {
			if (currentInformation.FindIndex ((i) => i == id) < 0) {
				checkedInformationIds.Add (id);
			}
		}

		return checkedInformationIds.Count;
	}

	/// <summary>
	/// バッジ情報をローカルセーブ
	/// </summary>
	/// <param name="userData">User data.</param>
	/// <param name="onDone">On done.</param>
	private void saveData(UserData userData, UnityAction onDone){
		// Both the success and the failure callback end in onDone, so a save failure looks the
		// same to the caller.
		SaveDataManager.save (userData, "user_data", () => {
			if(onDone != null){
				onDone.Invoke();
			}
		}, () => {
			if(onDone != null){
				onDone.Invoke();
			}
		});
	}
}
