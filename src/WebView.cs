/*
 * Subclasses WebViewObject to run a single web view overlay made from the "Prefabs/UI/WebView"
 * prefab. The static open creates the instance on the first call, stretches it over the target
 * canvas, and then, on every call, re-initialises the native view with a fresh message callback
 * and loads the URL with a timestamp query. The static close runs the onClose callback at once and
 * destroys the instance half a second later. The header and footer buttons also lead to close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class WebView : WebViewObject {

    private static WebView _instance;

    private static int _headerHeight = 100;
    private static int _footerHeight = 120;

    private Button _closeBtn;
	private Button _footerCloseBtn;
    private UnityAction _onClose;
    /// <summary>
    /// Assigned in open only when the instance is first created, so later open calls keep the first
    /// caller's onClose.
    /// </summary>
    public UnityAction onClose { get { return _onClose; } set { _onClose = value; } }

	private Canvas _canvas;
	public Canvas canvas { set { _canvas = value; } }

    public static WebView open(string url, string title, Canvas targetCanvas, UnityAction onClose = null, UnityAction<string> onCall = null) {

        if (_instance == null) {
            _instance = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/WebView"))).GetComponent<WebView>();
            _instance.onClose = onClose;
            _instance.init(targetCanvas);
            _instance.canvas = targetCanvas;
		}

		// Runs on every open, so the message callback always belongs to the latest caller.
		_instance.Init(
			cb: (msg) => {
				Debug.Log("Msg : " + msg);
                onCall(msg);
			},
			enableWKWebView: false);

		// webView를 매번 불러오지 않도록 timestamp를 쿼리스트링으로 넘겨준다.
		var timestamp = (DateTime.Now.Ticks / 1000).ToString();
		url = url + "?" + timestamp;


		_instance.setTitleText(title);
        _instance.LoadURL(url);
        _instance.SetMargins(0, (int)(_headerHeight * GameDefine.scaleFactor), 0, (int)(_footerHeight * GameDefine.scaleFactor));
        _instance.SetVisibility(true);

        Debug.Log("WebView Load URL : " + url);

        return _instance;
    }

    /// <summary>
    /// 캔버스 해상도가 640 x 1136 이 아닌 경우 margin 값을 계산해준다.
    /// </summary>
    /// <param name="left">Left.</param>
    /// <param name="top">Top.</param>
    /// <param name="right">Right.</param>
    /// <param name="bottom">Bottom.</param>
    public void setViewMargins(int left, int top, int right, int bottom){
    
		// Depends on _canvas, which open sets through the canvas setter.
		RectTransform rt = _canvas.GetComponent<RectTransform>();
		// Half the extra canvas width or height compared with the reference resolution is added to
		// each side. For example, a canvas 40 units wider than the reference gives offset_px_X =
		// 20, so left = 0 becomes 20 × scaleFactor in native pixels.
		float offset_px_X = (rt.sizeDelta.x-GameDefine.PREFERENCE_RESOLUTION_WIDTH)/2f;
		float offset_px_Y = (rt.sizeDelta.y-GameDefine.PREFERENCE_RESOLUTION_HEIGHT)/2f;

		var offset_left = (int)((offset_px_X+left) * GameDefine.scaleFactor);
		var offset_top = (int)((offset_px_Y+top)* GameDefine.scaleFactor);
		var offset_right = (int)((offset_px_X+right) * GameDefine.scaleFactor);
		var offset_bottom = (int)((offset_px_Y+bottom)* GameDefine.scaleFactor);

		SetMargins(offset_left,offset_top,offset_right,offset_bottom);
    }

    public void hideUI() {
        var trans = this.transform;
        GetComponent<Image>().enabled = false;
        trans.FindChild("Header").gameObject.SetActive(false);
        trans.FindChild("Footer").gameObject.SetActive(false);
    }
 
	private void init(Canvas targetCanvas){

		var t = this.transform;
		// After reparenting, localScale and localPosition are reset so the prefab matches the
		// canvas. SetAsLastSibling draws it above the other children.
		t.SetParent(targetCanvas.transform);
		t.localScale = Vector3.one;
		t.localPosition = Vector3.zero;
        t.SetAsLastSibling();

		var instRes = _instance.GetComponent<RectTransform>();
        // Anchors from 0 to 1 with zero offsets stretch the overlay to fill the whole canvas.
        instRes.anchorMax = Vector2.one;
        instRes.anchorMin = Vector2.zero;
        instRes.offsetMax = Vector2.zero;
        instRes.offsetMin = Vector2.zero;

		_closeBtn = instRes.FindChild("Header/CloseButton").GetComponent<Button>();
		_closeBtn.onClick.AddListener(WebView.close);
		_footerCloseBtn = instRes.FindChild("Footer/CloseButton").GetComponent<Button>();
		_footerCloseBtn.onClick.AddListener(WebView.close);
	}

    private void setTitleText(string title) {
        transform.FindChild("Header/TitleText").GetComponent<Text>().text = title;
    }

    public static void close() {


        if (_instance == null) {
            return;
        }

        if (_instance.onClose != null) {
            _instance.onClose();
        }

        // The onClose callback has already run at this point; the object itself stays alive for
        // another 0.5 seconds.
        _instance.startClose();
    }

    private void startClose() {
        Invoke("destroy", 0.5f);
    }

    private void destroy() {

        // Returns early when an earlier scheduled destroy has already cleared the instance.
        if (_instance == null) {
            return;
        }

        _instance.SetVisibility(false);
        Destroy(_instance.gameObject);
        _instance = null;
    }
}
