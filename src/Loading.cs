
/*
 * Runs one loading overlay that is kept across scene loads. show creates it from the LoadingCanvas
 * prefab on first use. updateProgress switches it between an animated three-dot "now loading"
 * image and a percentage bar, and hide removes it after half a second. The live instance sits in
 * the static _instance, so the static calls do nothing when no overlay exists. init picks a random
 * greatman from master data for the picture and its loading action, and the dot animation restarts
 * itself every two seconds until the object is destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Loading : MonoBehaviour {
	/// <summary>
	/// Shared by the static show, updateProgress and hide; waitDestroy clears it so the next show
	/// builds a new overlay.
	/// </summary>
	static Loading _instance;

	float _progressValue;
	GameObject _progressBar;
	Transform _progressBarGaugeTF;
	Text _progressText;
	Image _image;

	GameObject _nowLoading;
	GameObject[] _nowLoadingDots;

	UnityAction _onCompleteHide;

	bool _isAnime = false;

	public float progressValue{
		get{
			return _progressValue;	
		}
		set{
			_progressValue = value;
		}
	}

	public UnityAction onCompleteHide{
		set{
			_onCompleteHide = value;
		}
	}

	public static Loading show(){
		if(_instance == null){
			_instance = create();
		}

		// Called on every show, so the overlay survives scene changes until hide destroys it.
		DontDestroyOnLoad(_instance.gameObject);
		_instance.showNowLoading();
		return _instance;
	}

	public static Loading create(){
        var loadingCanvas = (GameObject)Instantiate(Resources.Load("Prefabs/UI/LoadingCanvas"));
        var tf = loadingCanvas.transform;
        tf.localScale = Vector3.one;
        tf.localPosition = Vector3.zero;

        tf.localScale = Vector3.one;
        tf.localPosition = Vector3.zero;

        tf.SetAsLastSibling ();

        var loading = loadingCanvas.GetComponent<Loading>();
		loading.init();

		return loading;
	}

	/// <summary>
	/// Looks up children by fixed path names, so the prefab must contain ProgressBar/Bar,
	/// ProgressBar/ProgressText, Image and NowLoadingImg/Dot1 to Dot3; the bar starts hidden with
	/// zero width.
	/// </summary>
	public void init(){
		Transform tf = this.transform;
		_progressBar = tf.FindChild("ProgressBar").gameObject;
		_progressBar.SetActive(false);
		_progressBarGaugeTF = _progressBar.transform.FindChild("Bar");
		_progressBarGaugeTF.localScale = new Vector3(0, 1, 1);

		_progressText = tf.FindChild("ProgressBar/ProgressText").GetComponent<Text>();
		_image = tf.FindChild("Image").GetComponent<Image>();
		_progressValue = 0;

		var greatMenInfos = MasterDataManager.greatManInfos;
		// If master data is not loaded yet, the image keeps its prefab sprite and no action plays.
		if(greatMenInfos!=null && greatMenInfos.Count > 0){
			// With int bounds Range excludes the maximum, so the index runs from 0 to Count-1.
			var rand = UnityEngine.Random.Range(0, greatMenInfos.Count);
			var greatManId = greatMenInfos[rand].id;
			_image.sprite = ProfileImageAssetManager.getSprite(greatManId);

			var actionsManager = GreatManActionManager.create();
			// The action plays only once initActions calls back for the loading situation.
			actionsManager.initActions(new GreatManActionManager.Situation[]{GreatManActionManager.Situation.loading}, () => {
				actionsManager.playAction(greatManId, GreatManActionManager.Situation.loading);
			});
		}

		_nowLoading = tf.FindChild("NowLoadingImg").gameObject;
		var nowLoadingTf = _nowLoading.transform;
		_nowLoadingDots = new GameObject[3];
		_nowLoadingDots[0] = nowLoadingTf.FindChild("Dot1").gameObject;
		_nowLoadingDots[1] = nowLoadingTf.FindChild("Dot2").gameObject;
		_nowLoadingDots[2] = nowLoadingTf.FindChild("Dot3").gameObject;
	}

	public static void updateProgress(float progress){
		Debug.Log ("Loading progress : " + progress);
		// Progress reported before any show is only logged.
		if(_instance == null){
			return;
		}
		_instance.setProgress(progress);
	}
	public void setProgress(float progress){
		// Zero or negative progress falls back to the dot animation; any positive value shows the
		// bar instead.
		if(progress <= 0){
			_progressBar.SetActive(false);
			if(!_nowLoading.activeSelf){
				showNowLoading ();
			}
			return;
		}
		_progressBar.SetActive(true);
		if(_nowLoading.activeSelf){
			hideNowLoading();
		}

		// Example: 0.456 gives Math.Floor(45.6) = 45, the text "45%", and the gauge scaled to
		// 0.456 of its width; values above 1 are not clamped.
		_progressText.text = Math.Floor(progress * 100) + "%";
		_progressBarGaugeTF.localScale = new Vector3(progress, 1, 1);
	}

	public void showNowLoading(){
		_nowLoading.SetActive(true);
		_progressBar.SetActive(false);
		startDotAnime();
	}
	void hideNowLoading(){
		_nowLoading.SetActive(false);
	}

	void startDotAnime(){
		// _isAnime is not cleared anywhere here, so only one dot loop runs per overlay however
		// often showNowLoading is called.
		if(!_isAnime){
			_isAnime = true;
			StartCoroutine (updateNowLoadingDot());
		}
	}
	/// <summary>
	/// One cycle turns all dots off, then turns on one more dot every 0.5 s, then holds all three
	/// for 0.5 s, so a cycle takes 2 s.
	/// </summary>
	public IEnumerator updateNowLoadingDot(){
		for (int i = 0; i < _nowLoadingDots.Length; i++) {
			var dot = _nowLoadingDots[i];
			dot.SetActive(false);
		}
		yield return new WaitForSeconds(0.5F);
		_nowLoadingDots[0].SetActive(true);

		yield return new WaitForSeconds(0.5F);
		_nowLoadingDots[1].SetActive(true);

		yield return new WaitForSeconds(0.5F);
		_nowLoadingDots[2].SetActive(true);

		yield return new WaitForSeconds(0.5F);
		endSequence();
	}
	void endSequence(){
		// Starts the next cycle, so the loop ends only when the object is destroyed.
		StartCoroutine (updateNowLoadingDot());
	}

	public static void hide(UnityAction onComplete = null){
		if(_instance == null){
			return;
		}
		// Replaces any earlier completion callback; with null nothing is called.
		_instance.onCompleteHide = onComplete;
		_instance.destroy();
	}
	public void destroy(){
		StartCoroutine (waitDestroy());
	}
	IEnumerator waitDestroy(){
		// The half-second delay keeps the overlay visible before the callback runs and the overlay
		// is removed.
		yield return new WaitForSeconds(0.5F);

		if(_onCompleteHide != null){
			_onCompleteHide();
		}

        gameObject.SetActive(false);
        Destroy(this.gameObject);

        // Cleared only after the delay, so until then the static calls still reach this instance.
        _instance = null;
	}
}
