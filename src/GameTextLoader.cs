/*
 * Loads a JSON string table and URL table from asset-bundle objects into one of two static tables
 * and serves lookups from them. A small UI component applies a looked-up string to a Text when it
 * starts. setAsset parses the first object when it is a TextAsset. If GameManager.assetBundleHost
 * contains "http", the result becomes the downloaded table; otherwise it becomes the default
 * table. getText and getUrl read the downloaded table when it is set and the default one
 * otherwise, and getText also falls back to the default table for a missing id. Both tables are
 * static and shared by all callers, so setAsset must have stored at least one table before any
 * lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

//ゲーム内文字管理
public class GameTextsAssetManager : MonoBehaviour
{
    //デフォルトの言語文字データ
    private static GameTexts _defaultGameTexts;

    //DLしたアセットバンドルから読み込んだ言語文字データ
    private static GameTexts _gameTexts;

    //初期化が完了したか
    private bool _isInitDone;
    public bool isInitDone
    {
        get
        {
            return _isInitDone;
        }
    }

    //アセット読み込みのエラー文
    private string _error;
    public string error
    {
        get { return _error; }
    }

    //アセットの読み込み発展度
    private float _progress;
    public float progress
    {
        get { return _progress; }
    }





    //アセットバンドルのデータをセットする
    public static bool setAsset(UnityEngine.Object[] objects)
    {
        bool result = false;

        // A null or empty array returns false and leaves both tables as they were.
        if(objects == null || objects.Length == 0)
        {
            Debug.Log("アセットバンドルが無いか中身が空です");
            result = false;
            return result;
        }

        // Only the first element is examined, and only an exact TextAsset type is accepted; any
        // other first element falls through to return false without a log line.
        if(objects[0].GetType() == typeof(TextAsset))
        {
            var textAsset = objects[0] as TextAsset;
            string jsonStr = textAsset.text;
            try
            {
                // A parse exception is caught below and returns false, so neither table is
                // replaced by a failed parse.
                var texts = JsonUtility.FromJson<GameTexts>(jsonStr);
                if (GameManager.assetBundleHost.Contains("http"))
                {
                    _gameTexts = texts;
                }
                else
                {
                    _defaultGameTexts = texts;
                }

                Debug.Log("ストリングテーブル( version : " + texts.version + " )");
                Debug.Log(textAsset.text);

                result = true;
            }
            catch (Exception exception)
            {
                Debug.Log("Json Error : " + exception.Message);
                result = false;
            }
            
        }
        return result;
    }

    //引数のIDに対応したテキストを返す
    public static string getText(string id )
    {
        GameTexts texts;

        //該当IDの言語データを取得
        texts = _gameTexts;
        if(_gameTexts == null)
        {
            texts = _defaultGameTexts;
        }

        // List.Find returns the first item whose id matches exactly (case-sensitive) and null when
        // none matches.
        GameTexts.TextItem textItem = texts.items.Find(item => item.id == id);
        
        if( textItem == null )
        {
            Debug.LogWarning("指定されたIDのテキストが存在しません : " + id);
            // Both branches repeat the search in the default table and differ only in the
            // warnings; version above zero turns them on. If texts already was the default table,
            // the second search looks at the same table and fails again, returning an empty
            // string.
            if (texts.version > 0)
            {
                Debug.LogWarning("デフォルトから探します");
                texts = _defaultGameTexts;

                //デフォルトから検索
                textItem = texts.items.Find(item => item.id == id);
                if (textItem == null)
                {
                    Debug.LogWarning("指定されたIDのテキストがデフォルト内にも存在しません : " + id);
                    return string.Empty;
                }
            }
            else
            {
                texts = _defaultGameTexts;

                //デフォルトから検索
                textItem = texts.items.Find(item => item.id == id);
                if (textItem == null)
                {
                    return string.Empty;
                }
            }
        }

        // Reached only with a matching item, from either the first table searched or the default
        // fallback.
        return textItem.text;
    }

    //引数で指定したURLを返す
    public static string getUrl(string name)
    {
        Debug.Log(_gameTexts);
        // Unlike getText, getUrl does not fall back to the default table when the name is missing
        // from the downloaded one.
        GameTexts texts = _gameTexts;

        if (texts == null)
            texts = _defaultGameTexts;

        GameTexts.UrlInfo urlInfo = texts.url_infos.Find(item => item.name == name);

        // An unknown name and a blank url both give string.Empty, so callers cannot tell them
        // apart.
        if (urlInfo == null) return string.Empty;

        string url= urlInfo.url;

        if (string.IsNullOrEmpty(url)) return string.Empty;

        return url;
    }
}

/// <summary>
/// JSON target for setAsset; the field names version, items and url_infos must match the JSON keys
/// exactly.
/// </summary>
[Serializable]
public class GameTexts
{
    /// <summary>
    /// getText compares this with zero only to decide whether to log warnings while falling back to
    /// the default table.
    /// </summary>
    public int version;

    ///id内容対応テーブル
    public List<TextItem> items = new List<TextItem>();

    /// <summary>
    /// The nested entry classes are Serializable so that the list elements can be filled from the
    /// JSON arrays.
    /// </summary>
    [Serializable]
    public class TextItem
    {
        ///文言ID
        public string id;

        ///関連文字
        public string text;
    }

    [Serializable]
    public class UrlInfo
    {
        /// <summary>
        /// getUrl matches name exactly and returns url, or an empty string when url is blank.
        /// </summary>
        public string name = string.Empty;
        public string url = string.Empty;
    }

    ///ゲーム内URLを取得するための情報
    public List<UrlInfo> url_infos = new List<UrlInfo>();
}

///
///割り当てたスクリプトが付属しているオブジェクトに紐ずけられたTextの
///文字列を「_id」で指定された文に変更する
///
public class TextSetter : MonoBehaviour
{
    //紐ずける文言データのID
    [SerializeField]
    private string _id = string.Empty;

    /// <summary>
    /// Start runs once, so the Text shows whichever table was loaded at that moment; later loads do
    /// not update it.
    /// </summary>
    private void Start()
    {
        setText();
    }

    private void setText()
    {
        // The Text must be on the same GameObject; without one nothing changes.
        Text text = transform.GetComponent<Text>();
        if (text == null)
            return;

        string strText = GameTextsAssetManager.getText(_id);
        // An empty or missing id keeps the text already authored on the Text, so it acts as a
        // fallback.
        if (strText == string.Empty || strText == null)
        {
            strText = text.text;
        }
        text.text = strText;
    }
}
