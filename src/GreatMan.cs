/*
 * Wraps a Live2D character model as a Unity component that loads its data from an asset bundle,
 * animates it and draws it for one named camera. create makes a new GameObject carrying the
 * component, and init records the scale, camera name, bundle path and callbacks before starting
 * the load. The load callback sorts the bundle's objects by name into the moc, motions,
 * expressions, pose and textures, then setAssets builds the model and _isInit is set. From then on
 * OnRenderObject applies blink, body motion, expression, breathing, pose, physics and mouth
 * values, then updates and draws. The object stays inactive until draw is called.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using live2d;
using live2d.framework;

/**
 * 偉人モデル
 */
public class GreatMan : MonoBehaviour
{
	// ファイルパス
	private string _file = string.Empty;

	// ターゲットカメラ名
	private string _targetCameraName = string.Empty;

	// moc
	[SerializeField]
	private TextAsset _moc;

	// モーション配列
	[SerializeField]
	private List<TextAsset> _motions = new List<TextAsset>();

	// 表情配列
	private Dictionary<string, AMotion> _expressions = new Dictionary<string, AMotion>();

	// テクスチャ配列
	[SerializeField]
	private List<Texture2D> _textures = new List<Texture2D>();

	// 物理演算
	[SerializeField]
	private TextAsset _physics;

	// ポーズ
	private char[] _poseBuf;

	// live2dモデル
	public Live2DModelUnity live2dModle
	{
		// Null until the load callback has run setAssets; destroy and dispose set it back to null.
		get { return _live2DModel; }
	}
	private Live2DModelUnity _live2DModel;

	// 瞬きモーション
	private EyeBlinkMotion _eyeBlink;

	// パラメータモーション
	private Live2DMotion _motion;

	// 待機モーション中かどうか
	public bool isIdle
	{
		get { return _isIdle; }
	}

	/// <summary>
	/// Set by startMotion. It is true only when the motion name is "idle", which also forces
	/// looping.
	/// </summary>
	private bool _isIdle = false;

	// 物理演算
	private L2DPhysics _l2dPhysics;

	// ポーズ
	private L2DPose _l2dPose;

	// モーション管理
	private MotionQueueManager _motionMgr;
	/// <summary>
	/// Body motions and expressions run in separate queues, so starting an expression does not
	/// replace the current body motion. OnRenderObject feeds both queues to the model each frame.
	/// </summary>
	private MotionQueueManager _faceMotionMgr;

	// live2dキャンバス位置
	private Matrix4x4 _live2DCanvasPos;

	// 初期化
	private bool _isInit = false;

	// 初期化完了コールバック
	private UnityAction _onInitComplete;
	/// <summary>
	/// Receives the loader's progress value unchanged.
	/// </summary>
	private UnityAction<float> _onInit;
	private UnityAction _onInitError;

	// モーション終了コールバック
	private UnityAction _onFinishedMotion;
	/// <summary>
	/// startMotionRandom also overwrites this. checkFinishedMotion calls it after the model has
	/// returned to idle.
	/// </summary>
	public UnityAction onFinishedMotion { set { _onFinishedMotion = value; } }

	// 瞬きをするかどうか
	private bool _isBlink = true;

	// 停止してるかどうか
	private bool _isPause = false;

	// 口の開き具合
	private float _mouthSize;

	/**
	 * 口パク操作をするかどうか設定する
	 */
	public bool isMouthControl { set { _isMouthControl = value; } }
	/// <summary>
	/// When true, OnRenderObject writes _mouthSize into PARAM_MOUTH_OPEN_Y every frame, after the
	/// motions, so the stored value overrides any motion's mouth value.
	/// </summary>
	private bool _isMouthControl = true;

	/**
	 * Awake
	 */
	void Awake()
	{
		// Hides the object as soon as the component is added, so OnRenderObject does not run until
		// draw activates it.
		gameObject.SetActive(false);
	}

	/**
	 * 作成
	 * @param parent 親
	 * @return GreatMan
	 */
	public static GreatMan create(GameObject parent = null)
	{
		GameObject live2dModel = new GameObject("Live2dModel");

		if (parent != null)
		{
			live2dModel.transform.parent = parent.transform;
		}

		return live2dModel.AddComponent<GreatMan>();
	}

