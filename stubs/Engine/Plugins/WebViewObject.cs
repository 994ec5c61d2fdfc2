// Stand-in for the WebViewObject plug-in (a native web view): it keeps the url, margins, visibility and
// scripts it is given and shows nothing. LoadURL stands for a page that has loaded: the scripts of the page
// before are gone and the page-loaded callback runs. CallFromJS is where the native side hands a page's message in.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);
    Callback onJS, onLoaded;

    public string url { get; private set; }
    public bool visibility { get; private set; }
    public int[] margins { get; private set; }
    public readonly List<string> scripts = new List<string>();

    public void Init(Callback cb = null, bool transparent = false, string ua = "", Callback err = null, Callback ld = null, bool enableWKWebView = false)
    {
        onJS = cb;
        onLoaded = ld;
    }
    public void LoadURL(string url)
    {
        this.url = url;
        scripts.Clear();
        if (onLoaded != null) onLoaded(url);
    }
    public void EvaluateJS(string js) { scripts.Add(js); }
    public void SetMargins(int left, int top, int right, int bottom) { margins = new int[] { left, top, right, bottom }; }
    public void SetVisibility(bool v) { visibility = v; }
    public void CallFromJS(string message) { if (onJS != null) onJS(message); }
}
