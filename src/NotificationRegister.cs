using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class NotificationRegister : MonoBehaviour {

	private UnityAction _onDone;
	private UnityAction _onError;
	public UnityAction onDone {
		set {
			_onDone = value;
		}
	}
	
	public static NotificationRegister create() {
		
		// GameObjectの作成
		string name = string.Empty;
		
		#if UNITY_ANDROID
		name = "_GcmEvents";
		#elif UNITY_IPHONE
		name = "_ApnsEvents";
		#endif
		
		NotificationRegister register = new GameObject(name).AddComponent<NotificationRegister>();
		return register;
	}
    
	private string m_regid;

	public void register(UnityAction onDone) {
		
		_onDone = onDone;
		
		if ( Application.internetReachability == NetworkReachability.NotReachable ) {
			if ( _onDone != null ) _onDone();
			return;
		}
		
#if UNITY_ANDROID
		if ( Application.platform == RuntimePlatform.Android ) {
			Debug.Log ("Push通知認可処理開始(Android)");
			AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
			AndroidJavaClass gcmCls = new AndroidJavaClass("info.snaka.unitygcmplugin.GcmRegistrar");
			var regidAlt = gcmCls.CallStatic<string>("getRegistrationId", context);
			if (!string.IsNullOrEmpty(regidAlt)) {
				Debug.Log ("***** RegistrationId:[" + regidAlt + "]");
				postToken(regidAlt, () => {
					if ( _onDone != null ) _onDone();
					Destroy(gameObject);
				});
			} else {
				Debug.Log ("***** id empty");
				gcmCls.CallStatic("registerInBackground", context);
			}
		}
#elif UNITY_IPHONE
		Debug.Log ("Push通知認可処理開始(IPhone)");
		NotificationServices.RegisterForNotifications(
			NotificationType.NewData |
				NotificationType.Alert |
				NotificationType.Badge |
				NotificationType.Sound);
#endif
	}
	
	// デバイストークン取得完了
	public void OnRegister(string registerId) {
		Debug.Log("RegisterId: " + registerId);
		// デバイストークンをWebサーバに送信等の処理を行います
		
		
		m_regid = registerId;
		
		if( !string.IsNullOrEmpty( registerId ) ) {
			// デバイストークが発行された
			Debug.Log("サーバーへトークンを送信");
			postToken(registerId, () => {
				if ( _onDone != null ) _onDone();
				Debug.Log("トークンを送信完了");
				Destroy(gameObject);
			});

		} else {
			// デバイストークンの取得に失敗
			Debug.Log("デバイストークン取得失敗");
			if ( _onDone != null ) _onDone();
			Destroy(gameObject);
		}
	}
	
	// 登録処理のエラー処理
	public void RegistError(string error) {
		Debug.Log("デバイストークン登録エラー");
		Debug.Log(error);
		Debug.Log("デバイストークン取得失敗");
		if ( _onDone != null ) _onDone();
		Destroy(gameObject);
	}
	
	public void postToken(string token, UnityAction onDone) {
		Dictionary<object, object> param = new Dictionary<object, object>() {
			{"api_code", GameManager.gameManager.apiCode},
			{"device_token", token}
		};
		Debug.Log("デバイストークン送信開始");
		ApiAccessor.request("user/update_device_token", 
			param,
			(JsonDeserialization.Results results) => {
			if ( results.core.status == GameDefine.API_STATUS_CODE_SUCCESS ) {
				if ( results.success.result == "ok" ) {
					Debug.Log("トークン送信完了");
				} else {
					Debug.Log("トークン送信失敗");
				}
			}
			if ( onDone != null ) onDone();
		}, (JsonDeserialization.Results results) => {
			Debug.Log("トークン送信失敗");
			Debug.Log(results.errors.messages[0]);
			if ( onDone != null ) onDone();
		}, ApiAccessor.TYPE.POST);
	}
	
	#if UNITY_ANDROID
	private static string JAVA_CLASS_NAME  = "com.example.NotificationsUtils";
	private static string JAVA_METHOD_NAME = "isNotificationEnabled";

	private UnityAction<bool> _onDoneValidCheck;
	#endif
	public void checkValid(UnityAction<bool> onDoneCheck) {
		
		#if UNITY_ANDROID
		_onDoneValidCheck = onDoneCheck;
		// クラスの取得
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			using (AndroidJavaClass cls = new AndroidJavaClass(JAVA_CLASS_NAME)) {
				// メソッドの呼び出し
				cls.CallStatic(JAVA_METHOD_NAME);
			}
		} else {
			if ( _onDoneValidCheck != null ) _onDoneValidCheck(false);
		}
		
		#elif UNITY_IOS
		RemoteNotificationType pushSetting = NotificationServices.enabledRemoteNotificationTypes;
		if ( (pushSetting & RemoteNotificationType.Alert) == RemoteNotificationType.Alert 
		    || (pushSetting & RemoteNotificationType.Badge) == RemoteNotificationType.Badge
		    || (pushSetting & RemoteNotificationType.Sound) == RemoteNotificationType.Sound
		    ) {
			Debug.Log("PUSH通知有効");
			if ( onDoneCheck != null ) onDoneCheck(true);
		} else {
			Debug.Log("PUSH通知無効");
			if ( onDoneCheck != null ) onDoneCheck(false);
		}
		#endif
	}
	
	#if UNITY_ANDROID
	/// <summary>
	/// 通知の許可に関するチェック結果
	/// </summary>
	/// <param name="valid">有効ならば"true"、無効ならば"false"</param>
	public void OnDoneCheckValid(string valid) {
		if ( valid == "true" ) {
			Debug.Log("PUSH通知有効");
			if ( _onDoneValidCheck != null ) _onDoneValidCheck(true);
		} else {
			Debug.Log("PUSH通知無効");
			if ( _onDoneValidCheck != null ) _onDoneValidCheck(false);
		}
	}
	#endif
}