	/**
	 * 初期化
	 * @param file ファイル名
	 * @param targetCameraName レンダリングターゲットのカメラ名
	 * @param size グラフィックサイズ
	 * @param onInitComplete 初期化完了時に呼ばれるコールバック
	 * @param onInit プログレスが進んだ時に呼ばれるコールバック
	 * @param onInitError 初期化エラー時に呼ばれるコールバック
	 */
	public void init(string file, string targetCameraName, Vector3 size, UnityAction onInitComplete, UnityAction<float> onInit, UnityAction onInitError)
	{
		// Hides the object again in case init is called on an instance that is already shown.
		gameObject.SetActive(false);

		// サイズ設定
		gameObject.transform.localScale = size;

		// 対象カメラ名を設定
		_targetCameraName = targetCameraName;

		// ファイルパス作成
		_file = "greatman/live2d/" + file + ".bin";

		// コールバック格納
		_onInitComplete = onInitComplete;
		_onInit = onInit;
		_onInitError = onInitError;

		Live2D.init();

		// モーション管理
		_motionMgr = new MotionQueueManager();
		// setAssets replaces these managers once loading finishes, so any motion started before
		// then is dropped.
		_faceMotionMgr = new MotionQueueManager();

		// 目パチ作成
		_eyeBlink = new EyeBlinkMotion();

		// アセットロード
		loadAsset();
	}

	/**
	 * アセットロード
	 */
	private void loadAsset()
	{
		// Passed as the loader's last argument. It is true only for guest logins.
		bool isCrowd = false;

		if (GameManager.gameManager.loginType == GameDefine.LOGIN_TYPE.GUEST)
		{
			isCrowd = true;
		}

		AssetBundleLoader assetBundleLoader = AssetBundleLoader.create();

		// The loader takes three callbacks: completion with the loaded objects, progress, and
		// error. On error neither setAssets nor _isInit runs, so OnRenderObject keeps skipping the
		// model.
		assetBundleLoader.loadAssets(_file, delegate(Object[] objects)
		{
			foreach(Object obj in objects)
			{
				// The kind of asset is chosen by substrings of its name. One object can match
				// several tests, and a later .moc match replaces an earlier one.
				if (obj.name.IndexOf(".moc") >= 0 && obj.GetType() == typeof(TextAsset))
				{
					// moc
					_moc = obj as TextAsset;
				}

				// Only .mtn assets whose name also contains "motions" are kept, because
				// startMotion looks them up by the full name "motions.<name>.mtn".
				if (obj.name.IndexOf(".mtn") >= 0 && obj.GetType() == typeof(TextAsset) && obj.name.IndexOf("motions") >= 0)
				{
					// モーション
					_motions.Add(obj as TextAsset);
				}

				if (obj.name.IndexOf(".exp.json") >= 0)
				{
					// 表情
					TextAsset jsonFile = obj as TextAsset;

					char[] buf = jsonFile.text.ToCharArray();
					L2DExpressionMotion motion = L2DExpressionMotion.loadJson(buf);

					// The key is the asset name with both markers removed, for example
					// "expressions.happy.exp.json" becomes "happy". Dictionary.Add throws if a
					// label repeats.
					string label = obj.name.Replace(".exp.json", string.Empty);
					label = label.Replace("expressions.", string.Empty);

					_expressions.Add(label, motion);
				}

				if (obj.name.IndexOf("pose.json") >= 0 && obj.GetType() == typeof(TextAsset))
				{
					// ポーズ
					Debug.Log("pose.json 取得");
					TextAsset textAsset = obj as TextAsset;
					// If more than one name contains pose.json, the last one wins.
					_poseBuf = textAsset.text.ToCharArray();
				}

				if (obj.GetType() == typeof(Texture2D))
				{
					// Textures keep bundle order, and setAssets binds list index i to model
					// texture slot i.
					_textures.Add(obj as Texture2D);
				}
			}

			// セットアップ
			setAssets();

			// 完了通知
			if (_onInitComplete != null)
			{
				// The completion callback runs before _isInit is set, so no frame is rendered
				// during the callback.
				_onInitComplete();
			}

			_isInit = true;
		}, delegate(float progress)
		{
			if (_onInit != null)
			{
				_onInit(progress);
			}
		}, delegate()
		{
			if (_onInitError != null)
			{
				_onInitError();
			}
		},
		isCrowd);
	}

