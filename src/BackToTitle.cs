/*
 * Returns the game to the Title scene. back clears the login state held on GameManager and
 * restores the default asset bundle host, then a coroutine reloads master data and loads Title
 * only once loading reports done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackToTitle : MonoBehaviour {
	public BackToTitle(){}
	
	/// <summary>
	/// Creates a new GameObject to hold the component, because back runs a coroutine and that needs
	/// the component attached to an active object.
	/// </summary>
	public static BackToTitle create(){
		var gameObject = new GameObject("BackToTitle");
		var backToTitle = gameObject.AddComponent<BackToTitle>();
		
		return backToTitle;
	}
	
	public void back(){
		GameManager.assetBundleHost = GameDefine.getDefaultBundleHost ();
		GameManager.gameManager.apiCode = string.Empty;
		GameManager.gameManager.loginType = GameDefine.LOGIN_TYPE.NONE;
		
		UnityEngine.Events.UnityAction moveScene = delegate () {
			SceneManager.LoadScene("Title");
		};
		StartCoroutine(initMaster(moveScene));
	}
	
	private IEnumerator initMaster(UnityEngine.Events.UnityAction onDone){
		var masterManager = MasterDataManager.load();

		// Waits until loading finishes.
		while(!masterManager.isDone){
			yield return null;
		}
		
		if(onDone != null){
			onDone();
		}
	}
	
}
