/*
 * Reads one latitude/longitude fix from Unity's location service, reports it through callbacks and
 * then destroys its own GameObject. The static getLocation instantiates a prefab from Resources,
 * sets both callbacks and starts the coroutine. The callbacks must be set before the coroutine
 * runs, because it reads them when it finishes. Error codes are 1 when the user has location
 * disabled, 2 on timeout while initializing and 3 when the service reports Failed; otherwise
 * onDone receives a Vector2 of (latitude, longitude). Each path ends with Destroy(gameObject), and
 * each path that called Input.location.Start also calls Stop.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

///GPS情報を取得する
public class GpsChecker : MonoBehaviour
{
    private UnityAction<Vector2> _onDone;
    /// <summary>
    /// Write-only; callbacks are set once from the static entry point and read only by the
    /// coroutine.
    /// </summary>
    public UnityAction<Vector2> onDone
    {
        set { _onDone = value; }
    }

    private UnityAction<int> _onError;
    public UnityAction<int> onError
    {
        set { _onError = value; }
    }

    //ダイレクトに実行できる静的メソッド
    public static void getLocation(UnityAction<Vector2> onDone, UnityAction<int> onError)
    {
        // The prefab at this Resources path must carry a GpsChecker component, or the next line
        // returns null.
        GameObject obj = Instantiate(Resources.Load("Prefabs/Modules/GpsChekcer")) as GameObject;
        GpsChecker checker = obj.GetComponent<GpsChecker>();

        checker.onDone = onDone;
        checker.onError = onError;

        checker.getLocation();
    }

    #region インスタンスメソッド

    //GPSを取得する
    public void getLocation ()
    {
        StartCoroutine(startGetLoaction());
    }

    public IEnumerator startGetLoaction()
    {
        Debug.Log("GPS情報取得開始");


        // When location is disabled by the user, the service is never started, so there is nothing
        // to stop before Destroy.
        if (!Input.location.isEnabledByUser)
        {
            Debug.Log("GPS機能無しの端末");
            if (_onError != null)
                _onError(1);

            Destroy(gameObject);
            yield break;
        }
        else
        {
            Debug.Log("GPS機能は有効です");
            Input.location.Start();

            float deltaTime = 0;
            System.DateTime startTime = System.DateTime.Now;
            // The loop also ends as soon as the status leaves Initializing, which leads to the
            // Failed check or to reading lastData.
            while (Input.location.status == LocationServiceStatus.Initializing && deltaTime < GameDefine.TIMEOUT_TIME)
            {
                yield return new WaitForSeconds(1);
                // Elapsed time is measured in milliseconds, so TIMEOUT_TIME is compared as
                // milliseconds; with a value of 10000 the loop polls roughly ten times at
                // one-second intervals.
                deltaTime = (float)(System.DateTime.Now - startTime).TotalMilliseconds;
                Debug.Log("GPS初期化中 : 経過時間 : " + deltaTime);

                // On timeout and failure the service is stopped and this object is destroyed, as on
                // the disabled and success paths.
                if(deltaTime >= GameDefine.TIMEOUT_TIME)
                {
                    Debug.Log("GPS取得タイムアウト");
                    if (_onError != null)
                        _onError(2);

                    Input.location.Stop();
                    Destroy(gameObject);
                    yield break;
                }
            }

            // Any status other than Failed after the loop, Running included, is treated as success
            // and reads lastData.
            if (Input.location.status == LocationServiceStatus.Failed)
            {
                Debug.Log("GPS取得失敗");
                if (_onError != null)
                    _onError(3);
                Input.location.Stop();
                Destroy(gameObject);
                yield break;
            }
            else
            {
                Vector2 location;
                // x holds latitude and y holds longitude, in the order passed to the Vector2
                // constructor.
                location = new Vector2(Input.location.lastData.latitude,
                                                 Input.location.lastData.longitude);
                Debug.Log("経度 : " + location.x + " / 緯度 : " + location.y);

                // The callback runs before Stop and Destroy, so it still executes while this
                // object exists.
                if (_onDone != null)
                    _onDone(location);

                Input.location.Stop();
                Destroy(gameObject);
                yield break;
            }
        }
    }
    #endregion
}
