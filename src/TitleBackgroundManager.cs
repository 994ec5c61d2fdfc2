/*
 * Downloads a title background asset bundle from host plus file and keeps the first Sprite it
 * finds in a static field shared by every instance, so setImage on a later instance can apply it.
 * loadImage calls its done callback once on each path that ends. It calls it at once when offline.
 * Otherwise it calls it when the coroutine finishes, whether the host or file was empty, the
 * download failed, there was no bundle or no assets, or a sprite was found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



using UnityEngine.Events;
using UnityEngine.UI;


using JsonDeserialization;



public class TitleBackgroundManager : MonoBehaviour {

    public static string host = "";
    public static string file = "";

    private static Sprite sprite;

    public static TitleBackgroundManager create()
    {
        // The new GameObject carries only this component, and setImage expects an Image on the
        // same object.
        TitleBackgroundManager titleBackgroundManager = new GameObject("TitleBackGroundManager").AddComponent<TitleBackgroundManager>();
        return titleBackgroundManager;
    }


   

	public void setImage()
	{
		// Without a loaded sprite, setImage leaves the image unchanged.
		if(sprite != null)
		{
			GetComponent<Image>().sprite = sprite;

		}
	}


    public void loadImage(UnityAction onDone)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (onDone != null) { onDone(); }
            return;
        }

        UnityAction onLoadDone = () =>
        {
            if (onDone != null) { onDone(); }
            Debug.Log("背景画像読み込み完了");
        };
        Debug.LogWarning("背景画像読み込み開始");
        StartCoroutine(startLoadAsset(onLoadDone));
    }


/// <summary>
/// PlayerDataの情報からアセットバンドルのloadをする
/// </summary>
/// <returns></returns>
    IEnumerator startLoadAsset(UnityAction onDone)
    {

        if(host == string.Empty || file == string.Empty)
        { 
            if(onDone != null) { onDone(); }
            yield break;
        }


		// A fixed version of 1 lets the cache reuse a bundle already stored for this URL instead
		// of downloading it again.
		int version = 1;
		string url = host + file;

		// Waits until Unity's cache system is ready before asking it for the bundle.
		while (!Caching.ready)
			yield return null;


		using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
		{
			// ロード完了まで待つ
			while (!www.isDone)
			{
				yield return null;
			}

			// エラー判定
			if (www.error != null)
			{
	            if (onDone != null)
	            {
	                onDone();
	            }
				yield break;
			}

			// www からアセットバンドルを取得
			AssetBundle bundle = www.assetBundle;
			if (bundle == null)
			{
	            if (onDone != null)
	            {
	                onDone();
	            }
				yield break;
			}

			// アセットバンドルに含まれる全アセットの取得
			Object[] objects = bundle.LoadAllAssets();

			// アセットバンドルのアンロード
			bundle.Unload(false);

	        if (objects == null)
	        {
	            if (onDone != null)
	            {
	                onDone();
	            }

	            yield break;
	        }

	      
	        // Only the first Sprite is kept; any later ones are ignored.
	        foreach (Object obj in objects)
	        {
	            if (obj.GetType() == typeof(Sprite))
	            {

	                TitleBackgroundManager.sprite = (Sprite)obj;

	                if (onDone != null)
	                {
	                    onDone();
	                }

	                yield break;
	            }
	        }

	        if (onDone != null)
	        {
	            onDone();
	        }
		}
      
    }
}
