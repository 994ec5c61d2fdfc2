/*
 * Places a full-size overlay on a canvas, either as one shared instance made from a prefab or as
 * separate one-off images. show creates the shared instance only when none exists, so its canvas
 * and transparency arguments apply on creation only. hide destroys the shared instance and clears
 * the static reference, so the next show builds a fresh one. setSearchingPanel reveals a child
 * panel and cycles dots on its text until the object goes away.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InertFilter : MonoBehaviour {

	static InertFilter _instance;

    GameObject _panel;
    Text _panelText;
    string _seachPanelText = string.Empty;

    //生成
    public static InertFilter show(Canvas targetCanvas, bool isTransparency = false){
		// Later calls return the existing instance and ignore both arguments, even when a
		// different canvas is passed.
		if( _instance == null ){
            //生成
            _instance = create(targetCanvas);
            _instance.setTransparency(isTransparency);
		}
		return _instance;
	}

    /// <summary>
    /// This image is not stored in _instance, so hide does not remove it; the caller owns the
    /// returned GameObject. Anchors 0 to 1 with zero offsets stretch it over the parent, tinted
    /// black at half alpha.
    /// </summary>
    public static GameObject showUnique(Canvas targetCanvas)
    {
        Image instance = new GameObject("Filter").AddComponent<Image>();
        instance.transform.SetParent(targetCanvas.transform);
        instance.color = new Color(0, 0, 0, 0.5f);
        RectTransform rect = instance.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0, 0);
        rect.anchorMax = new Vector2(1, 1);
        rect.offsetMax = new Vector2(0, 0);
        rect.offsetMin = new Vector2(0, 0);

        return instance.gameObject;
    }

	//消える
	public static void hide(){
		if( _instance != null ){
			Destroy (_instance.gameObject);
			_instance = null;
		}
	}

    //透明にする
    public void setTransparency(bool isTransparency)
    {
        if (isTransparency)
        {
            // GetComponentInChildren also searches this object itself first. Alpha 0 hides the
            // image, but it stays in place.
            GetComponentInChildren<Image>().color = new Color(0, 0, 0, 0);
        }
        else
        {
            GetComponentInChildren<Image>().color = new Color(0, 0, 0, .5f);
        }
    
    }

    public void setSearchingPanel(string str = "")
    {
        // The prefab must have a child named "Panel" that itself has a child "Text" holding a Text
        // component.
        _panel = transform.FindChild("Panel").gameObject;
        _panel.SetActive(true);
        _panelText = _panel.transform.FindChild("Text").GetComponent<Text>();
        // A null or empty argument falls back to the built-in label.
        if (string.IsNullOrEmpty(str))
        {
            _seachPanelText = "検索中";
        }else
        {
            _seachPanelText = str;
        }
        StartCoroutine(startSearchingAnime());
    }

    /// <summary>
    /// Each cycle shows the label with 0, 1, 2 and then 3 dots for half a second each, which makes
    /// two seconds per cycle. It then starts a new coroutine, so the chain runs until the object is
    /// destroyed or disabled.
    /// </summary>
    IEnumerator startSearchingAnime()
    {
        _panelText.text = _seachPanelText;
        yield return new WaitForSeconds(0.5f);
        _panelText.text = _seachPanelText + "・";
        yield return new WaitForSeconds(0.5f);
        _panelText.text = _seachPanelText + "・・";
        yield return new WaitForSeconds(0.5f);
        _panelText.text = _seachPanelText + "・・・";
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(startSearchingAnime());
    }

    //作成
    static InertFilter create(Canvas targetCanvas){
		GameObject instance = Instantiate (Resources.Load ("Prefabs/UI/InertFilter")) as GameObject;
        InertFilter component = instance.GetComponent<InertFilter>();
        var transform = instance.transform;
        // The world position is kept by SetParent here, so the scale is reset to one and the
        // offsets zeroed, which puts the edges on the prefab's own anchors.
        transform.SetParent(targetCanvas.transform);
        transform.localScale = Vector3.one;
        // As the last sibling, it draws above the canvas's other children.
        transform.SetAsLastSibling();

        //RectTransformをセットして共通調整
        var rect = instance.GetComponent<RectTransform>();
        rect.offsetMin = new Vector2(0, 0);
        rect.offsetMax = new Vector2(0, 0);
        
        return component;
	}
}