	/**
	 * グラフィックサイズ設定
	 * @param size グラフィックサイズ
	 */
	public void setScale(float size)
	{
		gameObject.transform.localScale = new Vector3(size, size, size);
	}

	/**
	 * アセットの設定
	 */
	private void setAssets()
	{
		// モデル作成
		_live2DModel = Live2DModelUnity.loadModel(_moc.bytes);

		// モーション管理
		_motionMgr = new MotionQueueManager();
		_faceMotionMgr = new MotionQueueManager();

		// ポーズ作成
		_l2dPose = L2DPose.load(_poseBuf);

		for (int i = 0; i < _textures.Count; i++)
		{
			// Texture order sets the slot numbers, for example the second texture loaded goes to
			// slot 1.
			_live2DModel.setTexture(i, _textures[i]);
		}

		// モデルのUV値と座っ標を合わせるための行列作成
		float width = ((ALive2DModel)_live2DModel).getCanvasWidth();
		// Maps canvas units from 0 to width on both axes into clip space, with y flipped. For
		// width 1280, x 640 lands at the centre. OnRenderObject multiplies it by the transform's
		// localToWorldMatrix.
		_live2DCanvasPos = Matrix4x4.Ortho(0, width, width, 0, -50.0f, 50.0f);

		// The loader never assigns _physics, so physics runs only when this serialized field is
		// filled in the inspector.
		if (_physics != null)
		{
			// 物理演算
			_l2dPhysics = L2DPhysics.load(_physics.bytes);
		}
	}

	/**
	 * 描画
	 */
	public void draw()
	{
		// Live2D初期化
		Live2D.init();

		// 一度描画はしない必要がある
		if (_live2DModel.getRenderMode() == Live2D.L2D_RENDER_DRAW_MESH_NOW)
		{
			// Draws once immediately in DRAW_MESH_NOW mode, before activation lets OnRenderObject
			// draw every frame.
			_live2DModel.draw();
		}

		gameObject.SetActive(true);
	}

	/**
	 * 非表示
	 */
	public void hide()
	{
		gameObject.SetActive(false);
	}

	/**
	 * 削除
	 */
	public void destroy()
	{
		_live2DModel = null;
		// Clears only the model reference. dispose also clears the motion, blink, pose and physics
		// objects.
		Destroy(gameObject);
	}

	/**
	 * モーションの開始
	 * @param motionName モーション名
	 * @param isLoop ループするか
	 * @param isBack 終了後に待機モーションに戻すか
	 */
	public void startMotion(string motionName, bool isLoop = false, bool isBack = false)
	{
		// _isIdle is updated before the lookup, so it changes even if the motion turns out to be
		// missing.
		if (motionName == "idle")
		{
			_isIdle = true;
			isLoop = true;
		}
		else
		{
			_isIdle = false;
		}

		if (_motions.Count < 1)
		{
			return;
		}

		// A name such as "wave" matches the asset "motions.wave.mtn".
		TextAsset motionFile = _motions.Find(m => m.name == "motions." + motionName + ".mtn");

		if (motionFile == null)
		{
			Debug.Log("GreatMan motion not found : " + motionName);
			return;
		}

		// The motion is parsed again from its bytes on every call.
		_motion = Live2DMotion.loadMotion(motionFile.bytes);
		// モーションキューに入れてフェードアウトを指定できる
		_motion.setLoop(isLoop);
		_motionMgr.startMotion(_motion, false);
		Debug.Log("Start motion : " + motionName);

		if (isBack == true)
		{
			// With isBack set, a coroutine waits for the motion to end, restarts idle and then
			// calls _onFinishedMotion.
			StartCoroutine(checkFinishedMotion());
		}
	}

