/*
 * Loads the master data, meaning the great-man list and the story list, into static lists that
 * other classes read, such as ResourcesManager when it filters bundles. When the login type is
 * LANVETRO_PC the data comes from the "master" API request; otherwise it is read from
 * master/master.json under the default bundle host. Both paths finish asynchronously, so callers
 * poll isDone and then check error, which stays null unless a failure path fills it.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonDeserialization;
using SaveData;

public class MasterDataManager : MonoBehaviour
{
    /// <summary>
    /// Static and shared by all instances; it is null from init or loadMaster until a load
    /// succeeds.
    /// </summary>
    public static List<GreatManInfo> greatManInfos = null;
    public static List<Story> storyMaster;

    /// <summary>
    /// Set to true on success and on every failure path alike, so it only means "finished"; read
    /// error to tell the two apart.
    /// </summary>
    private bool _isDone = false;
    /// <summary>
    /// Assigned only on failure and never cleared by loadMaster, so a fresh instance from load()
    /// starts with null.
    /// </summary>
    private Results _error;

    public bool isDone
    {
        get { return _isDone; }
    }

    public Results error
    {
        get { return _error; }
    }

    /// <summary>
    /// Each call makes a new GameObject carrying the component and returns before the data arrives.
    /// The server path completes in the API callback and the local path in a coroutine.
    /// </summary>
    public static MasterDataManager load()
    {
        Debug.Log("マスターテーブル(デフォルトアセット)読み込み開始");
        var manager = new GameObject("MasterDataManager").AddComponent<MasterDataManager>();
        manager.init();
        manager.loadMaster();
        return manager;
    }

    public void init()
    {
        greatManInfos = null;
        storyMaster = null;
    }

    public void loadMaster()
    {
        // Cleared before the request so readers see null while a load is in flight, not lists from
        // an earlier load.
        greatManInfos = null;
        storyMaster = null;

        if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.LANVETRO_PC)
        {
            var param = new Dictionary<object, object>();
            ApiAccessor.request(
                "master",
                param,
                (Results result) =>
                {
                    // The local copy shadows the static and is sorted ascending by sort_order
                    // before it is published, so the static never holds the unsorted server order.
                    var greatManInfos = result.success.greatmen;
                    greatManInfos.Sort(compareBySortOrder);
                    MasterDataManager.greatManInfos = greatManInfos;
                    storyMaster = result.success.stories;

                    var latestMasterUnixtime = result.success.latest_master_unixtime;
                    GameManager.gameManager.latestMasterUnixtime = latestMasterUnixtime;

                    Debug.Log("マスターテーブル読み込み完了");
                    Debug.Log(result.success.greatmen);
                    Debug.Log(result.success.stories);
                    foreach (var info in result.success.stories)
                    {
                        Debug.Log("===============================");
                        Debug.Log(info.id);
                        Debug.Log(info.greatman_id);
                        Debug.Log(info.name);
                        Debug.Log(info.thumbnail_code);
                        Debug.Log("===============================");
                    }
                    // Set last, so a caller that sees isDone already finds both lists and the
                    // unixtime assigned.
                    _isDone = true;
                },
                (Results results) =>
                {
                    _error = results;
                    _isDone = true;
                },
                ApiAccessor.TYPE.POST,
                true
            );
        }
        else
        {
            StartCoroutine(startLoadLocalMaster());
        }
    }

    IEnumerator startLoadLocalMaster()
    {
        var url = GameDefine.getDefaultBundleHost() + "master/master.json";

        using (WWW www = new WWW(url))
        {
            Debug.Log("WWWアクセス開始（GET） : " + url);
            yield return www;

            // A transport failure becomes a Results carrying ERROR_CODE_NO_MASTER and a localized
            // message, so callers handle it like a server error.
            if (www.error != null)
            {
                Debug.Log("ERROR : " + www.error);
                _error = new Results();
                _error.core = new Core();
                _error.core.status = GameDefine.ERROR_CODE_NO_MASTER;
                _error.errors = new Error();
                _error.errors.messages = new List<string>()
                {
                    GameTextsAssetManager.getText("error_modal_message_unexpected")
                };
                _isDone = true;
                yield break;
            }

            var json = www.text;
            Debug.Log(json);

            // An empty body gets the same error code as a parse failure.
            if (json != string.Empty)
            {
                Master result = null;
                try
                {
                    result = JsonUtility.FromJson<Master>(json);
                }
                catch (System.Exception e)
                {
                    Debug.Log("Json Error : " + e.Message);
                    _error = new Results();
                    _error.core = new Core();
                    _error.core.status = GameDefine.ERROR_CODE_NO_MASTER;
                    _error.errors = new Error();
                    _error.errors.messages = new List<string>()
                    {
                        "予期しないエラーが発生しました。"
                    };
                    _isDone = true;
                    yield break;
                }
                // Unlike the server path, these lists keep file order with no sort, and
                // GameManager's latestMasterUnixtime is not updated.
                greatManInfos = result.greatmen;
                storyMaster = result.stories;
                Debug.Log("マスターテーブル(デフォルトアセット)読み込み完了");
                _isDone = true;

            }
            else
            {
                _error = new Results();
                _error.core = new Core();
                _error.core.status = GameDefine.ERROR_CODE_NO_MASTER;
                _error.errors = new Error();
                _error.errors.messages = new List<string>()
                {
                    "予期しないエラーが発生しました。"
                };
                _isDone = true;
            }

        }
    }

    /// <summary>
    /// Ascending order by sort_order. For example, 3 against 5 returns -1, so 3 sorts first; equal
    /// values return 0, and List.Sort may leave such ties in any order.
    /// </summary>
    private int compareBySortOrder(GreatManInfo a, GreatManInfo b)
    {
        if (a.sort_order > b.sort_order)
        {
            return 1;
        }
        if (a.sort_order < b.sort_order)
        {
            return -1;
        }

        return 0;
    }
}
