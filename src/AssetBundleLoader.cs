/*
 * Loads a Unity asset bundle, either remotely through the version cache or from a local path, and
 * hands back every asset it contains. loadAssets chooses the host and appends the version query
 * for http URLs. For remote URLs it checks reachability first, then starts startLoad; other URLs
 * go to startLoadFromLoacal. Both coroutines load all assets through loadAllAssets and pass them
 * to onComplete. They then unload the bundle while keeping the loaded objects and destroy their
 * own GameObject. If the network is unreachable, a modal offers a retry that repeats the load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// アセットバンドル系リソースをダウンロードするUnityオブジェクト。
/// ダウンロード完了後は自動的にPassが削除されます
/// 一度読んだリソースはキャッシュされる様になっているので、同じアセットを何度も呼び出しても
/// 初回にキャッシュされたアセットが返されます。
/// ただしバージョンを変えれば通常通りのロードが走りますのでご注意を
/// </summary>
#pragma warning disable 0618
public class AssetBundleLoader : MonoBehaviour {

	private static string _assetBundleHost;
	public static string assetBundleHost {
		get { return _assetBundleHost; }
		set { _assetBundleHost = value; }
	}

	private float _progress;
	private string _url;
	/// <summary>
	/// Obtained from ResourcesManager for each file, and used both as the cache version and as the
	/// query string.
	/// </summary>
	private int _version;

	private UnityAction<Object[]> _onComplete;
	private UnityAction<float> _onLoad;
	private UnityAction _onError;

	/// <summary>
	/// AssetBundleManagerを生成
	/// </summary>
	public static AssetBundleLoader create(){
		AssetBundleLoader assetBundleManager = new GameObject("AssetBundleManager").AddComponent<AssetBundleLoader>();
		return assetBundleManager;
	}

	/// <summary>
	/// アセットバンドルロード開始
	/// </summary>
	/// <param name="file">内包するアセットのファイル名</param>
	/// <param name="onComplete">準備完了時に呼ばれる処理。第1引数にアセット配列を渡します</param>
	/// <param name="onLoad">ロード中に呼ばれる処理。第1引数に0～1で進行度が渡されます</param>
	/// <param name="onError">エラー時に呼ばれる処理</param>
	public void loadAssets(string file, UnityAction<Object[]> onComplete, UnityAction<float> onLoad, UnityAction onError, bool islocal = false){
		if (islocal) {
			_url = GameDefine.getDefaultBundleHost () + file;
		} else {
			_url = GameManager.assetBundleHost + file;
		}

		// Guest logins always use the default host, overriding islocal and the GameManager host.
		if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST) {
			_url = GameDefine.getDefaultBundleHost () + file;
		}
		_version = ResourcesManager.getAssetBundleVersion (file);

		_onComplete = onComplete;
		_onLoad = onLoad;
		_onError = onError;

		if (_url.Contains ("http")) {
			// File "a" with version 3 becomes host + "a?3". Local paths are left without a query.
			_url = _url + "?" + _version.ToString ();
		}

		Debug.Log ("Load asset bundle : " + _url + " ( version : " + _version + " )");
		if (_url.IndexOf ("http") >= 0) {
			if (checkInternetReachable ()) {
				StartCoroutine (startLoad ());
			} else {
				showInternetNotReachableModal (() => {
					// The retry calls loadAssets again with the same arguments, so the URL and
					// version are recomputed.
					loadAssets (file, onComplete, onLoad, onError, islocal);
				});
			}
		} else {
			StartCoroutine (startLoadFromLoacal ());
		}
	}

	/// <summary>
	/// 読み込み開始
	/// </summary>
	IEnumerator startLoad(){
		//キャッシュのロード終了まで待機
		while(!Caching.ready){
			yield return null;
		}	

		//進行度を初期化
		_progress = 0.0f;

		// Sampled before the download starts. Cached loads send no progress to onLoad and only
		// log.
		bool isCached = Caching.IsVersionCached(_url, _version);
		using (WWW www = WWW.LoadFromCacheOrDownload(_url, _version)){
			//ロード終了まで待機
			while(!www.isDone){
				//エラーチェック
				if (checkInternetReachable () == false) {
					// When the connection drops mid-download, this run ends at yield break. The
					// modal's retry then starts startLoad again with the same _url and _version.
					StopCoroutine (startLoad ());
					showInternetNotReachableModal (() => {
						StartCoroutine (startLoad ());
					});
					yield break;
				}

				_progress = www.progress;
				if (isCached == false) {
					//進行度を通知
					if (_onLoad != null) {
						_onLoad (_progress);
					}
				} else {
					Debug.Log ("Load From Cache : " + _url);
				}
				yield return null;
			}

			//ロードエラーチェック
			if (www.error != null) {
				Debug.Log("アセットバンドル取得エラー : "  + _url + " ( " + www.error + " ) ");
				if(_onError != null){
					_onError();
				}
				endLoad();
				yield break;
			}

			//ロードしたAssetBundle
			AssetBundle bundle = www.assetBundle;
			if(bundle == null){
				Debug.Log("アセットバンドル取得エラー : " + _url);
				if(_onError != null){
					_onError();
				}
				endLoad();
				yield break;
			}

			//バンドルの内包アセットを全て取得
			Debug.Log("アセットバンドル取得 : " + _url);
			// loadAllAssets yields the array as its last value, so Current holds it once the
			// nested coroutine finishes.
			IEnumerator coroutine = loadAllAssets(bundle);
			yield return StartCoroutine (coroutine);
			Object[] objects = (Object[])coroutine.Current;
			if(_onComplete != null){
				// Progress 1 is reported only for non-cached loads, just before onComplete.
				if (isCached == false && _onLoad != null) {
					_progress = 1;
					_onLoad(_progress);
				}
				_onComplete(objects);
			}
			endLoad();

			if(bundle != null){
				// Unload(false) frees the bundle but keeps the objects already handed to
				// onComplete. Destroy runs at the end of the frame, so this line still executes
				// after endLoad.
				bundle.Unload(false);
			}

		}
	}

	/// <summary>
	/// ローカルからアセットバンドル読み込み開始
	/// </summary>
	IEnumerator startLoadFromLoacal(){

		//進行度を初期化
		_progress = 0.0f;

		// The local path has no reachability check, no cache and no onLoad progress.
		using (WWW www = new WWW(_url)){
			//ロード終了まで待機
			while(www.isDone == false){
				_progress = www.progress;
				yield return null;
			}

			//ロードエラーチェック
			if (www.error != null) {
				Debug.Log ("Connection Error: " + _url);
				if (_onError != null) {
					_onError ();
				}
				endLoad();
				yield break;

			}

			//ロードしたAssetBundle
			AssetBundle bundle = www.assetBundle;
			if(bundle == null){
				Debug.Log ("Bundle is null : " + _url);
				if(_onError != null){
					_onError();
				}
				endLoad();
				yield break;
			}

			//バンドルの内包アセットを全て取得
			IEnumerator coroutine = loadAllAssets(bundle);
			yield return StartCoroutine (coroutine);
			Object[] objects = (Object[])coroutine.Current;
			if(_onComplete != null){
				_onComplete(objects);
			}
			bundle.Unload(false);
			endLoad();
			yield break;
		}
	}

	private void endLoad(){
		Destroy(this.gameObject);
	}

	/// <summary>
	/// 所定のアセットを読み込む
	/// </summary>
	/// <param name="bundle">バンドル</param>
	/// <param name="assetName">アセット名</param>
	IEnumerator loadAsset(AssetBundle bundle, string assetName){

		Object obj = null;
		Debug.Log ("Start Load Asset : " + assetName);

		if (assetName == string.Empty) {
			obj = bundle.mainAsset;
		}
		else {
			AssetBundleRequest request = bundle.LoadAssetAsync (assetName);

			//ロード終了まで待機
			while (!request.isDone) {
				yield return null;
			}

			yield return new WaitForEndOfFrame ();

			obj = request.asset;
		}

		Debug.Log ("Complete Load Asset : " + assetName);
		Debug.Log (obj);

		yield return obj;
	}

	/// <summary>
	/// 全アセットを読み込む
	/// </summary>
	/// <param name="bundle">読み込むバンドル</param>
	IEnumerator loadAllAssets(AssetBundle bundle){

		Object[] objects = null;
		if (bundle == null) {
			// A null bundle yields nothing, leaving Current null.
			yield break;
		}
		Debug.Log ("Start Load All Assets");
		objects = bundle.LoadAllAssets ();			
		Debug.Log ("Complete load assets");
		yield return objects;
	}

	private bool checkInternetReachable(){
		//アセットバンドルダウンロード開始前に再度通信可能かチェック
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.Log ("インターネットに接続できません : " + _url);
			return false;
		}
		return true;
	}

	/// <summary>
	/// 任意の再実行処理を持つモーダル表示
	/// </summary>
	/// <param name="retryAction">再実行処理</param>
	private void showInternetNotReachableModal(UnityAction retryAction){
		// Shows the retry message with status ERROR_INTERNET_NOT_REACHABLE. The modal's retry
		// button runs retryAction.
		JsonDeserialization.Error errors = new JsonDeserialization.Error ();
		errors.messages = new List<string> (){ GameTextsAssetManager.getText("error_modal_message_unexpected_retry") };
		ErrorModalManager.show (errors, GameDefine.ERROR_INTERNET_NOT_REACHABLE, () => {
			retryAction.Invoke();
			return;
		}, ErrorModalManager.ErrorType.UNEXPECTED_WITH_RETRY);
	}
}
