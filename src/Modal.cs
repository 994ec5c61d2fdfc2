/*
 * Builds a popup dialog from a prefab under Resources and manages its life from opening to
 * destruction. Callers use create (which also runs init), then fill the dialog with the add*
 * methods and call open. open sizes the layout in a coroutine at the end of the frame and scales
 * the dialog from zero to full size with iTween. close runs the start-close callbacks, shrinks the
 * dialog back to zero, then runs the complete-close callbacks and destroys the GameObject.
 * updateLayout sets _scrollable and completeOpen reads it, so scrolling is only enabled once the
 * open tween has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class Modal : MonoBehaviour {
	
	public enum CONTENT_TYPE {
		TEXT,
		INPUTFIELD,
		IMAGE,
		WEBVIEW
	}
	
	public enum ButtonColor {
		BLUE,
		RED,
		GREEN
	}

	private Button _closeButton = null;
	private GameObject _header = null;
	private Text _headerText = null;
	private GameObject _content = null;
	private GameObject _contentBody = null;
	private Transform _contentBodyTF = null;
	private GameObject _footer = null;
	private GridLayoutGroup _btnGrid = null;
	private List<Button> _buttons = new List<Button>();
	public Text headerText {
		get {
			return _headerText;
		}
	}
	private ScrollRect _scrollRect = null;
	/// <summary>
	/// Set by updateLayout when the content is taller than the allowed maximum; completeOpen then
	/// turns on vertical scrolling.
	/// </summary>
	private bool _scrollable = false;
	private UnityAction _onCompleteOpen;
	private List<UnityAction> _onButton = new List<UnityAction>();
	public List<UnityAction> onButton {
		get {
			return _onButton;
		}
	}
	public UnityAction onCompleteOpen {
		set {
			_onCompleteOpen = value;
		}
	}
	/// <summary>
	/// Runs synchronously at the start of close, before the shrink tween begins.
	/// </summary>
	private List<UnityAction> _onStartClose = new List<UnityAction>();
	public List<UnityAction> onStartClose {
		get {
			return _onStartClose;
		}
	}
	
	/// <summary>
	/// Runs in list order after the close tween finishes and just before the dialog is destroyed,
	/// so callers add here to chain a step that must wait until the dialog is gone.
	/// </summary>
	private List<UnityAction> _onCompleteClose = new List<UnityAction>();
	public List<UnityAction> onCompleteClose {
		get {
			return _onCompleteClose;
		}
	}
	
	/// <summary>
	/// The instance starts at scale zero, so it stays invisible until open tweens it up; init must
	/// run before any add* call because those use the children it caches.
	/// </summary>
	public static Modal create(Canvas targetCanvas) {
		
		GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Modal"));
		Transform tf = o.transform;
		tf.SetParent(targetCanvas.transform);
		tf.localScale = Vector3.zero;
		tf.localPosition = Vector3.zero;
		Modal m = o.GetComponent<Modal>();
		m.init();
		return m;
	}

	private void init() {
		_header = transform.FindChild("Header").gameObject;
		_headerText = _header.transform.FindChild("Text").GetComponent<Text>();
		_headerText.color = Color.white;
		_closeButton = transform.FindChild("Header/CloseButton").GetComponent<Button>();
		_content = transform.FindChild("Content").gameObject;
		_contentBody = _content.transform.FindChild("ContentBody").gameObject;
		_contentBodyTF = _contentBody.transform;
		_footer = transform.FindChild("Footer").gameObject;
		_scrollRect = _content.GetComponent<ScrollRect>();
		transform.localScale = Vector3.zero;
		transform.localPosition = Vector3.zero;
		// The header button closes with no delay, but it is disabled until completeOpen, so it
		// cannot start a close while the open tween is running.
		_closeButton.onClick.AddListener(() =>  { close(); } );
		_closeButton.enabled = false;
	}

	public Text addTextContent(string text, Color textColor, TextAnchor align = TextAnchor.MiddleLeft) {
		
		GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/ModalText"));
		Transform tf = o.transform;
		Text te = tf.GetComponent<Text>();
		te.alignment = align;
		te.text = text;
		te.color = textColor;
		LayoutElement le = o.GetComponent<LayoutElement>();
		le.preferredWidth = 498;
		tf.SetParent(_contentBody.transform);
		tf.localScale = Vector3.one;
		return te;
	}

	public InputField addInputField(string placeHolder, int limit) {

		GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/InputField"));
		o.transform.parent = _contentBody.transform;
		o.transform.localScale = Vector3.one;
		InputField inputField = o.GetComponent<InputField>();
		inputField.characterLimit = limit;
		inputField.placeholder.GetComponent<Text>().text = placeHolder;
		return inputField;
	}
	
	/// <summary>
	/// The default of 0 is BLUE, the enum's first value, so the first branch also covers callers
	/// that pass no colour.
	/// </summary>
	public Button addButton(string str, UnityAction btnAction, ButtonColor color = 0) {
	
		GameObject o = null;
		if ( color == 0 ) {
			o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/ButtonBlue"));
		} else if ( color == ButtonColor.RED ) {
			o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/ButtonRed"));
		} else if ( color == ButtonColor.GREEN ) {
			o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/ButtonGreen"));
		} else {
			o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/ButtonBlue"));			
		}

		Transform tf = o.transform;
		Button btn = o.GetComponent<Button>();
		_buttons.Add(btn);

		// A new three-column grid is made for the 1st, 4th, 7th… button; for example, the 4th
		// button gives 4 % 3 == 1 and starts a new grid, and buttons 5 and 6 join it.
		if ( _buttons.Count % 3 == 1 ) {
			GameObject btnGrid = new GameObject("ButtonGrid");
			Transform gtf =  btnGrid.transform;
			gtf.parent = _footer.transform;
			gtf.localScale = Vector3.one;
			_btnGrid = btnGrid.AddComponent<GridLayoutGroup>();
			RectTransform rec = btnGrid.GetComponent<RectTransform>();
			rec.anchorMax = Vector2.one;
			rec.anchorMin = Vector2.zero;

			_btnGrid.childAlignment = TextAnchor.MiddleCenter; 
			_btnGrid.cellSize = new Vector2(192, 63);
			_btnGrid.spacing = new Vector2(4, 4);
			_btnGrid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
			_btnGrid.constraintCount = 3;
		}

		// Each button goes into the newest grid, which the branch above has already created by the
		// time the first button arrives.
		tf.SetParent(_btnGrid.transform);
		tf.localScale = Vector3.one;

		Text labelText = btn.GetComponentInChildren<Text>();
		labelText.text = str;
		
		btn.onClick.AddListener(() => {
			btnAction();
		});
		return btn;
	}
	
	public Image addImage(Sprite sprite, Vector2 size) {
		Image image = new GameObject("ProfileImage").AddComponent<Image>();
		image.sprite = sprite;
		Transform tf = image.transform;
		LayoutElement le = tf.gameObject.AddComponent<LayoutElement>();
		le.preferredWidth = size.x;
		le.preferredHeight = size.y;
		tf.parent = _contentBodyTF;
		tf.localScale = Vector3.one;
		return image;
	}

	public void addContent(GameObject content) {
		Transform tf = content.transform;
		tf.SetParent(_contentBodyTF);
		tf.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Waits until the end of the frame so the VerticalLayoutGroup has measured content added this
	/// frame before its preferredHeight is read.
	/// </summary>
	private IEnumerator updateLayout() {
		
		yield return new WaitForEndOfFrame();
		
		LayoutElement contentLE = _content.GetComponent<LayoutElement>();
		VerticalLayoutGroup contentBodyVLG = _contentBody.GetComponent<VerticalLayoutGroup>();
		_contentBody.GetComponent<RectTransform>().sizeDelta = new Vector2(GameDefine.MODAL_WIDTH, contentBodyVLG.preferredHeight);
		contentLE.preferredHeight = contentBodyVLG.preferredHeight;

		// Content taller than the limit is clamped to the limit, and the rest becomes reachable by
		// scrolling once the dialog has opened.
		if ( contentLE.preferredHeight > GameDefine.MAX_MODAL_CONTENT_HEIGHT ) {
			contentLE.preferredHeight = GameDefine.MAX_MODAL_CONTENT_HEIGHT;
			_scrollable = true;
		}
		
		// The dialog's height is header plus content plus footer, where content is the clamped
		// value from above.
		float bodyHeight = _header.GetComponent<LayoutElement>().preferredHeight 
			+ contentLE.preferredHeight
				+ _footer.GetComponent<LayoutElement>().preferredHeight;
		
		GetComponent<RectTransform>().sizeDelta = new Vector2(GameDefine.MODAL_WIDTH, bodyHeight);

	}

	public void setHeaderText(string str) {
		_headerText.text = str;
	}

	public void open(bool enableCloseBtn = true) {
		SoundEffectManager.play(GameDefine.SE_FILE_NAME.open);
		StartCoroutine(updateLayout());
		if ( !enableCloseBtn ) _closeButton.gameObject.SetActive(false);
		Scrollbar[] sb = transform.GetComponentsInChildren<Scrollbar>(); 
		// iTween calls onUpdateOpen, completeOpen and completeClose by name, so renaming those
		// private methods silently breaks the callbacks; the scrollbar array collected above is
		// passed to every update call.
		iTween.ScaleTo(gameObject, iTween.Hash("time", 0.4f, 
		                                       "scale", new Vector3(1.0f, 1.0f, 1.0f),
		                                       "onupdate", "onUpdateOpen",
		                                       "onupdatetarget", gameObject,
		                                       "onupdateparams", sb,
		                                       "oncompletetarget", gameObject,
		                                       "oncomplete", "completeOpen"));
	}
	
	/// <summary>
	/// Sets every scrollbar to value 1 on each tween frame, which keeps them fixed at that end
	/// while the dialog grows.
	/// </summary>
	private void onUpdateOpen(Scrollbar[] scrollBars) {
		if ( scrollBars.Length > 0 ) {
			foreach ( var s in scrollBars ) {
				s.value = 1;
			}
		}
	}
	
	private void completeOpen() {
		if ( _scrollable ) _scrollRect.vertical = true;
		_closeButton.enabled = true;	
		if ( _onCompleteOpen != null ) _onCompleteOpen();
	}

	public void close(float delay = 0) {
		SoundEffectManager.play(GameDefine.SE_FILE_NAME.close);
		foreach ( var method in _onStartClose ) {
			method();
		}
		// The delay is in seconds and only postpones the shrink; the start-close callbacks have
		// already run.
		iTween.ScaleTo(gameObject, iTween.Hash("time", 0.3f, "delay", delay,
		                                       "scale", new Vector3(0.0f, 0.0f, 0.0f),
		                                       "oncompletetarget", gameObject,
		                                       "oncomplete", "completeClose"));
	}
	
	private void completeClose() {
		if ( _onCompleteClose != null ) {
			foreach ( var method in _onCompleteClose ) {
				if ( method != null ) method();
			}
		}
		// The list is cleared after it runs, so the callbacks cannot fire a second time.
		_onCompleteClose = null;
		
		Destroy(gameObject);
	}

}
