/*
 * Keeps session state that must survive scene loads: login type and codes, user name and IDs,
 * announcement and trade counts, tutorial URLs and arguments handed from one scene to the next.
 * Awake makes the first instance the static singleton reached through gameManager and marks it to
 * persist across loads, while any later copy destroys its own GameObject. Values are plain fields
 * behind get/set properties with no checks, so other code reads and writes them directly, as
 * logout does when clearing the login fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using SaveData;
using JsonDeserialization;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Awake by the first instance; null until a GameManager has woken.
    /// </summary>
    private static GameManager _gameManager; // ゲームマネージャー
    private string _apiCode = string.Empty; // apiアクセスコード
    private string _latestMasterUnixtime = string.Empty; // 最終マスタUNIXTIME
    private string _code = string.Empty; // コード
    private string _userName = string.Empty; // ユーザー名
    private string _pcPublicSearchKey;

    /// <summary>
    /// Holds 1 until something assigns another ID.
    /// </summary>
    private int _favorite_greatman_id = 1; // お気に入りの人物のID

    private string _lanvetroUserId = string.Empty; // mixiユーザID
    private string _titleBackGroundFileName = string.Empty; // タイトル背景ファイル名

    /// <summary>
    /// Static rather than per-instance, so it can be read before the singleton exists; logout
    /// resets it to empty.
    /// </summary>
    private static string _assetBundleHost;

    public string apiCode
    {
        get { return _apiCode; }
        set { _apiCode = value; }
    }

    public string latestMasterUnixtime
    {
        get { return _latestMasterUnixtime; }
        set { _latestMasterUnixtime = value; }
    }

    public string code
    {
        get { return _code; }
        set { _code = value; }
    }

    public string userName
    {
        get { return _userName; }
        set { _userName = value; }
    }

    public string pcPublicSearchKey
    {
        get { return _pcPublicSearchKey; }
        set { _pcPublicSearchKey = value; }
    }

    public static string assetBundleHost
    {
        get { return _assetBundleHost; }
        set { _assetBundleHost = value; }
    }

    public int favorite_greatman_id
    {
        get { return _favorite_greatman_id; }
        set { _favorite_greatman_id = value; }
    }

    public string lanvetroUserId
    {
        get { return _lanvetroUserId; }
        set { _lanvetroUserId = value; }
    }


    Guest _guest;
    IsShowAnnounce _isShowAnnounce;
    bool _isFirst; // 最初のサーバーアクセスかどうか
    int _newArrivalNumOfAnnounce; // お知らせでの新着数
    int _newArrivalNumOfTrade; // 交換での新着数
    GameDefine.LOGIN_TYPE _loginType; // ログインの形式
    bool _isInitGame; // 初期化済みかどうか
    /// <summary>
    /// Two channels for data passed between scenes, string pairs and one untyped object; nothing
    /// shown here clears them on load.
    /// </summary>
    Dictionary<string, string> _sceneArgs; // シーンを跨いで渡す引数
    object _sceneArg; // シーン引数
    UnityAction _onUnloadScene;
    TutorialUrls _tutoriaUrls; // チュートリアルURL
    public int resourceJsonVersion = 0; // リソースとバージョンが一致しているか判定する

    public static GameManager gameManager
    {
        get { return _gameManager; }
    }

    public Guest guest
    {
        get { return _guest; }
        set { _guest = value; }
    }

    public IsShowAnnounce isShowAnnounce
    {
        get { return _isShowAnnounce; }
        set { _isShowAnnounce = value; }
    }

    public bool isFirst
    {
        get { return _isFirst; }
        set { _isFirst = value; }
    }

    public int newArrivalNumOfAnnounce
    {
        get { return _newArrivalNumOfAnnounce; }
        set { _newArrivalNumOfAnnounce = value; }
    }

    public int newArrivalNumOfTrade
    {
        get { return _newArrivalNumOfTrade; }
        set { _newArrivalNumOfTrade = value; }
    }

    public GameDefine.LOGIN_TYPE loginType
    {
        get { return _loginType; }
        set { _loginType = value; }
    }

    public bool isInitGame
    {
        get { return _isInitGame; }
        set { _isInitGame = value; }
    }

    public Dictionary<string, string> sceneArgs
    {
        get { return _sceneArgs; }
        set { _sceneArgs = value; }
    }

    public object sceneArg
    {
        get { return _sceneArg; }
        set { _sceneArg = value; }
    }

    public TutorialUrls tutoriaUrls
    {
        get { return _tutoriaUrls; }
        set { _tutoriaUrls = value; }
    }

    /// <summary>
    /// Set-only; notifyUnloadScene invokes the handler and then drops it, so each registration
    /// fires once.
    /// </summary>
    public UnityAction onUnloadScene
    {
        set { _onUnloadScene = value; }
    }

    [SerializeField]
    bool _isSceneTest = false;

    public string titleBackGroundFileName
    {
        get { return _titleBackGroundFileName; }
        set { _titleBackGroundFileName = value; }
    }

    /// <summary>
    /// The first instance wins; a later one destroys its GameObject and returns before
    /// DontDestroyOnLoad, so only the singleton persists across scene loads.
    /// </summary>
    void Awake()
    {
        if (_gameManager == null)
        {
            //　ゲームマネージャーを作成
            _gameManager = this;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }
        // シーンを跨いでもオブジェクトを破棄しないようにする
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Must follow a registration through onUnloadScene, since the handler is invoked directly and
    /// then cleared.
    /// </summary>
    public void notifyUnloadScene(){
		_onUnloadScene();
		_onUnloadScene = null;
    }
}
