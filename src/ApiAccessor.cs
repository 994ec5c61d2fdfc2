/*
 * Sends HTTP requests to the game API and turns their outcome into parsed JSON results for the
 * caller. request builds the URL and creates a throwaway GameObject carrying an ApiAccessor. It
 * installs success and error lambdas on that accessor, then calls get or post, which start a WWW
 * coroutine. Before the coroutine starts, startCheckTimeOut arms the timing fields. Update then
 * polls the elapsed time and raises an error once it passes GameDefine.TIMEOUT_TIME. The coroutine
 * checks _isTimeOut when the response arrives and drops the response if the timeout already fired.
 * onSuccess and onError must be assigned before get or post, because both read the private fields
 * directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

#pragma warning disable 0618
public class ApiAccessor : MonoBehaviour {
	public enum TYPE {
		GET,
		POST
	}

	private UnityAction<string> _onSuccess;
	private UnityAction<string> _onError;

	/// <summary>
	/// Polling flag for Update. startCheckTimeOut sets it and the coroutine clears it once the
	/// response arrives.
	/// </summary>
	private bool _isCheckTimeOut;
	/// <summary>
	/// Milliseconds elapsed since _startTime, recomputed every frame while polling is on.
	/// </summary>
	private float _deltaTime;
	/// <summary>
	/// Set by Update once the elapsed time passes the limit, so the coroutine then ignores the late
	/// response.
	/// </summary>
	private bool _isTimeOut;
	private System.DateTime _startTime = System.DateTime.MinValue;

	public UnityAction<string> onSuccess{
		get{ return _onSuccess;}
		set{ _onSuccess = value;}		
	}

	public UnityAction<string> onError{
		get{return _onError;}
		set{_onError = value;}
	}

	/// <summary>
	/// リクエスト
	/// </summary>
	/// <param name="url">URL</param>
	/// <param name="requestParams">リクエストパラメータ</param>
	/// <param name="onSuccess">成功時処理</param>
	/// <param name="onError">失敗時処理</param>
	/// <param name="type">0:GET, 1:POST</param>
	/// <param name="useInertFilter">ローディングインジケータを用いるか</param>
	public static void request(string url, Dictionary<object, object> requestParams, UnityAction<JsonDeserialization.Results> onSuccess, UnityAction<JsonDeserialization.Results> onError, TYPE type = TYPE.GET, bool useInertFilter = true){
		// The indicator and filter shown here are stopped by both lambdas below under the same
		// flag, so they stay paired. A GameObject named "Canvas" must exist in the scene.
		if (useInertFilter == true) {
			Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Large);
			Handheld.StartActivityIndicator ();
			Canvas canvas = GameObject.Find ("Canvas").GetComponent<Canvas> ();
			InertFilter.show (canvas, false);
		}

		//ApiAccessor ( URL取得、レスポンス判定 ) 
		ApiAccessor accessor = ApiAccessor.create();
		string requestUrl = "https://api.game.example/sp/v1/" + url;
		// A non-empty debug host replaces the whole base, so "badges" becomes debugApiHost +
		// "badges".
		if (DebugManager.debugApiHost != string.Empty) {
			requestUrl = DebugManager.debugApiHost + url;
			Debug.Log (requestUrl);
		}

		// Only the success status updates GameManager and reaches the caller's onSuccess. Every
		// other status, MASTER_OLD included, goes to onError with the parsed results. Either way
		// the accessor's GameObject is destroyed afterwards.
		accessor.onSuccess = (result) => { 

			JsonDeserialization.Results results = JsonUtility.FromJson<JsonDeserialization.Results>(result);
			int code = results.core.status;
			if(code == GameDefine.API_STATUS_CODE_SUCCESS){
				updateGameManagerVariable(results.core, url);
				onSuccess(results);
			}
			else if(code == GameDefine.API_STATUS_CODE_MASTER_OLD){

				onError(results);

			}else{
				onError(results);
			}
			accessor.endAccess();
			// Clears the variable the lambda captured; the component itself is gone through
			// endAccess.
			accessor = null;

			//ローディングインジケータを終了
			if (useInertFilter == true) {
				Handheld.StopActivityIndicator ();
				InertFilter.hide ();
			}
		};

		accessor.onError = (result) => {
			
			JsonDeserialization.Results jsonResult = null;
			// A null text means no usable response: unreachable network, timeout or a 500 POST.
			// The caller still gets the usual Results shape, with a retry message and
			// ERROR_INTERNET_NOT_REACHABLE as the status.
			if(result == null){
				jsonResult = new JsonDeserialization.Results();
				jsonResult.errors = new JsonDeserialization.Error();
				jsonResult.errors.messages = new List<string>(){ GameTextsAssetManager.getText("error_modal_message_unexpected_retry") };
				jsonResult.core = new JsonDeserialization.Core();
				jsonResult.core.status = GameDefine.ERROR_INTERNET_NOT_REACHABLE;
				onError(jsonResult);

				accessor.endAccess();
				accessor = null;

			}else{
				// Non-null error text is treated as the server's JSON error body.
				jsonResult = JsonUtility.FromJson<JsonDeserialization.Results>(result);
				onError(jsonResult);

				accessor.endAccess();
				accessor = null;

			}

			//ローディングインジケータを終了
			if (useInertFilter == true) {
				Handheld.StopActivityIndicator ();
				InertFilter.hide ();
			}
		};


		if (type == TYPE.GET) {
			// "?" is always appended. With {a:1, b:"x"} the URL becomes url?a=1&b=x; with null
			// params it ends in "?".
			requestUrl += "?";
			if (requestParams != null) {
				int cnt = 0;
				foreach (object key in requestParams.Keys)
				{
					requestUrl += key + "=" + requestParams[key];
					cnt++;
					// cnt counts the pairs already written, so "&" goes only between pairs and
					// never after the last one.
					if(cnt < requestParams.Count){
						requestUrl += "&";
					}
				}
			}
			Debug.Log(requestUrl);
			accessor.get(requestUrl);
			
		} else if (type == TYPE.POST) {
			if(requestParams == null){
				Debug.Log("RequestParams is null");
				// Replaced with an empty dictionary so the fields added below have a target.
				requestParams = new Dictionary<object, object>();
			}

			//OS情報設定
			//DEBUGはどこでも1
			int osType = 1;
			if (RuntimePlatform.IPhonePlayer == Application.platform) {
				osType = 1;
			} else if (RuntimePlatform.Android == Application.platform) {
				// Any platform other than iPhone or Android keeps 1.
				osType = 2;
			}

			//アプリバージョン情報
			string latestAppVersion = GameDefine.APP_VERSION;
			//リクエストパラメータ
			string latestMasterUnixtime = GameManager.gameManager.latestMasterUnixtime;
			// Dictionary.Add throws if the caller already supplied "os" or "current_version".
			requestParams.Add ("os", osType);
			requestParams.Add ("current_version", latestAppVersion);
			// latest_master_unixtime is sent only when GameManager holds a non-empty value.
			if (string.IsNullOrEmpty (latestMasterUnixtime) == false) {
				requestParams.Add ("latest_master_unixtime", latestMasterUnixtime);
			}

			accessor.post(requestUrl, requestParams);

		}

	}

	/// <summary>
	/// ApiAccessorインスタンス化
	/// </summary>
	public static ApiAccessor create(){
		// Each request gets its own GameObject, which endAccess destroys from the callbacks.
		GameObject apiManager = new GameObject("ApiManager");
		return apiManager.AddComponent<ApiAccessor>();
	}

	#region GET
	public void get(string url){

		// Reachability is checked only for URLs containing "http". When offline, _onError(null)
		// fires at once and no timeout or coroutine starts.
		if (url.Contains ("http")) {
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				Debug.Log ("インターネットに接続できません : " + url);
				if (_onError != null) {
					_onError (null);
				}
				return;
			}
		}

		//接続タイムアウト判定開始
		startCheckTimeOut ();

		// The timeout was armed just above, so elapsed time counts from here.
		StartCoroutine(startGet(url));
	}

	private IEnumerator startGet(string url){
		using(WWW www = new WWW(url)){
			Debug.Log("WWWアクセス開始（GET） : " + url);
			//ロード完了まで待機
			yield return www;

			//タイムアウトしていたら、終了
			if (_isTimeOut) {
				// Update has already reported the timeout through _onError, so this response is
				// dropped.
				yield break;
			}
			// Stops the polling in Update now that a response has arrived.
			_isCheckTimeOut = false;

			string results = www.text;
				// For GET, a transport error is reported as null, the generic 900000 error.
				if (www.error != null){
					Debug.Log("ERROR : " + www.error + " url : " + url);
					if(_onError != null){
						_onError(null);
					}
				}else{
					//成功処理呼び出し
					if(results != string.Empty){
						_onSuccess(results);
					}else{
						_onError(results);
					}
				}
		}
	}
	#endregion

	#region POST
	public  void post(string url, Dictionary<object, object> postParams){

		if (url.Contains ("http")) {
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				Debug.Log ("インターネットに接続できません : " + url);
				if (_onError != null) {
					_onError(null);
				}
				return;
			}
		}
		//接続タイムアウト判定開始
		startCheckTimeOut ();

		WWWForm form = new WWWForm ();
		foreach (KeyValuePair<object, object> pair in postParams) {
			// int values are sent as their ToString text. Any other value is cast to string, so a
			// non-string value throws. Keys must be strings, and a null value fails at GetType.
			if (pair.Value.GetType () == typeof(int)) {
				Debug.Log ("Key : " + pair.Key + " / Value : " + pair.Value);
				string value = pair.Value.ToString();
				form.AddField ((string)pair.Key, value);

			} else {
				Debug.Log ("Key : " + pair.Key + " / Value : " + pair.Value);
				string value = (string)pair.Value;
				form.AddField ((string)pair.Key, value);
			}
		}

		StartCoroutine(startPost(url, form));
	}

	private IEnumerator startPost(string url, WWWForm form){
		using(WWW www = new WWW(url, form)){
			Debug.Log("WWWアクセス開始（POST） : " + url);
			yield return www;

			//タイムアウトしていたら、終了
			if (_isTimeOut) {
				yield break;
			}

			_isCheckTimeOut = false;

			string results = www.text;

			Debug.Log (url + ": " + results);
			if(www.error != null){
				Debug.LogWarning ("ERROR : " + www.error + " url: " + url);
				// Errors whose message contains "500" reach the caller as the synthesized
				// null-path error. Other errors pass the body on to be parsed as JSON.
				if (www.error.IndexOf ("500") > -1) {
					//サーバーエラーが返ってきた場合
					if(_onError != null){
						_onError(null);
					}
				}else{
					_onError(results);
				}

			}else{
				//成功処理呼び出し
				if(results != string.Empty){
					_onSuccess(results);
				}else{
					_onError(results);
				}
			}
		}
	}
	#endregion

	private void endAccess(){
		// Destroying the GameObject also ends this instance's coroutine and its Update polling.
		Destroy(this.gameObject);
	}

	/// <summary>
	/// ゲームマネージャー変数を更新
	/// </summary>
	/// <param name="core">戻り値core</param>
	/// <param name="url">任意</param>
	static private void updateGameManagerVariable(JsonDeserialization.Core core, string url){

		// A null core leaves all shared values untouched.
		if (core == null) {
			return;
		}

		GameManager gameManager = GameManager.gameManager;
		TitleBackgroundManager.host = core.resource_root_url;
		TitleBackgroundManager.file = core.background_resource;
		gameManager.titleBackGroundFileName = core.background_resource;

		//PC版検索キー設定
		if (string.IsNullOrEmpty (core.pc_public_search_key) == false) {
			gameManager.pcPublicSearchKey = core.pc_public_search_key;
		}

		//ユーザー情報のデバイストークン設定の時は処理終了
		if (url.Contains ("user/update_device_token")) {
			return;
		}

		gameManager.resourceJsonVersion = core.resource_json_version;
		GameManager.assetBundleHost = core.resource_root_url;

		Debug.Log ("アセットバンドルホスト更新 : " + core.resource_root_url);
	}

	/// <summary>
	/// 接続状況のタイムアウト判定開始.30秒経っても通信終了しない場合タイムアウトとみなす。
	/// </summary>
	void startCheckTimeOut(){
		// Resets all timing state for each new request.
		_startTime = System.DateTime.Now;
		_deltaTime = 0f;
		_isTimeOut = false;
		_isCheckTimeOut = true;
	}

	void Update(){
		if (_isCheckTimeOut) {
			//接続経過時間をチェック
			_deltaTime = (float)(System.DateTime.Now - _startTime).TotalMilliseconds;
			Debug.Log ("接続経過時間 : " + _deltaTime + "ms");
			// _deltaTime is in milliseconds, so TIMEOUT_TIME is compared in that unit.
			if (_deltaTime > GameDefine.TIMEOUT_TIME) {
				_isTimeOut = true;
				if (_onError != null) {
					_onError (null);
				}
			}
		}
	}
}
