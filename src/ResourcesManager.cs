/*
 * Fetches the resource list (resources.json) and then loads each listed asset bundle in turn,
 * handing what it gets to a manager chosen by the bundle's path. loadAssets runs
 * downloadResourceManageFile, which reuses a saved copy when its version matches, or else
 * downloads, stamps and saves a new one. It then starts startLoadAssets, which calls loadAsset for
 * one entry at a time and waits for it. Callers poll isLoadDone, isError and progress. The
 * great-man checks in loadAsset read MasterDataManager.greatManInfos, so master data must be
 * loaded first.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using JsonDeserialization;
using SaveData;

public class ResourcesManager : MonoBehaviour
{
	/// <summary>
	/// Static, so lookups such as getAssetBundleVersion work after this object is destroyed; it is
	/// null until loadAssets receives a list.
	/// </summary>
	public static List<ResourceFileInfo> resourceinfos;

	private bool _isLoadDone = false;
	private bool _isError = false;
	/// <summary>
	/// Fraction of the uncached bundles done, from 0 to 1, counting the current bundle's partial
	/// progress.
	/// </summary>
	private float _progress = 0.0f;
	private int _downLoadNum;
	private int _downLoadedNum;
	/// <summary>
	/// Kept so the error handlers in loadAsset can stop the loading loop before it reaches
	/// completeLoadAssets.
	/// </summary>
	private Coroutine _loadAssetsCoroutine;

	public bool isLoadDone
	{
		get { return _isLoadDone; }
	}
	public bool isError
	{
		get { return _isError; }
	}
	public float progress
	{
		get { return _progress; }
	}


	public static ResourcesManager create()
	{
		var manager = new GameObject("ResourcesManager").AddComponent<ResourcesManager>();
		return manager;
	}

	/// <summary>
	/// If the list can't be had, this shows a modal and returns without setting isError or
	/// isLoadDone. A poller therefore sees neither flag change in that case.
	/// </summary>
	public void loadAssets()
	{
		UnityAction<List<ResourceFileInfo>> onDone = (List<ResourceFileInfo> gettedresourceInfos) =>
		{
			if (gettedresourceInfos == null)
			{
				Debug.Log("ERROR: resources.jsonがありません。");
                Error error = new Error();
                error.messages = new List<string>()
                {
                    "予期しないエラーが発生しました。"
                };
                ErrorModalManager.show(error, GameDefine.ERROR_CODE_NO_RESOURCES_JSON, null, ErrorModalManager.ErrorType.UNEXPECTED);
                return;
			}

			resourceinfos = gettedresourceInfos;
			_loadAssetsCoroutine = StartCoroutine(startLoadAssets());

		};
		var host = GameManager.assetBundleHost;
		StartCoroutine(downloadResourceManageFile(host, onDone));
	}

	/// <summary>
	/// Fetches the list for any host without storing it in resourceinfos or loading bundles; the
	/// wrapper lets onDone be null.
	/// </summary>
	public void getResourceManageFile (string host, UnityAction<List<ResourceFileInfo>> onDone)
	{
		var onDoneWrap = new UnityAction<List<ResourceFileInfo>>(
			(List<ResourceFileInfo> resourceInfos) =>
			{
				if (onDone != null)
				{
					onDone(resourceInfos);
				}
			}
		);
		StartCoroutine(downloadResourceManageFile(host, onDoneWrap));
	}

	/// <summary>
	/// Reads the saved "resources" entry through SaveDataManager and reports null both when nothing
	/// is returned and on error, so the caller can fall back to downloading.
	/// </summary>
	void getResourceFileInfosFromLocal(UnityAction<ResourceFileInfos> onDone)
	{
		var onSuccess = new UnityAction<object>(
			(obj) =>
			{
				if (obj != null)
				{
					var resourceFileInfos = (ResourceFileInfos)obj;
					onDone(resourceFileInfos);
				}
				else
				{
					onDone(null);
				}
			}
		);

		var onError = new UnityAction(
			() =>
			{
				onDone(null);
			}
		);
		SaveDataManager.load<ResourceFileInfos>(
			"resources",
			onSuccess,
			onError
		);
	}

	IEnumerator downloadResourceManageFile (string host, UnityAction<List<ResourceFileInfo>> onDone)
	{
		var resourceFileInfos = default(ResourceFileInfos);

		// Only hosts containing "http" check the saved copy; any other host always reads
		// resources.json directly.
		if (host.Contains("http"))
		{
			//サーバーからの取得の場合
			var isDoneGetResourceFileInfos = false;
			getResourceFileInfosFromLocal(
				(ResourceFileInfos infos) =>
				{
					resourceFileInfos = infos;
					isDoneGetResourceFileInfos = true;
				}
			);
			// The load callback may fire later, so the coroutine yields a frame at a time until it
			// does.
			while (isDoneGetResourceFileInfos == false)
			{
				yield return null;
			}
			if (resourceFileInfos != null && GameManager.gameManager.resourceJsonVersion == resourceFileInfos.version)
			{
				Debug.Log("resources.json は保存してあるものを使用");
				onDone(resourceFileInfos.files);
				yield break;
			}
		}

		Debug.Log("resources.json の新バージョンを取得");

		var url = host + "resources.json";
		if(url.Contains("http"))
		{
			// Ticks are 100 ns units, so dividing by 1000 gives a value that changes every 0.1 ms.
			// Appending it as a query makes each request URL distinct, which keeps an HTTP cache
			// from returning an old list.
			var timeNow = DateTime.Now.Ticks / 1000;
			var timeNowStr = timeNow.ToString();
			url += "?" + timeNowStr;
		}
		using (WWW www = new WWW(url))
		{
			Debug.Log("WWWアクセス開始（GET） : " + url);
			yield return www;

			if (www.error != null)
			{
				Debug.Log("ERROR : " + www.error);
                onDone(null);
                yield break;
			}

			var json = www.text;
			Debug.Log(json);
	        
			if (json != string.Empty)
			{
                try {
				    var result = JsonUtility.FromJson<ResourceFileInfos>(json);
                    result.version = GameManager.gameManager.resourceJsonVersion;
                    // saveResourceFileInfos calls its callback on both save success and failure,
                    // so the list is handed on even if it could not be saved.
                    saveResourceFileInfos(result, delegate ()
                    {
                        onDone(result.files);
                    });                    
                }
                catch(System.Exception e) {
                    Debug.Log("Json Error : " + e.Message);
                    onDone(null);
                }				
			}
			else
			{
				onDone(null);
			}
		}
	}

    void saveResourceFileInfos(ResourceFileInfos infos, UnityAction onDone)
    {
        var onSuccess = new UnityAction(
            () =>
            {
                if (onDone != null)
                {
                    onDone();
                }
            }
        );
        
        var onError = new UnityAction(
            () =>
            {
                if (onDone != null)
                {
                    onDone();
                }
            }
        );
        
        SaveDataManager.save(infos, "resources", onSuccess, onError);
    }

	IEnumerator startLoadAssets()
	{
		Debug.Log("追加データダウンロード開始");
		var downLoadFileInfos = new List<ResourceFileInfo>();
		_downLoadNum = 0;
		_downLoadedNum = 0;
		foreach (var info in resourceinfos)
		{
			// Manifests, .swp files and anything under story/ are never loaded here.
			if (!info.file.Contains(".manifest") && !info.file.Contains(".swp") && !info.file.Contains("story/"))
			{


				// Cached bundles are still queued, because loadAsset must load them to register
				// their contents. Only uncached ones count toward _downLoadNum, the divisor for
				// progress.
				if (Caching.IsVersionCached(GameManager.assetBundleHost + info.file, info.version))
				{
					Debug.Log("cached file : " + info.file + " ( version: " + info.version + " )");
					info.isCached = true;
					downLoadFileInfos.Add(info);
				}
				else
				{
					downLoadFileInfos.Add(info);
					_downLoadNum++;
				}
			}
		}

		// Bundles load one after another. The loop waits each frame for the callback, so an entry
		// whose callback never fires stalls the loop.
		for (int i = 0; i < downLoadFileInfos.Count; i++)
		{
			var info = downLoadFileInfos[i];
			var isDone = false;
			loadAsset(
				info,
				delegate ()
				{
					isDone = true;
				}
			);
			while (isDone == false)
			{
				yield return null;
			}
			
			// Counted only after the bundle finishes, which keeps _downLoadedNum at the number of
			// whole bundles behind the current one.
			if (info.isCached == false)
			{
				_downLoadedNum++;
			}
		}


		completeLoadAssets();
	}

	void loadAsset (ResourceFileInfo info, UnityAction onDone)
	{
		var manager = AssetBundleLoader.create();

		var file = info.file;

		//対応していないものがあれば終了させる
		if (info.file.Contains("string") && file != "string/string_production.bin")
		{
			if (onDone != null)
			{
				onDone();
			}
			return;
		}
		if (info.file.Contains("greatman/live2d/"))
		{
			// Takes four digits after the prefix as the id. For example, "greatman/live2d/ch0012x"
			// leaves "0012x", then "0012", which gives 12. Bundles whose id is not in the master
			// list are skipped.
			var greatManId = int.Parse(info.file.Replace("greatman/live2d/ch", string.Empty).Substring(0,4));
			var index = MasterDataManager.greatManInfos.FindIndex((GreatManInfo g) =>{return g.id == greatManId;});
			if (index < 0)
			{
				if (onDone != null)
				{
					onDone();
				}
				return;
			}
		}
		if (info.file.Contains("greatman/stamps/stampsthumbnail_ch"))
		{
			var greatManId = int.Parse(info.file.Replace("greatman/stamps/stampsthumbnail_ch", string.Empty).Substring(0, 4));
			var index = MasterDataManager.greatManInfos.FindIndex((GreatManInfo g) => { return g.id == greatManId; });
			if (index < 0)
			{
				if (onDone != null)
				{
					onDone();
				}
				return;
			}
		}
		if (info.file.Contains("greatman/storythumbnail/storythumbnail_ch"))
		{
			var greatManId = int.Parse(info.file.Replace("greatman/storythumbnail/storythumbnail_ch", string.Empty).Substring(0, 4));
			var index = MasterDataManager.greatManInfos.FindIndex((GreatManInfo g) => { return g.id == greatManId; });
			if (index < 0)
			{
				if (onDone != null)
				{
					onDone();
				}
				return;
			}
		}




		manager.loadAssets(
			file,
			(UnityEngine.Object[]objects) =>
			{
				setAssetsToManager
				(
					objects,
					info.file,
					()=>
					{
						if(onDone != null)
						{
							onDone();
						}
					},
					()=>
					{
						// A registration error stops the loop without calling onDone, so
						// isLoadDone stays false and isError becomes true.
						StopCoroutine(_loadAssetsCoroutine);
						_isError = true;
					}
				);
				Destroy(manager);
			},
			(float progress) =>
			{
				if(info.isCached == false)
				{
					// Only uncached entries report here, and each of them was counted in
					// _downLoadNum, so the divisor is at least 1. For example, with 4 to download,
					// 2 done and the current one at 0.5, progress is (0.5 + 2) / 4 = 0.625.
					_progress = (progress + _downLoadedNum) / _downLoadNum;
					Debug.Log("Progress : " + info.file + " : " + _progress);
				}

			},
            () =>
            {
                Debug.Log("Load asset bundle error : " + info.file);
                Error error = new Error();
                error.messages = new List<string>()
                {
                    GameTextsAssetManager.getText("error_modal_message_unexpected_with_backtotitle")
                };
                ErrorModalManager.show(error, GameDefine.ERROR_CODE_NO_ASSET_BUNDLE, null, ErrorModalManager.ErrorType.UNEXPECTED);
                StopCoroutine(_loadAssetsCoroutine);
                _isError = true;
                Destroy(manager);
            },
			false
		);
	}

	void completeLoadAssets()
	{
		Debug.Log("追加データダウンロード完了");
		_isLoadDone = true;
		// The loader removes its own GameObject once the flag is set.
		Destroy(gameObject);
	}

	void setAssetsToManager(UnityEngine.Object[] objects, string url, UnityAction onSuccess, UnityAction onError)
	{
		var isLocal = true;
		if (GameManager.assetBundleHost.Contains("http"))
		{
			isLocal = false;
		}

		if (isLocal)
		{
			Debug.Log("ローカルからの読み込み");
		}
		var isError = false;
		var errorCode = 0;
		var errorStr = string.Empty;

		//ストリングマネージャー
		if (url.IndexOf("string") > -1)
		{
			var isSetTextAsset = GameTextsAssetManager.setAsset(objects);

			if (!isSetTextAsset)
			{
				isError = true;
				errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_STRINGTABLE;
				errorStr = "ストリングテーブルアセットバンドル取得エラー";
			}
			else
			{
				Debug.Log("ストリングテーブル取得完了");
			}





		}
		//偉人アイコン画像
		if (url.IndexOf("greatman/icons") > -1)
		{
			if (objects == null)
			{
				isError = true;
				errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_ICON;
				errorStr = "偉人アイコンアセットバンドル取得エラー";
			}
			else
			{
				Debug.Log("偉人アイコンアセット取得");
				GreatManIconAssetsManager.setAssets(objects);
			}
		}

		//偉人プロフィールアイコン画像
		if (url.IndexOf("profiles") > -1)
		{
			if (objects == null)
			{
				isError = true;
				errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_PROFILE;
				errorStr = "偉人プロフィール画像アセットバンドル取得エラー";
			}
			else
			{
				Debug.Log("偉人プロフィールアセット取得");
				ProfileImageAssetManager.setAssets(objects);
			}
		}

		//偉人スタンプ
		if (url.IndexOf("stamps") > -1)
		{
			if (objects == null)
			{
				isError = true;
				errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_STAMP;
				errorStr = "偉人スタンプ画像アセットバンドル取得エラー";
			}
			else
			{
				Debug.Log("偉人スタンプ画像アセット取得");
				StampSpriteAssetsManager.setAssets(objects);
			}
		}

		//偉人ストーリーサムネイル
		if (url.IndexOf("greatman/storythumbnail") > -1)
		{
			if (objects == null)
			{
				isError = true;
				errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_STORY_THUMBNAIL;
				errorStr = "偉人ストーリーサムネイルアセットバンドル取得エラー";
			}
			else
			{
				// Here the whole remainder is parsed. For example,
				// "greatman/storythumbnail/storythumbnail_ch0012.bin" leaves "0012", which gives
				// 12.
				var fileName = url.Replace(".bin", string.Empty);
				int greatManId = int.Parse(fileName.Replace("greatman/storythumbnail/storythumbnail_ch", string.Empty));
				Debug.Log("偉人ストーリーサムネイルアセット取得 : " + greatManId);
				GreatManStoryThumbnailManager.setAssets(greatManId, objects);
			}
		}

		//偉人アクション
		if (url.IndexOf("greatman/actions/greatman_actions") > -1)
		{
			Debug.Log("偉人アクション取得");
			var isSetTextAsset = GreatManActionManager.setAssets(objects);

			if (isSetTextAsset)
			{
				// Only remote hosts save the title actions; the helper object is destroyed when
				// its save callback runs.
				if(!isLocal)//ローカル以外の場合はここで偉人動作の上書きをする
				{
                    GreatManActionManager actionManager = GreatManActionManager.create();
					actionManager.saveTitleActions(() => {
						Destroy(actionManager.gameObject);});
				}
			}
			else
			{
				isError = true;
				errorCode = 904007;
				errorStr = "偉人アクションアセットバンドル取得エラー";
			}
		}

		//偉人設定ファイル
		if (url.IndexOf("greatman/config/greatman_config") > -1)
		{
			Debug.Log("偉人設定ファイル取得");
			var isSetTextAsset = GreatManConfigManager.setConfig(objects);
			if (!isSetTextAsset)
			{
				isError = true;
				errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_CONFIG;
				errorStr = "偉人設定ファイルアセットバンドル取得エラー";
			}
		}
		//カレンダー用イベントラベル
		if (url.IndexOf("calendar/calendar_event_label/") > -1)
		{
			if (objects == null)
			{
				isError = true;
				errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_CALENDAR_EVENT_LABEL;
				errorStr = "カレンダーイベントラベルアセットバンドル取得エラー";
			}
			else
			{
				Debug.Log("カレンダーイベントラベル画像取得");
				CalendarEventLabelManager.setAssets(objects);

			}
		}
		//PCアイテム
		if (url.IndexOf("pcitems/") > -1)
		{
			if (objects == null)
			{
				isError = true;
				errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_PC_ITEM;
				errorStr = "PCアイテムアセットバンドル取得エラー";
			}
			else
			{
				Debug.Log("PCアイテム画像取得");
				PcItemAssetManager.setAssets(objects);
			}
		}
		//UI
		if (url.IndexOf("ui/") > -1)
		{
			if (objects == null)
			{
				isError = true;
				errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_UI;
				errorStr = "UIアセットバンドル取得エラー";
			}
			else
			{
				Debug.Log("UIアセット取得");
				UIAssetsManager.setAssets(objects);
			}
		}
		//SE
		if (url.IndexOf("se/") > -1)
		{
			if (objects == null)
			{
				isError = true;
				errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_SE;
				errorStr = "SEアセットバンドル取得エラー";
			}
			else
			{
				Debug.Log("SEアセット取得");
				SoundEffectManager.setAssets(objects);
			}
		}
		//BGM
		if (url.IndexOf("bgm/") > -1)
		{
            if (objects == null)
            {
                isError = true;
                errorCode = GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_BGM;
                errorStr = "BGMアセットバンドル取得エラー";
            }
            else
            {
                Debug.Log("BGMアセット取得");
                BgmManager.setAssets(objects);
            }        
		}

        // All failures share a single modal that shows the last recorded code, and then onError
        // lets loadAsset stop the loop.
        if (isError)
        {
            Debug.Log(errorStr);

            Error error = new Error();
            error.messages = new List<string>()
            {
                GameTextsAssetManager.getText("error_modal_message_unexpected")
            };
            ErrorModalManager.show(error, errorCode, null, ErrorModalManager.ErrorType.UNEXPECTED);
            if(onError!= null)
            {
                onError();
            }
            return;
        }

        if (onSuccess != null)
        {
            onSuccess();
        }
    }

    public static ResourceFileInfo getGreatManResourceInfo (int greatManId)
    {
        // Pads to at least 4 digits, as the bundle names do, and matches by substring, e.g. id 7
        // gives "live2d/ch0007". The first list entry containing it is returned, or null.
        string file = "live2d/ch" + string.Format("{0:0000}", greatManId);
        var info = resourceinfos.Find((ResourceFileInfo i) => { return i.file.IndexOf(file) > -1; });

        return info;
    }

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

	/// <summary>
	/// Matches the file path exactly and returns 0 when no entry has it; resourceinfos must already
	/// be set.
	/// </summary>
	public static int getAssetBundleVersion(string file)
	{
		var resourceFileInfo = resourceinfos.Find((ResourceFileInfo m) => { return m.file == file; });
		if (resourceFileInfo == null)
		{
			return 0;
		}
		return resourceFileInfo.version;
	}
}
