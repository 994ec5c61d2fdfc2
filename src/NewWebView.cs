/*
 * Provides a single slide-in web view panel built from the "Prefabs/UI/NewWebViewCanvas" prefab.
 * create returns the one shared instance and makes it on the first call, and init wires the header
 * and footer close buttons and the native WebViewObject. loadUrl stores the message and load
 * callbacks before loading a page. open slides the UI into place and shows the native view only
 * after the tween finishes. close hides the native view at once, slides the UI down, and then runs
 * every action registered in onCompleteClose. dispose destroys everything and clears the shared
 * instance so a later create builds a fresh one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

public class NewWebView : MonoBehaviour {

    /// <summary>
    /// The shared instance. It is set by create and cleared only by dispose.
    /// </summary>
    public static NewWebView _instance = null;

	/// <summary>
	/// Reference heights for the header and footer bars. They are multiplied by
	/// GameDefine.scaleFactor for the native margins; for example, a scaleFactor of 1.5 gives a top
	/// of 150 and a bottom of 180, with the fractional part truncated by the int cast.
	/// </summary>
	private const int _headerHeight = 100;
	private const int _footerHeight = 120;

	private Canvas _canvas;
	private WebViewObject _webViewObject;
	private GameObject _uiObject;
	private Button _headerCloseBtn;
	private Button _footerCloseBtn;
	private UnityAction<string> _onCall;
	private UnityAction<string> _onLoad;
    /// <summary>
    /// Guards open and close so that repeated calls do not restart the tween or fire the close
    /// actions twice.
    /// </summary>
    private bool _isShow;

    /// <summary>
    /// Holds the callbacks run after the close animation finishes. Actions are not cleared after
    /// they run, so they fire on every close until removeAllActions is called.
    /// </summary>
    public class onCompleteCloseActions {
    
        private List<UnityAction> _actions;
    
        public void addEvent(UnityAction action){
        
            if (_actions==null) {
                _actions = new List<UnityAction>();
            }

            _actions.Add(action);
        }

        /// <summary>
        /// Setting the list to null is enough; addEvent recreates it on the next registration.
        /// </summary>
        public void removeAllActions(){
            _actions = null;
        }

        public void executeActions(){
        
            if (_actions==null) {
                return;
            }
        
            foreach (var action in _actions) {
                if (action != null) {
                    action();
                }
            }
        }

    }

    private onCompleteCloseActions _onCompleteClose = new onCompleteCloseActions();
    
    public onCompleteCloseActions onCompleteClose {
        get{ return _onCompleteClose; }
    }

    /// <summary>
    /// A second call returns the existing instance without running init again.
    /// </summary>
    public static NewWebView create() {

        if (_instance != null) {
            return _instance;
        }

        var prefab = Resources.Load("Prefabs/UI/NewWebViewCanvas");
        var newWebView = ((GameObject)Instantiate(prefab)).GetComponent<NewWebView>();
        newWebView.init();

        _instance = newWebView;

        return newWebView;
    }

    public void init(){
    
        _canvas = gameObject.GetComponent<Canvas>();
        var canvasTransform = _canvas.transform;

        _uiObject = transform.FindChild("UI").gameObject;
		_headerCloseBtn = canvasTransform.FindChild("UI/Header/CloseButton").GetComponent<Button>();
		_headerCloseBtn.onClick.AddListener(() => {
		
			this.close();
		});
		_footerCloseBtn = canvasTransform.FindChild("UI/Footer/CloseButton").GetComponent<Button>();
		_footerCloseBtn.onClick.AddListener(() => {

			this.close();
		});
        
        // webView
        _webViewObject = gameObject.AddComponent<WebViewObject>();
        // Every message from the page reaches _onCall first. Any message containing "load"
        // anywhere also goes to _onLoad with the "load : " prefix removed.
        _webViewObject.Init(
            cb: (msg) => {
                Debug.Log("msg : " + msg);
                
                if (_onCall != null) {
					_onCall(msg);
                }
                
                if (msg.IndexOf("load") > -1) {
                    if (_onLoad != null) {
						_onLoad(msg.Replace("load : ", string.Empty));
                    }
                }
            },
            ld: (url) => {
                // Scripts belong to the page they run in, so both run again in each page once it
                // has loaded. The first defines window.Unity.call, which sends a message by briefly
                // adding an iframe with a "unity:" src; the second uses it.
                _webViewObject.EvaluateJS(
@"
    window.Unity = {
       call:function(msg) {
           var iframe = document.createElement('IFRAME');
           iframe.setAttribute('src', 'unity:' + msg);
           document.documentElement.appendChild(iframe);
           iframe.parentNode.removeChild(iframe);
           iframe = null;
       }
    };");

                // Reports the page's query string, e.g. "?id=3" arrives at _onLoad as "?id=3".
                _webViewObject.EvaluateJS(
                    @"var url = window.location.search;
    Unity.call('load : ' + url );");
            },
            enableWKWebView: false);

        // The native view sits over the screen, so the margins keep it clear of the header and
        // footer buttons.
        _webViewObject.SetMargins(0, (int)(_headerHeight * GameDefine.scaleFactor), 0, (int)(_footerHeight * GameDefine.scaleFactor));
    }

	/// <summary>
	/// The callbacks are replaced on each call, so only the latest caller gets page messages.
	/// </summary>
	public void loadUrl(string url, UnityAction<string> onCall, UnityAction<string> onLoad){
        
		_onCall = onCall;
		_onLoad = onLoad;
        _webViewObject.LoadURL(url);
    }

	public void open() {
        
        if (_isShow) {
            return;
        }

        _isShow = true;

        // iTween calls the method named in "oncomplete" on "oncompletetarget" by name. Renaming
        // completeOpen or completeClose stops these callbacks without any compile error.
        iTween.MoveTo(_uiObject, iTween.Hash(
			"position", Vector3.zero,
            "islocal", true,
            "time", 0.5f,
            "oncompletetarget", gameObject,
			"oncomplete", "completeOpen"));
    }

    private void completeOpen() {
        _webViewObject.SetVisibility(true);
    }

    public void close() {

        if (!_isShow) {
            return;
        }

        _isShow = false;

        // The native view is hidden before the slide so it does not stay drawn over the moving UI.
        _webViewObject.SetVisibility(false);

        // Moves the panel down by one full reference height, which takes it off the bottom of the
        // screen.
        iTween.MoveTo(_uiObject, iTween.Hash(
			"position", new Vector3(0, -GameDefine.PREFERENCE_RESOLUTION_HEIGHT, 0),
			"islocal", true,
			"time", 0.5f,
			"oncompletetarget", gameObject,
            "oncomplete", "completeClose"));    
    }

    private void completeClose(){
        if (_onCompleteClose!= null) {
            _onCompleteClose.executeActions();
        }
    }

    public void dispose() {
        // The WebViewObject was added to this same GameObject in init, so this destroys the whole
        // panel too.
        Destroy(_webViewObject.gameObject);
        _webViewObject = null;

        Destroy(gameObject);
        _instance = null;
    }
}
