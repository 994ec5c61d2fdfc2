/*
 * Shows the detail screen of one story. The scene argument must be a JsonDeserialization.Story,
 * and its greatman id selects a Live2D model that loads first. Only after the model finishes
 * loading does initScene fill in the number, rarity icon, summary, crossover icon and title, and
 * hide the loading overlay. The back button unloads this scene through unLoadScene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryDetailSceneController : SceneController
{
  Transform _tf;
  private Text _headerTitle;
  private Text _noText;
  private Image _rartyImage;
  private Button _backBtn;

  private JsonDeserialization.Story _story;

  private GameObject _crossOverIcon;
  private Text _outlineText;
  private GameObject _live2dView;

  protected override void Awake()
  {
    base.Awake();
  }

  protected override void Start()
  {
    base.Start();
    Loading.show();
    object obj = getSceneArg();
    _story = null;
    // Only an exact Story type is accepted; any other argument leaves _story null, and Start stops
    // with nothing built.
    if (obj.GetType() == typeof(JsonDeserialization.Story))
    {
      _story = (JsonDeserialization.Story)obj;
    }
    if(_story == null)
    {
      return;
    }
    Debug.Log("偉人ID : " + _story.greatman_id + " ストーリーID : " + _story.id);
    _tf = transform;
    _live2dView = _tf.FindChild("Live2dView").gameObject;
    GreatMan greatManLive2d = GreatMan.create(_live2dView);
		JsonDeserialization.GreatManConfig.Config modalConfig = GreatManConfigManager.getConfig(_story.greatman_id);
		// The model's vertical offset comes from the per-greatman config.
		greatManLive2d.transform.localPosition = new Vector3(0f, modalConfig.position_y, 0f);
    // The id is zero-padded to four digits, so greatman_id 12 gives "ch0012_0001".
    string modelId = "ch" + string.Format("{0:0000}", _story.greatman_id) + "_0001";
    // The first callback runs on success: it starts the looping idle motion and then fills the UI.
    // The second forwards load progress to the overlay, and the third shows the asset-bundle error
    // modal.
    greatManLive2d.init(modelId, "Main", new Vector3(4.3f, 4.3f, 4.3f), () => {
      greatManLive2d.isMouthControl = false;
      greatManLive2d.gameObject.SetActive(true);
      greatManLive2d.startMotion("idle", true);
      initScene();
    }, (float progress) => {
      Loading.updateProgress(progress);
    }, () => {
      JsonDeserialization.Error errors = new JsonDeserialization.Error();
      errors.messages = new List<string>() { "予期しないエラーが発生しました。" };
      ErrorModalManager.show(errors, GameDefine.ERROR_CODE_NO_ASSET_BUNDLE_GREATMAN_LIVE2D);
    });
  }

  private void initScene() {
    _noText = canvasTF.FindChild("NoText").GetComponent<Text>();
    _noText.text = _story.sort_order.ToString();
    _rartyImage = canvasTF.FindChild("RartyIcon").GetComponent<Image>();
    _backBtn = canvasTF.FindChild("BackButton").GetComponent<Button>();
    _backBtn.onClick.AddListener(delegate {
      unLoadScene();
    });
    // The sprite name is "rarity" plus the name of the STORY_RARITY member that the numeric rarity
    // maps to.
    string spriteName = "rarity" + (GameDefine.STORY_RARITY)_story.rarity;
    _rartyImage.sprite = UIAssetsManager.getSprite(spriteName);

    _outlineText = canvasTF.FindChild("Outline/ContentText").GetComponent<Text>();
    string outlineText = _story.summary;
    // The summary arrives with literal backslash-n pairs, which are turned into real line breaks
    // here.
    outlineText = outlineText.Replace("\\n", "\n");
    _outlineText.text = outlineText;

    _crossOverIcon = canvasTF.FindChild("CrossOverIcon").gameObject;
    // Only the value 1 shows the crossover icon; every other value hides it.
    bool crossOverFlg = _story.is_crossover == 1 ? true : false;
    _crossOverIcon.SetActive(crossOverFlg);

    _headerTitle = canvasTF.FindChild("Header/Title").GetComponent<Text>();
    _headerTitle.text = _story.name;

    Loading.hide();
  }

  protected void unLoadScene ()
  {
    // GameManager is notified before the "StoryDetail" scene is unloaded by name.
    GameManager.gameManager.notifyUnloadScene();
    SceneManager.UnloadScene("StoryDetail");
  }
}
