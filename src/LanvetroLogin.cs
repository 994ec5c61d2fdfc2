/*
 * The three requests chain through their success handlers, each on its own ApiAccessor, so login
 * is the only entry point and the callbacks it stores serve every step. Any failed request or
 * unparseable reply ends in onError, and closing the web view by hand ends in onCancel. Only a
 * completed profile read reaches onDone with the user id, after the display name is written to
 * GameManager. Calling login again replaces the stored callbacks used by any chain still running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
/// <summary>
/// Runs a three-step lanvetro sign-in: fetch a server_state, open a web view for the authorization
/// code, then trade the code for an access token and read the player's id and name.
/// </summary>
public class LanvetroLogin : MonoBehaviour
{
    /// <summary>
    /// JsonUtility fills fields by matching their names to the JSON keys, so these names must stay
    /// as the server spells them; one class serves both token replies.
    /// </summary>
    [System.Serializable]
    private class Result
    {
        public string server_state = string.Empty;
        public string state = string.Empty;
        public string refresh_token = string.Empty;
        public string access_token = string.Empty;
        public string token_type = string.Empty;
        public int expires_in = 0;
        public string scope = string.Empty;
        public string id_token = string.Empty;
        public string error = string.Empty;
    }
    /// <summary>
    /// Set by login and read by every later step, so each handler checks for null before calling.
    /// </summary>
    private UnityAction<string> _onDone;
    private UnityAction _onCancel;
    private UnityAction _onError;
	public static LanvetroLogin create()
	{
		GameObject go = new GameObject("LanvetroLogin");
		LanvetroLogin component = go.AddComponent<LanvetroLogin>();
		return component;
	}
    public void login(UnityAction<string> onDone, UnityAction onCancel, UnityAction onError)
    {
        _onDone = onDone;
        _onCancel = onCancel;
        _onError = onError;
		// The first request asks only for a server_state, sending the client id with the grant
		// type server_state.
		Dictionary<object,object> postParams = new Dictionary<object, object>();
		postParams.Add("grant_type", "server_state");
		postParams.Add("client_id", "YOUR_LANVETRO_CLIENT_ID");
		var api = ApiAccessor.create();
		api.onSuccess = (json) => {
			Debug.Log(json);
			Result result = new Result();
			try{
				result = JsonUtility.FromJson<Result>(json);
			}catch(Exception e){
				Debug.Log("Json error : " + e.Message);
                if (_onError != null)
                    _onError();
				return;
			}
            Debug.Log("lanvetro: server_state: " + result.server_state);
            // Both state and server_state from this reply are carried into the authorization URL.
            requestAuthorizationCode(result.state, result.server_state);
		};
		api.onError = (error) => {
            if (_onError != null)
                _onError();
		};
        api.post("https://secure.lanvetro-platform.com/2/token", postParams);
	}
    private void requestAuthorizationCode(string state, string server_state)
    {
        // The display value follows the platform: iPhone gives ios, Android gives smartphone, and
        // any other platform, the editor included, gives pc.
        string display = string.Empty;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            display = "ios";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            display = "smartphone";
        }
        else
        {
            display = "pc";
        }
        string url = "https://lanvetro.jp/connect_authorize.pl?"
                    + "client_id=" + "YOUR_LANVETRO_CLIENT_ID"
                    + "&response_type=code"
                    + "&scope=r_profile%20mixi_apps2"
                    + "&display=" + display;
        url += "&server_state=" + server_state;
        url += "&state=" + state;
        Debug.Log("lanvetro: Authorization Code をリクエスト : " + url);
		NewWebView webView = NewWebView.create();
		// Closing the web view by hand counts as a cancel; a successful code path replaces this
		// handler with one that only disposes the view, so it does not also report a cancel.
		webView.onCompleteClose.addEvent(()=>{
			webView.dispose();
            if (_onCancel != null)
                _onCancel();
		});
		// The first callback receives strings from the page. Any string containing load, unload
		// included, is a page event and is skipped, and anything else is taken as the
		// authorization code.
		webView.loadUrl(url, (code) => {
            if (code.Contains("load"))
                return;
            if (code.Contains("unload"))
                return;
            Debug.Log("lanvetro: Authorization Code : " + code);
			if(webView != null){
				webView.onCompleteClose.removeAllActions();
				webView.onCompleteClose.addEvent(webView.dispose);
				webView.close();
			}
			// The server_state from the first request must accompany the code in the token
			// exchange.
			requestToken(code, server_state);
        },(page_url)=>{
			Debug.Log("lanvetro: page_url : " + page_url);
			// The web view is opened only for pages whose URL lacks code=, so the redirect that
			// carries the code is never shown.
			if(page_url.IndexOf("code=") < 0){
				webView.open();
			}
		});
    }
    private void requestToken(string code, string server_state)
    {
        Debug.Log("lanvetro: トークンリクエスト開始");
		// This exchange adds the client secret and the grant type authorization_code; on success
		// only access_token is passed on.
		Dictionary<object,object> postParams = new Dictionary<object, object>{
			{"grant_type", "authorization_code"},
			{"client_id", "YOUR_LANVETRO_CLIENT_ID"},
			{"client_secret", "YOUR_LANVETRO_CLIENT_SECRET"},
			{"code", code},
			{"server_state", server_state}
		};
		string url = "https://secure.lanvetro-platform.com/2/token";
		var api = ApiAccessor.create();
		api.onSuccess = (json) => {
			Result result = null;
			try{
				result = JsonUtility.FromJson<Result>(json);
			}catch(Exception e){
				Debug.Log("Json error : " + e.Message);
                if (_onError != null)
                    _onError();
				return;
			}
            requestUserID(result.access_token);
		};
		api.onError = (json) => {
            if (_onError != null)
                _onError();
            Debug.Log("lanvetro: ERROR" + json);
		};
        api.post(url, postParams);
    }
    private void requestUserID(string token)
    {
        // The access token goes in the query string, and fields=hasApp is appended as an extra
        // parameter.
        var url = "https://api.lanvetro-platform.com/2/people/@me/@self?access_token=" + token + "&fields=hasApp";
        var api = ApiAccessor.create();
        api.onSuccess = (json) => {
            Debug.Log(json);
            // A reply that does not parse and each of the three checks below end in onError, so
            // onDone only ever receives a non-empty id.
            LanvetroUserEntery lanvetro = null;
            try{
                lanvetro = JsonUtility.FromJson<LanvetroUserEntery>(json);
            }catch(Exception e){
                Debug.Log("Json error : " + e.Message);
            }
            if (lanvetro == null)
            {
                if (_onError != null)
                    _onError();
                return;
            }
            if (lanvetro.entry == null) {
                if (_onError != null)
                    _onError();
                return;
            }
            if (string.IsNullOrEmpty(lanvetro.entry.id))
            {
                if (_onError != null)
                    _onError();
                return;
            }
            // The display name is stored on GameManager before onDone runs, so onDone handlers can
            // read it; it may be empty, because only id is checked.
            GameManager.gameManager.userName = lanvetro.entry.displayName;
            if (_onDone != null)
                _onDone(lanvetro.entry.id);
        };
        api.onError = (json) => {
            if (_onError != null)
                _onError();
        };
        api.get(url);

    }
	/// <summary>
	/// Mirrors the profile reply, whose data sits under an entry object.
	/// </summary>
	[Serializable]
	private class LanvetroUserEntery
	{
		public LanvetroUser entry;
	}
	[Serializable]
	private class LanvetroUser
	{
		public string id = string.Empty;
		public string hasApp = string.Empty;
		public string displayName = string.Empty;
	}
}
