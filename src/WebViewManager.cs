/*
 * Opens a native web view over a given canvas and tears it down in timed steps. Each create makes
 * a new manager GameObject, and open creates a separate WebViewObject GameObject, sets margins
 * scaled to the canvas, and loads the URL. close blanks and hides the page, destroys the web view
 * 0.1 seconds later, and after another 0.1 seconds runs the callback and destroys the manager
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class WebViewManager : MonoBehaviour {

    private WebViewObject _webViewObject;
    private Canvas _canvas;
    private UnityAction _onClose;

    public static WebViewManager create() {
    
        WebViewManager newWebViewMamager = new GameObject("WebViewManager").AddComponent<WebViewManager>();

        return newWebViewMamager;
    }

    /// <summary>
    /// open must run before setViewMargins or close, because it sets both _canvas and
    /// _webViewObject.
    /// </summary>
    public void open(Canvas canvas, string url, string title) {
        
        _canvas = canvas;
        // webView
        _webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
        _webViewObject.Init(
            cb: (msg) => {
            },
            enableWKWebView: false);
        // The margins pass through setViewMargins, so they are scaled and shifted for canvases
        // that differ from the reference resolution.
        setViewMargins(0, 74, 0, 120);
        _webViewObject.LoadURL(url);
        _webViewObject.SetVisibility(true);
    }

    /// <summary>
    /// 캔버스 해상도가 640 x 1136 이 아닌 경우 margin 값을 계산해준다.
    /// </summary>
    /// <param name="left">Left.</param>
    /// <param name="top">Top.</param>
    /// <param name="right">Right.</param>
    /// <param name="bottom">Bottom.</param>
    public void setViewMargins(int left, int top, int right, int bottom){

        RectTransform rt = _canvas.GetComponent<RectTransform>();
        float offset_px_X = (rt.sizeDelta.x-GameDefine.PREFERENCE_RESOLUTION_WIDTH)/2f;
        float offset_px_Y = (rt.sizeDelta.y-GameDefine.PREFERENCE_RESOLUTION_HEIGHT)/2f;

        var offset_left = (int)((offset_px_X+left) * GameDefine.scaleFactor);
        var offset_top = (int)((offset_px_Y+top)* GameDefine.scaleFactor);
        var offset_right = (int)((offset_px_X+right) * GameDefine.scaleFactor);
        var offset_bottom = (int)((offset_px_Y+bottom)* GameDefine.scaleFactor);

        _webViewObject.SetMargins(offset_left,offset_top,offset_right,offset_bottom);
    }

    public void close(UnityAction onClose) {


        // Ignores the call when nothing is open or a close is already pending. After startClose
        // runs, the null _webViewObject blocks repeats until the manager is destroyed.
        if (_webViewObject == null || IsInvoking("startClose")) {
            return;
        }
        
        _onClose = onClose;
        
        // The blank page is loaded and the view hidden first, so the old content is off screen
        // while destruction is delayed.
        _webViewObject.LoadURL("about:blank");
        _webViewObject.SetVisibility(false);
        Invoke("startClose", 0.1f);
    }

    private void startClose()
    {
        // Destroys the web view's own "WebViewObject" GameObject with it.
        Destroy(_webViewObject.gameObject);
        _webViewObject = null;

        Invoke("completeClose", 0.1f);
    }

    private void completeClose(){

        if (_onClose != null) {
            _onClose();
        }

        // The manager destroys itself, so a new one must come from create for the next page.
        Destroy(gameObject);
    }
}
