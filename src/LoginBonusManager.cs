/*
 * Decides whether today's login bonus lottery should be granted. It finds the entry for today's
 * date and compares it with the last stamp date in the saved user_data. It then passes the entry
 * or null to onDone and destroys its own helper object.
 */
using UnityEngine;
using System.Collections.Generic;
using SaveData;
using System;
using UnityEngine.Events;

public class LoginBonusManager : MonoBehaviour {
	public static LoginBonusManager create(){
		var loginBonusManager = new GameObject ("LoginBonusManager").AddComponent<LoginBonusManager>();
		return loginBonusManager;
	}

	public void get(List<JsonDeserialization.Lotterie> userStoryLotteries, DateTime dateNow, UnityAction<JsonDeserialization.Lotterie> onDone, UnityAction onError){
		// Built without zero padding, so month 3 day 5 ends in "/3/5"; lottery dates must use the
		// same form to match.
		var dateNowStr = dateNow.Year + "/" + dateNow.Month + "/" + dateNow.Day;
		var userStoryLotteryToday = userStoryLotteries.Find( (JsonDeserialization.Lotterie lottery) => {
			return lottery.date == dateNowStr;
		});
		SaveDataManager.load<UserData>(
			"user_data"
			, (object obj) => {
			var tmpUserData = (UserData)obj;
			if(obj != null){
				if(userStoryLotteryToday != null){
					// Gives null if today's stamp is already recorded, otherwise the lottery.
					if(tmpUserData.last_obrained_stamp_date == dateNowStr){
						onDone(null);
						Destroy(this.gameObject);
					}else{
						onDone(userStoryLotteryToday);
						Destroy(this.gameObject);
					}
				}
			}else{
				// Without saved user data nothing is granted, even when a lottery exists.
				if(userStoryLotteryToday != null){
					onDone(null);
					Destroy(this.gameObject);
				}
			}
			// Runs after the branches above as well, but only when there is no lottery, so onDone
			// is called once.
			if(userStoryLotteryToday == null){	//ログインボーナス無し
				onDone(null);
				Destroy(this.gameObject);
			}
		}
			, () => {	//on error
			// On a load failure onError is called if it was given, and then the helper is
			// destroyed.
			if(onError!=null){ onError();}
			Destroy(this.gameObject);
		}
		);
	}
}
