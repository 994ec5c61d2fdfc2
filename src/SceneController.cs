/*
 * Base class for scene root controllers. Awake caches the Canvas child and, when present, the
 * MainMenu under it, and Init shows the news badge for non-guest logins. Values meant for the next
 * scene are stored on GameManager before the asynchronous load starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class SceneController : MonoBehaviour {
	private Canvas _canvas;
	public Canvas canvas {
		get{ return _canvas; }
	}
	protected Transform canvasTF;
	protected MainMenu mainMenu;
	protected bool isWholeDay;

	protected virtual void Awake ()
	{
		_canvas = transform.FindChild ("Canvas").GetComponent<Canvas> ();
		canvasTF = _canvas.transform;

		// MainMenu
		var mainMenuTF = transform.FindChild ("Canvas/MainMenu");
		if (mainMenuTF != null) {
			mainMenu = mainMenuTF.GetComponent<MainMenu> ();
			mainMenu.canvas = _canvas;
		}
	}

	protected virtual void Init ()
	{
		// メインメニューがあって、ゲストでないなら
		if (GameManager.gameManager.loginType != GameDefine.LOGIN_TYPE.GUEST && mainMenu != null) {
			// お知らせのNewバッジを取得して表示
			mainMenu.setNewArrivalBadge ();
		}
	}


	protected virtual void Start ()
	{
    }

	/**
	 * シーンクラスを生成
	 */
	public static SceneController create(){
		var gameObject = new GameObject("SceneController");
		// Awake looks for the "Canvas" child that a scene root holds, so it is made first.
		new GameObject("Canvas").AddComponent<Canvas>().transform.SetParent(gameObject.transform);
		var sceneController = gameObject.AddComponent<SceneController>();
		
		return sceneController;
	}

	/// <summary>
	/// loadScene sets sceneArgs, a dictionary, while loadSceneAdd sets sceneArg, an object. These
	/// are separate fields, and only sceneArg is read back by getSceneArg.
	/// </summary>
	protected void loadScene(string sceneName, Dictionary<string, string> args=null){
		GameManager.gameManager.sceneArgs = args;
		SceneManager.LoadSceneAsync(sceneName);
	}
	
	protected void loadSceneAdd(string sceneName, object arg=null){
		GameManager.gameManager.sceneArg = arg;
		SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
	}
	
	protected object getSceneArg(){
		object arg = GameManager.gameManager.sceneArg;
		// Clearing the field after reading makes each argument readable once; a second call
		// returns null.
		GameManager.gameManager.sceneArg = null;
		return arg;
	}
}
