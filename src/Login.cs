/*
 * Logs a user in by asking the server whether a platform user id exists. For a known user it
 * merges the returned codes and name into the saved user_data and saves it. Only after that does
 * it copy the values into GameManager and report success with the server time. A failed load or
 * save goes to onError as a save-data error, and an unknown user gives onDone(false, time).
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using SaveData;

public class Login : MonoBehaviour {
	public static void login(string lanvetroId, UnityAction<bool, string> onDone, UnityAction<JsonDeserialization.Results> onError){

		Dictionary<object, object> requestData;

		requestData = new Dictionary<object, object> {
			{ "platform_user_id", lanvetroId },
       	};
		
		ApiAccessor.request(
			"user/exists"
			, requestData
			, (JsonDeserialization.Results results) => {

				// Set before the existence check, so the resource root is taken from every
				// successful reply.
				GameManager.assetBundleHost = results.core.resource_root_url;

				int isExists = results.success.is_exists;
				string loginDate = results.core.server_datetime;

				if(isExists == 1){
				
					var user = results.success.user;
				
					UserData userData = null;
					SaveDataManager.load<UserData>(
						"user_data"
						, (obj) => {

						// A missing save starts a fresh UserData, so a first login on a device
						// still stores the codes.
						if (obj == null) {
							userData = new UserData ();
						} else {
							userData = (UserData)obj;
						}

						userData.code = user.code;
						userData.api_code = user.api_code;
						userData.name = user.name;

						Debug.Log("api code loaded");

						SaveDataManager.save(
							userData
							, "user_data"
							, () => {
								// GameManager gets these values here only after the save succeeds,
								// so they match what was stored.
								GameManager.gameManager.favorite_greatman_id = user.favorite_greatman_id;
								GameManager.gameManager.apiCode = userData.api_code;
								GameManager.gameManager.code = userData.code;
								if(onDone!=null){ onDone(true, loginDate);}
							}
							, () => {
								// Builds a Results shaped like a server error, with status
								// ERROR_CODE_SAVE_DATA and a single fixed message, so callers
								// handle it like an API failure.
								var errorResults = new JsonDeserialization.Results() ;
								errorResults.core = new JsonDeserialization.Core() ;
								errorResults.core.status = GameDefine.ERROR_CODE_SAVE_DATA;
								errorResults.errors = new JsonDeserialization.Error();
								errorResults.errors.messages = new List<string>() {
									"データの取得もしくは保存に失敗しました。"
								};
								if(onError!=null){ onError(errorResults) ; }
							}
						);
					}
					, () => {
						// The same save-data error as above, raised when loading user_data fails.
						var errorResults = new JsonDeserialization.Results() ;
						errorResults.core = new JsonDeserialization.Core() ;
						errorResults.core.status = GameDefine.ERROR_CODE_SAVE_DATA;
						errorResults.errors = new JsonDeserialization.Error();
						errorResults.errors.messages = new List<string>() {
							"データの取得もしくは保存に失敗しました。"
						};
						if(onError!=null){ onError(errorResults)  ; }
					}
					);
				}else{
					if(onDone!=null){ onDone(false, loginDate); }
				}
			}
			, (JsonDeserialization.Results results) => {
				// Reads the first message, so the error reply is expected to carry at least one.
				Debug.Log(results.errors.messages[0]);
				if(onError!=null){ onError(results); }
			}
			, ApiAccessor.TYPE.POST
			, true
		);
	}
}
