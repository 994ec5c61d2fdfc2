/*
 * Shows a server-supplied banner image on this object's Image and makes it clickable. Awake adds a
 * Button and finds the Canvas. Start posts "master/banners" with the login type; on success it
 * stores the list, wires the click for the first banner and loads that banner's image. setBanner
 * reloads the image only when no sprite is set yet. Only index 0 is ever used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SaveData;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class BannerManager : MonoBehaviour {

	private Button _button;
	private Image _image;
	private Canvas _canvas;
	private List<JsonDeserialization.Banner> _banners;

	void Awake(){
		_button = this.gameObject.AddComponent<Button> ();
		// The Image must already be on this GameObject; only the Button is added here.
		_image = this.gameObject.GetComponent<Image> ();
		_canvas = GameObject.Find ("Canvas").GetComponent<Canvas> ();
	}

	// Use this for initialization
	void Start () {

		// バナー取得
		Dictionary<object, object> requestParams = new Dictionary<object, object>();
		// The type is 0 for iOS and Android, 1 for guest, and 2 for LANVETRO_PC. Only LANVETRO_PC sends
		// api_code.
		int type = 0;	// ios ,android
		if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST) {
			type = 1;
		}else if(GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.LANVETRO_PC){
			type = 2;
			requestParams.Add ("api_code", GameManager.gameManager.apiCode);
		}
		requestParams.Add ("type", type);
		// No loading indicator is shown, and errors are ignored, so the banner simply stays empty.
		ApiAccessor.request ("master/banners", requestParams, (results) => {
			_banners = results.success.banners;

			//リンク設定
			setLink(0);

			//バナー設定
			StartCoroutine(setBannerImage(0));


		}, (results) => {
		}, ApiAccessor.TYPE.POST, false);
	}
		
	public void setBanner(){
		//これが相当重いので、必要のない時はさせない様に
		if (_image.sprite == null) {
			StartCoroutine(setBannerImage(0));
		}
	}
	private IEnumerator setBannerImage(int index){
		if (_banners == null) {
			yield break;
		}

		if (_banners.Count < 1) {
			yield break;
		}

		// A tick-based query string makes each load fetch a fresh image. Ticks 638000000000000000
		// give "638000000000000".
		string timeNow = (System.DateTime.Now.Ticks / 1000L).ToString ();

		//バナー画像ロード
		string imgUrl = _banners [index].img_url + "?" + timeNow;
		Debug.Log ("バナー画像URL : " + imgUrl);
		using(WWW www = new WWW(imgUrl)){
			yield return www;

			if (www.error != null) {
				Debug.Log("ERROR : " + www.error);
				yield break;
			}

			Texture2D texture = www.texture;
			if(texture == null){
				yield break;
			}
			// UIを置き替え
			Sprite sprite = Sprite.Create (texture, new Rect(0, 0, GameDefine.BANNER_SIZE_WIDTH, GameDefine.BANNER_SIZE_HEIGHT), Vector2.zero);
			_image.sprite = sprite;
		}
	}

	///リンクをセットし、バナーのボタンを押した時にリンク先へ飛ばす
	private void setLink(int index){
		// Guards against banners not yet loaded or an index past the list.
		if (_banners == null || _banners.Count <= index) {
			return;
		}
		string url = _banners [index].url;
		//リンクが存在しないのならタイトルへ
		if (string.IsNullOrEmpty (url)) {
			// Without a URL, a click sends the player back to the title screen.
			_button.onClick.AddListener (() => {
				BackToTitle backToTitle = BackToTitle.create();
				backToTitle.back();
			});
			return;
		}

		//リンクが存在しているならwebbviewへ
		_button.onClick.AddListener (() => {
			showWebView (url);
		});
	}

	void showWebView(string url){
		// Opens the banner link in a web view over the scene's Canvas.
		WebView.open (url, string.Empty, _canvas, null, null);
	}

}
