/*
 * Takes a screenshot with chosen scene objects hidden and reports the saved image path. create
 * spawns a GameObject carrying the component. capture stores the callbacks and starts a coroutine
 * that hides hiddenObjects, waits for the frame end, removes any old file, requests the screenshot
 * and polls each frame. Polling stops when the file has a nonzero size or after 10 seconds. Both
 * outcomes show the hidden objects again and then call onComplete with the path, or onError.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class CaptureScreen : MonoBehaviour
{
	List<GameObject> _hiddenObjects = new List<GameObject>();
    UnityAction<string> _onComplete;
    UnityAction _onError;
	
	public List<GameObject> hiddenObjects
	{
		set{_hiddenObjects = value;}
		get{return _hiddenObjects;}
	}

	public UnityAction<string> onComplete
	{
		set {_onComplete = value;}
		get {return _onComplete;}
	}

    public UnityAction onError
    {
        set { _onError = value; }
    }


    public static CaptureScreen create()
    {
        CaptureScreen screenCapture = new GameObject("ScreenCapture").AddComponent<CaptureScreen>();
        return screenCapture;
    }

    /// <summary>
    /// Replaces any callbacks set through the properties; fileName is relative, and the poll looks
    /// for it under persistentDataPath.
    /// </summary>
    public void capture(string fileName, UnityAction<string> onComplete, UnityAction onError)
    {
        this._onComplete = onComplete;
        this._onError = onError;
        StartCoroutine(startCapture(fileName));
    }

    IEnumerator startCapture(string fileName)
    {
        string imgPath = Application.persistentDataPath + "/" + fileName;

		// With nothing to hide the wait is skipped and the capture starts in the same frame.
		if(_hiddenObjects.Count>0){
			hideObjects();

			//  弾いている各UIの非表示が描画に反映するのを待つ
			yield return new WaitForEndOfFrame();

		}

        // Deleting an older image first stops the poll from mistaking it for the new one.
        if (File.Exists(imgPath))
        {
            File.Delete(imgPath);
        }
        Application.CaptureScreenshot(fileName);
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();
        long filesize = 0;
        float time = 0;
        // The screenshot is written after this call returns, so a nonzero length, not mere
        // existence, counts as written. time sums frame deltas, so the 10 s limit follows game
        // time.
        while (filesize == 0)
        {
            yield return null;
            if (File.Exists(imgPath))
            {
                FileInfo fi = new FileInfo(imgPath);
                if (fi != null)
                {
                    filesize = fi.Length;
                }
            }
            time += Time.deltaTime;
            if (time > 10f)
            {
                Handheld.StopActivityIndicator();
                showObjects();
                if (this._onError != null)
                {
                    _onError();
                }
                yield break;
            }
        }
        Handheld.StopActivityIndicator();
        // One more frame passes before complete rechecks the file and restores the objects.
        yield return null;
        complete(imgPath);
    }

    void complete(string imgPath)
    {
        if (File.Exists(imgPath))
        {
            if (this._onComplete != null)
            {
                this._onComplete(imgPath);
            }
        }
        else
        {
            if (this._onError != null)
            {
                this._onError();
            }
        }

		showObjects();
    }
	
	//シーン上のオブジェクトの非表示
	public void hideObjects()
	{
		foreach(GameObject go in _hiddenObjects)
		{
			go.SetActive(false);
		}
	}
	
	//シーン上のオブジェクトの表示
	public void showObjects()
	{
		// Activates every listed object, including any that were already inactive before the
		// capture.
		foreach (GameObject go in _hiddenObjects)
		{
			go.SetActive(true);
		}
	}

}
