/*
 * Plays a story scene with the Pelnorix player. Start accepts the scene argument only when its
 * exact type is JsonDeserialization.Story, shows the story's ids in the debug text and calls play.
 * play builds the init parameters and starts the player on the Main Camera. The loading screen is
 * hidden once the player is ready, and the Story scene is unloaded when playback ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;



/**
 * ストーリーの再生を行うクラス
 * Live2D用のフレームワークPelnorixを使用
 */
public class StorySceneController : SceneController {

	private Transform _tf;

	private Text _debugText;


	protected override void Awake()
	{
		base.Awake();
		
		_debugText = canvasTF.FindChild("DebugText").GetComponent<Text>();
	}

	//-------------------------------------------------------------------
	//初期化
	//-------------------------------------------------------------------
	protected override void Start () {
		base.Start();

		object obj = getSceneArg();

		JsonDeserialization.Story story = null;

		// This is an exact type comparison: a subclass of Story does not match, and Start then
		// returns without playing.
		if (obj.GetType() == typeof(JsonDeserialization.Story)){
			story = (JsonDeserialization.Story)obj;
		}

		if (story == null){
			return;
		}

		Debug.Log("Play story id : " + story.id);
		
		_debugText.text = "偉人ID( " + story.greatman_id + " ) ストーリーID( " + story.id + " ) のストーリーを再生中";

    	play();
    }

    private void play(){

    	// pelnorix用のData取得
    	string bodyName = "";
		// Live2D scenario data: body data path, asset host and body file given to Pelnorix.
		bodyName = "swf/res/___unity_data/pelnorix/data/a/";

		// The asset host is a fixed address, while the scenario path is built from
		// GameDefine.getDefaultBundleHost.
		string assetHost = "http://assets.example/unitytest/AssetBundles/iOS/live2d/";

		string body = "body001.bin";

		// The five numbers are passed as they stand to Pelnorix.InitParam.
		Pelnorix.InitParam p = new Pelnorix.InitParam(GameDefine.getDefaultBundleHost() + "swf/res/___unity_data/pelnorix/scenario/", 
													bodyName, 
													assetHost, 
													body, 
													100f, 50f, 1f, 1f, 1f);

  		PelnorixPlayer player = PelnorixPlayer.create();

  		player.play(GameObject.Find("Main Camera").GetComponent<Camera>(), p, "test.json", () => {
  			Debug.Log(">>> 初期化完了");
			Loading.hide();
    	}, (float progress) => {
    		// Progress is treated as a fraction and logged as a truncated percent, so 0.429 is
    		// logged as 42%.
    		Debug.Log(">>> 初期化中 " + (int)(progress*100) + "%");
    	}, () => {
    		Debug.Log(">>> 初期化エラー");
    	}, () => {
    		Debug.Log(">>> 実行終了");
    		completePlay();
    	});
	}

	private void completeInitPelnorix(){
		Loading.hide();
	}

	private void completePlay() {
		GameManager.gameManager.notifyUnloadScene();
		SceneManager.UnloadScene("Story");
	}
}