	/**
	 * モーションランダム開始
	 * @param onFinished モーション終了時に呼ばれるコールバック
	 */
	public void startMotionRandom(UnityAction onFinished)
	{
		_onFinishedMotion = onFinished;

		// Random.Range with int arguments excludes the maximum, so three motions give index 0, 1
		// or 2. The pick can be the motion already playing, or idle.
		int rnd = Random.Range(0, _motions.Count);	// ランダムに別のモーション選択
		TextAsset motionFile = _motions[rnd];
		_motion = Live2DMotion.loadMotion(motionFile.bytes);

		// モーションキューに入れてフェードアウトを指定できる
		_motionMgr.startMotion(_motion, false);
		// Always returns to idle afterwards and then calls onFinished.
		StartCoroutine(checkFinishedMotion());
	}

	/**
	 * 終了チェック
	 */
	private IEnumerator checkFinishedMotion()
	{
		// Waits one frame before it starts polling the queue.
		yield return null;
		Debug.Log(_motionMgr.isFinished());

		// Checks once per frame until the body queue reports it is finished.
		while (!_motionMgr.isFinished())
		{
			yield return null;
		}

		// ループに戻す
		startMotion("idle", true);

		// Each running coroutine calls the callback that is stored at the moment it finishes.
		if (_onFinishedMotion != null)
		{
			_onFinishedMotion();
		}
	}

	/**
	 * モーションの変更
	 * @param group モーショングループ
	 * @param index グループ内のインデックス値、0であれば1つ目
	 * @param prio モーション優先度
	 */
	public void changeMotion(string group, uint index, int prio)
	{
		// スライダー値がデフォルトになってしまうので、妥協
		startMotion(group);
	}

	/**
	 * モーションの有無
	 * @param motionName モーション名
	 * @return 有無
	 */
	public bool isExistMotion(string motionName)
	{
		TextAsset textAsset = _motions.Find(m => m.name == "motions." + motionName + ".mtn");

		if (textAsset == null)
		{
			Debug.Log("GreatMan motion not found : " + motionName);
			return false;
		}

		return true;
	}

	/**
	 * モーションの有無
	 * @param group モーショングループ
	 * @param index グループ内のインデックス値
	 * @return 有無
	 */
	public bool isExistMotion(string group, uint index)
	{
		string motionName = group;

		return true;
	}

	/**
	 * 表情変更
	 * @param name 表情名
	 */
	public void changeExpression(string name)
	{
		// changeFace does the same lookup and also logs the face it starts.
		if (_expressions.Count < 1)
		{
			return;
		}

		// ex)"happy" => "moca08.exp.json" (exp.jsonからmoca08と名前部分だけ抽出して格納)
		AMotion motion = null;

		if (_expressions.ContainsKey(name))
		{
			motion = _expressions[name];
		}

		if (motion == null)
		{
			Debug.Log("GreatMan expression not found : " + name);
			return;
		}

		// Uses the face queue, so the body motion keeps playing.
		_faceMotionMgr.startMotion(motion, false);
	}

	/**
	 * 表情変更
	 * @param faceLabel 表情名
	 */
	public void changeFace(string faceLabel)
	{
		if (_expressions.Count < 1)
		{
			return;
		}

		// ex)"happy" => "moca08.exp.json" (exp.jsonからmoca08と名前部分だけ抽出して格納)
		AMotion motion = null;

		if (_expressions.ContainsKey(faceLabel))
		{
			motion = _expressions[faceLabel];
		}

		if (motion == null)
		{
			Debug.Log("GreatMan expression not found : " + faceLabel);
			return;
		}

		Debug.Log("表情変更 : " + faceLabel);

		_faceMotionMgr.startMotion(motion, false);
	}

	/**
	* 表情の有無
	* @param expressionName 表情名
	* @return 有無
	*/
	public bool isExistExpression(string expressionName)
	{
		// ex)"happy" => "moca08.exp.json" (exp.jsonからmoca08と名前部分だけ抽出して格納)
		AMotion motion = null;

		// isExistFace below runs the same check.
		if (_expressions.ContainsKey(expressionName))
		{
			motion = _expressions[expressionName];
		}

		if (motion == null)
		{
			Debug.Log("GreatMan expression not found : " + expressionName);
			return false;
		}

		return true;
	}

