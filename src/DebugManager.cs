/*
 * Provides debug tooling around a small save record holding an API host and a dummy login ID,
 * stored through SaveDataManager under dataFileName. Static entry points create a DebugManager
 * bound to a canvas, load the record and open modals to enter a dummy ID, set or clear the host,
 * or test it. The chosen host goes into the static debugApiHost, and changing it reloads the
 * Splash scene. logout wipes saved and cached files and the login fields on GameManager before the
 * same reload.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SaveData;
using JsonDeserialization;
using System.IO;

public class DebugManager : MonoBehaviour
{
	Canvas _canvas;
	public const string dataFileName = "debug";
	[System.Serializable()]
	public class DebugData
	{
		public string apiHost = string.Empty;
		public string dummyLanvetroId = string.Empty;
	}

	/// <summary>
	/// Set after a successful save in the host modal and from the loaded record in
	/// testAccessDebugApiHost; clearDebugApiHost empties it.
	/// </summary>
	public static string debugApiHost = string.Empty;

	public Canvas canvas
	{
		set{_canvas = value;}
	}

    /// <summary>
    /// Every modal this instance opens through _canvas uses the canvas given here.
    /// </summary>
    public static DebugManager create(Canvas canvas)
    {
        DebugManager debugManager = new GameObject("DebugManager").AddComponent<DebugManager>();
        debugManager.canvas = canvas;
        return debugManager;
    }

    // 仮ログイン用のモーダル
    public void showDummyLoginModal(UnityAction<string> onDone)
    {
        // A saved non-empty dummy ID is passed to onDone at once and no modal opens; only a
        // missing record or empty ID leads to the input modal.
        SaveDataManager.load<DebugManager.DebugData>(DebugManager.dataFileName, (obj) =>
        {
            DebugManager.DebugData data = (DebugManager.DebugData)obj;
            string dummyId = string.Empty;
            if (data != null)
            {
                dummyId = data.dummyLanvetroId;
                if (dummyId != string.Empty)
                {
                    onDone(dummyId);
                    return;
                }
                else
                {
                    data = new DebugManager.DebugData();
                }
            }
            else
            {
                data = new DebugManager.DebugData();
            }

            Modal modal = Modal.create(this._canvas);
            modal.setHeaderText("仮Mixiログイン");
            modal.addTextContent("ダミーIDを入力してください", GameDefine.Color.Main, TextAnchor.MiddleCenter);
            InputField inputField = modal.addInputField("ダミーID", 14);

            // 入力欄に以前のデータを入力しておく
            inputField.text = dummyId;

            modal.addButton("OK", () =>
            {
                // ダミーIDを保存する
                data.dummyLanvetroId = inputField.text;
                // onDone is queued on the modal's close completion, so it runs after the close
                // finishes; a failed save leaves the modal open and reports nothing.
                SaveDataManager.save(data, DebugManager.dataFileName, () =>
                {
                    // モーダルが閉じた後の処理
                    modal.onCompleteClose.Add(() =>
                    {
                        onDone(inputField.text);
                    });
                    modal.close();
                }, () =>
                {
                    // 保存失敗
                    return;
                });
            }, Modal.ButtonColor.BLUE);
            // Cancel closes the modal without calling onDone.
            modal.addButton("CANCEL", () =>
            {
                modal.close();
            }, Modal.ButtonColor.BLUE);
            modal.open();
        }, () =>
        {
            // A failed load shows a generic error modal, and onDone is not called.
            Error error = new Error();
            error.messages = new List<string>() { "エラー" };
            ErrorModalManager.show(error, GameDefine.ERROR_CODE_OTHERS, () =>
            {
                return;
            }, ErrorModalManager.ErrorType.UNEXPECTED);
        });
    }

	public static void startSettingDebugApiHost(Canvas canvas)
	{
		DebugManager manager = create(canvas);

		// A missing record opens the modal with an empty field; a failed load destroys the manager
		// and no modal appears.
		SaveDataManager.load<DebugManager.DebugData>(DebugManager.dataFileName, (obj)=>{
			if(obj == null){
				manager.showSetDebugApiHostModal(canvas, string.Empty);
				return;
			}
			DebugManager.DebugData data = (DebugManager.DebugData)obj;
			manager.showSetDebugApiHostModal(canvas, data.apiHost);
		}, () =>{
			Object.Destroy(manager.gameObject);
		});
	}

	//Apiホストを都度設定するようのモーダル
	public void showSetDebugApiHostModal(Canvas canvas, string host)
	{
		// InertFilter is hidden again only on the save-success path below.
		InertFilter.show(canvas);
		Modal modal = Modal.create(canvas);
		modal.setHeaderText("Apiホスト情報変更");
		modal.addTextContent("デバッグ用のApiホストを入力してください", GameDefine.Color.Main, TextAnchor.UpperLeft);
		InputField textField = modal.addInputField("ホスト情報を入力", 100);
		if(host != string.Empty){
			textField.text = host;
		}
		modal.addTextContent("例)\nhttp://dev.example:20181/sp/v1/", GameDefine.Color.Main, TextAnchor.UpperLeft);
		modal.addButton("設定する", ()=>{
			// Saving starts only once the modal has closed; debugApiHost is updated and Splash
			// loaded only after the save succeeds.
			modal.onCompleteClose.Add(()=>{
				saveDebugApiHost(textField.text, ()=>{
					debugApiHost = textField.text;
					InertFilter.hide();
					SceneManager.LoadScene("Splash");
				});
			});
			modal.close();
		}, Modal.ButtonColor.BLUE);
		modal.addTextContent("「設定する」ボタンを押すとAPIホストを変更し、アプリが再起動します", GameDefine.Color.Main, TextAnchor.UpperLeft);
		modal.open();
	}

	//デバッグApiホスト保存
	public void saveDebugApiHost(string host, UnityAction onDone)
	{
		// A fresh record is written, so the saved dummy ID is reset to empty while apiHost is
		// replaced. On a failed save onDone is skipped and this manager's GameObject is destroyed.
		DebugManager.DebugData data = new DebugManager.DebugData();
		data.apiHost = host;
		SaveDataManager.save(data, DebugManager.dataFileName, ()=>{
			if(onDone != null){
				onDone();
			} 
        }, ()=>{
            Object.Destroy(this.gameObject);
        });
	}

	// デバッグApiホスト消去
	public void clearDebugApiHost()
	{
		// Saving an empty record removes both host and dummy ID; on success the static host is
		// cleared and Splash reloaded, while a failed save changes nothing.
		DebugManager.DebugData data = new DebugManager.DebugData();
		SaveDataManager.save(data, DebugManager.dataFileName, ()=>{
			DebugManager.debugApiHost = string.Empty;
			SceneManager.LoadScene("Splash");
		}, ()=>{
			return;
		});
	}

	/// <summary>
	/// onSuccess fires without any request when there is no record or its host is empty. Otherwise
	/// debugApiHost is set before the POST to versions/valid; an error from that request, or a
	/// failed load, shows the error modal and then calls onError.
	/// </summary>
	public static void testAccessDebugApiHost(Canvas canvas, UnityAction onSuccess, UnityAction onError)
	{
		DebugManager manager = DebugManager.create(canvas);
		// まずデバッグ用APIのホストを取得
		SaveDataManager.load<DebugManager.DebugData>(DebugManager.dataFileName, (obj)=>{
			if(obj == null){
				if(onSuccess != null){
					onSuccess();
				}
				return;
			}
			DebugManager.DebugData data = (DebugManager.DebugData)obj;
			if(data.apiHost == string.Empty){
				if(onSuccess != null){
					onSuccess();
				}
				return;
			}
			DebugManager.debugApiHost = data.apiHost;

			Dictionary<object, object> parameters = new Dictionary<object, object>();
			ApiAccessor.request("versions/valid", parameters, (results)=>{
				if(onSuccess != null){
					onSuccess();
				}
			}, (results)=>{
				manager.showErrorTestAccessModal();
				if(onError != null){
					onError();
				}
			}, ApiAccessor.TYPE.POST);
		}, ()=>{
			manager.showErrorTestAccessModal();
			if(onError != null){
				onError();
			}
		});
	}
	
	//デバッグApi接続測定にて接続失敗時のエラーモーダル
	void showErrorTestAccessModal()
	{
		// Uses _canvas, so the instance must come from create.
		Modal modal = Modal.create(_canvas);
		modal.setHeaderText("接続エラー");
		modal.addTextContent("デバッグ用ホストサーバーに接続できませんでした", GameDefine.Color.Main, TextAnchor.UpperLeft);
		modal.addTextContent("設定を初期化するか、再設定を行ってください", GameDefine.Color.Main, TextAnchor.UpperLeft);
		modal.addButton("再設定", ()=>{
			modal.onCompleteClose.Add(()=>{
				// Reopens the host modal after this one closes, prefilled with the host that
				// failed.
				showSetDebugApiHostModal(_canvas, DebugManager.debugApiHost);
			});
			modal.close();
		}, Modal.ButtonColor.BLUE);
		modal.addButton("初期化", ()=>{
			// This modal is not closed here; clearDebugApiHost reloads Splash after a successful
			// save.
			clearDebugApiHost();
		}, Modal.ButtonColor.BLUE);
		modal.open();
	}

    // 保存データと一時キャッシュのファイルを消去してログイン情報をクリアする
	public static void logout()
	{
		Debug.Log(Application.temporaryCachePath);
        // Only top-level files are removed; Directory.Delete with recursive false throws if
        // subfolders remain.
        string persistanDir = Application.persistentDataPath + "/save_data";
        // With no save folder, only the files are skipped; the login state and cache are still cleared.
        if (Directory.Exists(persistanDir))
		{
			//ファイル一覧を取得。
			string[] persistanceFilePath = Directory.GetFiles(persistanDir);

			
			foreach (string path in persistanceFilePath){
				// Clearing attributes lets read-only files be deleted.
				File.SetAttributes(path,FileAttributes.Normal);
				File.Delete(path);
			}

			Directory.Delete(persistanDir, false);
		}
        


        //アプリのログイン情報をクリア
        GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.NONE;
        // These writes go through the static singleton, so a GameManager must already have woken.
        GameManager.gameManager.apiCode = string.Empty;
        GameManager.gameManager.code = string.Empty;

        GameManager.gameManager.userName = string.Empty;
        GameManager.assetBundleHost = string.Empty;

        string tempDir = Application.temporaryCachePath;
        // Only top-level files of the cache folder are deleted; subfolders stay.
        string[] persistanceTempFilePath = Directory.GetFiles(tempDir);
        foreach (string path in persistanceTempFilePath)
        {
            Debug.Log(path);
            File.SetAttributes(path, FileAttributes.Normal);
            File.Delete(path);
        }

        // Loading Splash restarts the app flow with the cleared state.
        SceneManager.LoadScene("Splash");
	}
}
