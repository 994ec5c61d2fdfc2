// Stand-in for the Unity engine's WWW, WWWForm and Caching: real HTTP through HttpClient (GET, and POST
// as a url-encoded form); a file:// url reads the file (or the bundle folder) it names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly string _url;
        volatile bool _done;
        byte[] _bytes = new byte[0];
        string _error;
        string _localPath;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            _url = url;
            if (url.StartsWith("file://"))
            {
                _localPath = localPath(url);
                if (File.Exists(_localPath)) _bytes = File.ReadAllBytes(_localPath);
                else if (!Directory.Exists(_localPath)) _error = "Couldn't open file " + _localPath;
                _done = true;
                return;
            }
            Task.Run(() => fetch(url, form));
        }

        static string localPath(string url)
        {
            string path = Uri.UnescapeDataString(url.Substring("file://".Length));
            int q = path.IndexOf('?');
            return q >= 0 ? path.Substring(0, q) : path;
        }

        async Task fetch(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null
                    ? await client.GetAsync(url)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                _bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                _error = "Cannot connect to destination host (" + e.Message + ")";
            }
            _done = true;
        }

        /// <summary>Loads the same way as new WWW(url); nothing is cached.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public string url { get { return _url; } }
        public bool isDone { get { return _done; } }
        public float progress { get { return _done ? 1f : 0f; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
        public string text { get { return _done ? new TextAsset("", _bytes).text : string.Empty; } }
        public Texture2D texture { get { return Texture2D.fromImage(Path.GetFileNameWithoutExtension(_url), bytes); } }
        public AssetBundle assetBundle
        {
            get
            {
                if (!_done || _error != null) return null;
                if (_localPath != null) return AssetBundle.fromPath(_localPath);
                return AssetBundle.fromBytes(Path.GetFileNameWithoutExtension(new Uri(_url).AbsolutePath), _bytes);
            }
        }
        public override bool keepWaiting { get { return !_done; } }
        public void Dispose() { }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        /// <summary>
        /// Always false, even after a download, since nothing is cached here, unlike Unity, which
        /// reports a version once it is stored.
        /// </summary>
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool CleanCache() { return true; }
    }
}