	/**
	* 表情の有無
	* @param label ラベル
	* @return 有無
	*/
	public bool isExistFace(string label)
	{
		// ex)"happy" => "moca08.exp.json" (exp.jsonからmoca08と名前部分だけ抽出して格納)
		AMotion motion = null;

		if (_expressions.ContainsKey(label))
		{
			motion = _expressions[label];
		}

		if (motion == null)
		{
			Debug.Log("GreatMan expression not found : " + label);
			return false;
		}

		return true;
	}

	/**
	 * 口の開き具合を設定する
	 * @param mouthSize 口の開き具合
	 */
	public void setMouthOpenValue(float mouthSize)
	{
		// Only stored here. OnRenderObject applies it on the next frame if _isMouthControl is
		// true.
		_mouthSize = mouthSize;
	}

	/**
	 * モーションが終了しているかどうか
	 * @return 終了しているかどうか
	 */
	public bool isFinishedMotion()
	{
		// Checks the body queue only; expressions do not count.
		return _motionMgr.isFinished();
	}

	/**
	 * Update
	 */
	void Update()
	{
		// All per-frame parameter work happens in OnRenderObject.
		if (!_isInit)
		{
			return;
		}
	}

	/**
	 * OnRenderObject
	 */
	void OnRenderObject()
	{
		// 意図されたカメラとレンダリングカメラが一致しないとき立ち絵が一部のみ描写されつづけるのを防ぐ
		if (!Camera.current.name.Contains(_targetCameraName))
		{
			// This is a substring match, so a target of "Main" also passes a camera named
			// "MainCamera".
			return;
		}

		if (!_isInit)
		{
			return;
		}

		if (_live2DModel == null)
		{
			return;
		}

		_live2DModel.setMatrix(this.transform.localToWorldMatrix * _live2DCanvasPos);

		// Outside play mode the model is only updated and drawn, with no motions, blinking or
		// breathing.
		if (Application.isPlaying == false)
		{
			_live2DModel.update();

			// ゲーム中以外
			if (_live2DModel.getRenderMode() == Live2D.L2D_RENDER_DRAW_MESH_NOW)
			{
				_live2DModel.draw();
			}

			return;
		}

		// パラメータ更新
		if (!_isPause)
		{
			// 瞬き設定
			_eyeBlink.setParam(_live2DModel);

			// モーション設定
			if (_motionMgr != null)
			{
				_motionMgr.updateParam(_live2DModel);
			}

			// フェイスモーション設定
			if (_faceMotionMgr != null)
			{
				_faceMotionMgr.updateParam(_live2DModel);
			}

			// 呼吸のようなものを設定
			float t = UtSystem.getUserTimeMSec();
			// Breathing value from a sine wave: the period is 2π/0.002, about 3142 ms, and v moves
			// between 0 and 1, for example v is 0.5 when the sine is 0.
			float v = (float)(0.5 + 0.5 * System.Math.Sin(t * 0.002));
			_live2DModel.setParamFloat("PARAM_BREATH", v, 1f);

			if (_l2dPose != null)
			{
				// Steps run in a fixed order: blink, motion, face, breath, pose, physics, mouth,
				// then update. A later write to the same parameter overrides an earlier one.
				_l2dPose.updateParam(_live2DModel);
			}

			if (_l2dPhysics != null)
			{
				_l2dPhysics.updateParam(_live2DModel);
			}

			if (_isMouthControl)
			{
				_live2DModel.setParamFloat("PARAM_MOUTH_OPEN_Y", _mouthSize);
			}

			// モデルのアップデート
			_live2DModel.update();
		}

		// 描画
		if (_live2DModel.getRenderMode() == Live2D.L2D_RENDER_DRAW_MESH_NOW)
		{
			// Drawing still happens while paused, so the last pose stays on screen.
			_live2DModel.draw();
		}
	}

	/**
	 * 破棄
	 */
	public void dispose()
	{
		_eyeBlink = null;
		_motionMgr = null;
		_faceMotionMgr = null;
		_l2dPhysics = null;
		_l2dPose = null;
		_live2DModel = null;
		// Clears every helper before destroying the object, unlike destroy.
		Destroy(gameObject);
	}
}
