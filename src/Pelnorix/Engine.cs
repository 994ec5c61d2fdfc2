/*
 * Drives the engine's start-up as a state machine that is polled once per frame, then passes each
 * frame to the sequencer. Initialize records the camera, the parameters and the first scenario.
 * Each later Loading call fetches the body asset bundle, instantiates its prefab, sets up the
 * canvas and Z constants, and then works through a queue of LoadDataParam items one at a time.
 * Each item goes through a step function that starts a loader on its first call and polls it on
 * later calls. A finished scenario pushes its preload list onto the queue. Once the queue is empty
 * the Sequencer is initialized, Execute drives it, and Release tears everything down.
 */
namespace Pelnorix
{
    using Obsadex;
    using Mimir;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Pelnorix.FenvaVio;

    //================================================================
    /** エンジン */
    public sealed class Engine : KcIReleasable
    {
        //--------------------------------
        // ゲームオブジェクト名
        //--------------------------------
        const string GAMEOBJECT_NAME_BODY = "PelnorixEngine";
        /// <summary>
        /// Name of the child of the instantiated body prefab that Loading looks up; Live2D models
        /// are created beneath it and reset to its origin once loading ends.
        /// </summary>
        const string GAMEOBJECT_NAME_LIVE2D_ROOT = "Live2D Root";

        //--------------------------------
        // 列挙定義
        //--------------------------------
        /** 読み込み状態 */
        enum LOAD_STATE
        {
            /** 素体アセット読み込み */
            LOAD_BODY_ASSET,

            /** 素体アセット読み込み中 */
            LOADING_BODY_ASSET,

            /** キューからパック取得 */
            LOAD_QUEUE_ITEM,

            /** キューからパック取得中 */
            LOADING_QUEUE_ITEM,

            /** 終了 */
            END,
        }

        /** Z値種別 */
        public enum Z_TYPE
        {
            /// <summary>
            /// GetZ multiplies each member's ordinal by the Z step, so declaration order is depth
            /// order: VIEW_OVERLAP (1) sits one step from the base and VIEW_BG_FIX (12) sits twelve
            /// steps away. Inserting or reordering members shifts every later layer.
            /// </summary>
            ZERO = 0,

            VIEW_OVERLAP,

            VIEW_TEXT_RETURN_MARK,

            CANVAS_NAME,
            CANVAS_MSG_1,
            CANVAS_MSG_2,
            CANVAS_MSG_3,

            VIEW_TEXT_NAME_AREA,
            VIEW_TEXT_TEXT_AREA,

            /// <summary>
            /// Front (ordinal 9) is declared before back (10), so the front character gets the
            /// smaller offset from the Z base.
            /// </summary>
            L2D_CHARA_FRONT,
            L2D_CHARA_BACK,

            VIEW_BG_WORK,
            VIEW_BG_FIX,

        }

        /// <summary>
        /// One queued load request. type picks the map checked in prvIsExistInMap and the step
        /// function returned by prvGetLoadFunc, fileName builds the source path, and registerName
        /// is the key the loaded object is stored under in the Resource maps.
        /// </summary>
        private class LoadDataParam
        {
            public LoadDataParam( string i_Type, string i_FileName, string i_RegisterName )
            {
                this.type = i_Type;
                this.fileName = i_FileName;
                this.registerName = i_RegisterName;
            }
            public string type
            {
                get;
                set;
            }
            public string fileName
            {
                get;
                set;
            }
            public string registerName
            {
                get;
                set;
            }

        }


        //--------------------------------
        // 定数定義
        //--------------------------------

        /** Z値の基準値と刻み */
        private static float mst_ZBase;
        /// <summary>
        /// Static, so every Engine instance and the static GetZ share them. Both stay 0, so GetZ
        /// returns 0, until some engine's Loading has loaded its body asset and copied ZBase and
        /// ZStep from its InitParam.
        /// </summary>
        private static float mst_ZStep;

        /** 進捗(素体アセット) */
        const float PROGRESS_BODY_ASSET = 0.1f;

        /** 進捗(部品ごとに0.05づつ増やす) */
        const float PROGRESS_PARTS_STEP = 0.05f;

        /** 進捗(部品読み込みでは0.95まで) */
        const float PROGRESS_PARTS_MAX = 0.95f;

        //--------------------------------
        // メンバ変数
        //--------------------------------

        /** メインカメラ */
        private Camera m_ref_MainCamera;


        /** 読み込み状態 */
        private LOAD_STATE m_LoadState = LOAD_STATE.END;

        /** 素体初期化パラメータ */
        private InitParam m_PelnorixInitParam;

        /** 開始シナリオ名 */
        private string m_BeginScenarioName;

        /** 進捗 */
        private float m_InitProgress;

        /** シーケンサ有効状態 */
        private bool m_bEnableSequencer = true;

        /** 初期化済み状態 */
        private bool m_bInitialized;

        /** シーケンサリソース */
        private Resource m_SeqResource;

        /** シーケンサ */
        private Sequencer m_Sequencer;

        /** 素体ゲームオブジェクト プレハブをインスタンス化したもの */
        private GameObject m_goBody;

        /** Live2DモデルルートGameObject */
        private GameObject m_ref_goLive2DRoot;


        /** WW作業:素体アセットローダー */
        private PelnorixBundleLoader m_work_BodyABLoader;

        /** WW作業:読み込みパラメータキュー */
        private Queue<LoadDataParam> m_work_qLoadParam;

        /** WW作業:今回の読み込みパラメータ */
        private LoadDataParam m_work_NowLoadParam;

        /** WW作業:読み込み関数 */
        private Func<LoadDataParam, Boolean> m_work_LoadFunc;

        /** WW作業:読み込みパラメータカウント */
        private uint m_work_LoadParamCount;

        /** WW作業:ロードオブジェクト */
        private System.Object m_work_oLoadObject;


        /// <summary>
        /// The sequencer is created here but only receives its camera, body object and resources
        /// when Loading finishes. It starts enabled, and only Pause turns it off.
        /// </summary>
        public Engine()
        {

            this.m_Sequencer = new Sequencer();
            this.m_bEnableSequencer = true;
        }


        //----------------------------------------------------------------
        /** */
        private void prvSetupCanvas()
        {
            // Expects the body prefab to have a direct child named Canvas that carries both a
            // Canvas and a CanvasScaler. Find returns null otherwise, and the gameObject access
            // then throws.
            GameObject goCanvas = m_goBody.transform.Find( "Canvas" ).gameObject;

            Canvas cs_Canvas = goCanvas.GetComponent<Canvas>();
            CanvasScaler cs_CanvasScaler = goCanvas.GetComponent<CanvasScaler>();

            cs_Canvas.renderMode = RenderMode.ScreenSpaceCamera;
            cs_Canvas.worldCamera = m_ref_MainCamera;
            // planeDistance is measured from the camera, so negating the camera's z places the
            // canvas plane at world z 0 for an unrotated camera looking along +z; a camera at z
            // -10 gives distance 10.
            cs_Canvas.planeDistance = -m_ref_MainCamera.transform.position.z;

            cs_CanvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Lays out the UI against a 640 by 1136 reference. Expand mode enlarges the canvas
            // along whichever axis the screen's aspect ratio exceeds, so the canvas is never
            // smaller than the reference area.
            cs_CanvasScaler.referenceResolution = new Vector2( 640f, 1136f );
            cs_CanvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            cs_CanvasScaler.referencePixelsPerUnit = 1f;

        }


        //----------------------------------------------------------------
        /**
         * 読み込み済みマップの中から指定したパラメータと一致するオブジェクトがいるか調べる.
         * いる場合: true.
         * いない場合: false.
         */
        private Boolean prvIsExistInMap( LoadDataParam i_LoadDataParam )
        {
            // Loading calls this to skip requests whose registerName is already registered, so an
            // asset named by several preload lists loads only once.
            string type = i_LoadDataParam.type;
            Boolean result = false;

            // Live2D models are checked by registerName, the key prvLoad_CHAR_LIVE2D stores them
            // under.
            if ( "char_live2d" == type )
            {
                if ( true == m_SeqResource.live2dMap.ContainsKey( i_LoadDataParam.registerName ) )
                {
                    result = true;
                }
            }
            else
            {
                // bgm, se and voice share soundMap, so a register name already used by one sound
                // type counts as loaded for the others. An unrecognised type leaves result false,
                // and the request goes on to prvGetLoadFunc.
                string key = i_LoadDataParam.registerName;
                switch ( type )
                {
                    case "scenario":
                        result = m_SeqResource.scenarioMap.ContainsKey( key );
                        break;
                    case "img_bg":
                        result = m_SeqResource.imgBGMap.ContainsKey( key );
                        break;
                    case "bgm":
                        result = m_SeqResource.soundMap.ContainsKey( key );
                        break;
                    case "se":
                        result = m_SeqResource.soundMap.ContainsKey( key );
                        break;
                    case "voice":
                        result = m_SeqResource.soundMap.ContainsKey( key );
                        break;

                }
            }

            return result;
        }


        //----------------------------------------------------------------
        /**
         * 引数に合った読み込み用関数を返す
         */
        private Func<LoadDataParam, Boolean> prvGetLoadFunc( LoadDataParam i_LoadDataParam )
        {
            // Every returned function follows the same contract: it is called repeatedly with the
            // same param and returns true while still working, false once its result is stored.
            // For an unknown type this returns null; Loading then stays in LOAD_QUEUE_ITEM, so the
            // request is dropped and the next call dequeues the one after it.
            Func<LoadDataParam, Boolean> func = null;

            switch ( i_LoadDataParam.type )
            {
                case "scenario":
                    func = prvLoad_SCENARIO;
                    break;
                case "img_bg":
                    func = prvLoad_IMG_BG;
                    break;
                case "char_live2d":
                    func = prvLoad_CHAR_LIVE2D;
                    break;
                case "bgm":
                    func = prvLoad_BGM;
                    break;
                case "se":
                    func = prvLoad_SE;
                    break;
                case "voice":
                    func = prvLoad_VOICE;
                    break;

            }

            return func;
        }



        //----------------------------------------------------------------
        /**
         * WWWによる読み込みを行う(一部品分)
         * 処理が終わっている場合: false.
         * 終わっていない場合: true
         */
        private Boolean prvLoadPartsWWW( string i_Path,
                                         string i_FileName,
                                         Action<WWW> i_funcCB )
        {
            // Step 0 starts a WWW request for path plus file name and parks it in
            // m_work_oLoadObject. Step 1 polls it: it throws IOException with the WWW error text,
            // or on completion passes the request to the callback, disposes it and returns false.
            // m_work_LoadParamCount must be 0 on the first call, which Loading sets before each
            // queued item.
            WWW www = null;
            Boolean result = true;

            switch ( m_work_LoadParamCount )
            {
                case 0:
                    string url = i_Path + i_FileName;
                    MmLogUtil.stfDebugLog( "[Engine::prvLoadPartsWWW] " + url );
                    www = new WWW( url );
                    m_work_oLoadObject = www;
                    ++m_work_LoadParamCount;

                    break;
                case 1:
                    www = (WWW)m_work_oLoadObject;
                    // The error is checked before isDone, so a failed request throws instead of
                    // reaching the callback.
                    if ( false == string.IsNullOrEmpty( www.error ) )
                    {
                        throw new IOException( www.error );
                    }
                    else if ( true == www.isDone )
                    {
                        i_funcCB( www );
                        www.Dispose();
                        www = null;
                        result = false;
                    }
                    break;

            }

            return result;
        }


        //----------------------------------------------------------------
        /**
         * PelnorixBundleLoaderによる読み込みを行う(一部品分)
         * 処理が終わっている場合: false.
         * 終わっていない場合: true
         */
        private Boolean prvLoadPartsBundle( string i_Path,
                                            string i_FileName,
                                            Action<PelnorixBundleLoader> i_funcCB )
        {
            PelnorixBundleLoader loader = null;
            Boolean result = true;

            // Same two-step contract as prvLoadPartsWWW, driven by m_work_LoadParamCount: step 0
            // starts a PelnorixBundleLoader, and later calls poll it while the count stays at 1.
            switch ( m_work_LoadParamCount )
            {
                case 0:
                    // Only the bare file name survives, with its extension replaced:
                    // "img/bg01.png" becomes "bg01.bin". That name is appended directly to i_Path,
                    // so i_Path must end with its own separator.
                    string fileNameWithoutExtension = Path.GetFileNameWithoutExtension( i_FileName ) + ".bin";
                    string path = i_Path + fileNameWithoutExtension;

                    MmLogUtil.stfDebugLog( "[Engine::prvLoadPartsBundle] " + path );

                    loader = new PelnorixBundleLoader();
                    loader.Start( path );
                    m_work_oLoadObject = loader;
                    ++m_work_LoadParamCount;

                    break;
                case 1:
                    loader = (PelnorixBundleLoader)m_work_oLoadObject;
                    if ( true == loader.IsError() )
                    {
                        string errorFileNameWithoutExtension = Path.GetFileNameWithoutExtension( i_FileName ) + ".bin";
                        string errorPath = i_Path + errorFileNameWithoutExtension;

                        MmLogUtil.stfDebugLog( "[Engine::prvLoadPartsBundle] error " + errorPath );
                        // The exception carries no message; the failing path appears only in the
                        // debug log.
                        throw new IOException();
                    }
                    else if ( true == loader.IsLoaded() )
                    {
                        // The callback receives the loader itself and pulls the loaded objects
                        // from it with GetDatas.
                        i_funcCB( loader );
                        result = false;
                    }
                    break;

            }

            return result;
        }


        //----------------------------------------------------------------
        /**
         * PelnorixLive2DLoaderによる読み込みを行う(一部品分)
         * 処理が終わっている場合: false.
         * 終わっていない場合: true
         */
        private Boolean prvLoadPartsLive2D( string i_FileName,
                                            Action<PelnorixLive2DLoader> i_funcCB )
        {
            PelnorixLive2DLoader loader = null;
            Boolean result = true;

            switch ( m_work_LoadParamCount )
            {
                case 0:
                    // The extension is dropped and the rest names the Live2D asset. The model is
                    // created under m_ref_goLive2DRoot, so this can only run after the body prefab
                    // has been instantiated.
                    string assetName = Path.GetFileNameWithoutExtension( i_FileName );

                    MmLogUtil.stfDebugLog( "[Engine::prvLoadPartsLive2D] " + assetName );

                    loader = new PelnorixLive2DLoader();
                    loader.Start( m_ref_goLive2DRoot, assetName );
                    m_work_oLoadObject = loader;
                    ++m_work_LoadParamCount;

                    break;
                case 1:
                    loader = (PelnorixLive2DLoader)m_work_oLoadObject;
                    if ( true == loader.IsError() )
                    {
                        MmLogUtil.stfDebugLog( "[Engine::prvLoadPartsLive2D] LoadError " + i_FileName );
                        throw new IOException();
                    }
                    else if ( true == loader.IsLoaded() )
                    {
                        // The callback receives the loader, whose model was created under the
                        // Live2D root in step 0.
                        i_funcCB( loader );
                        result = false;
                    }
                    break;

            }

            return result;
        }


        //----------------------------------------------------------------
        /**
         * シナリオの読み込みを行う(一部品分)
         * 処理が終わっている場合: false.
         * 終わっていない場合: true
         */
        private Boolean prvLoad_SCENARIO( LoadDataParam i_LoadDataParam )
        {
            // Step 0 creates and starts a ScenarioLoader. Step 1 repeats while it reports
            // NOW_LOADING and registers it on LOADED.
            ScenarioLoader loader = null;
            Boolean result = true;

            switch ( m_work_LoadParamCount )
            {
                case 0:
                    // シナリオ読み込み処理
                    loader = new ScenarioLoader();
                    // Host and scenario path are passed separately because ScenarioLoader appends
                    // a version query only when the host contains http.
                    loader.Initialize( m_PelnorixInitParam.pathBundleHost, m_PelnorixInitParam.pathScenario + i_LoadDataParam.fileName );
                    m_work_oLoadObject = loader;
                    ++m_work_LoadParamCount;

                    UnityEngine.Debug.Log( m_PelnorixInitParam.pathBundleHost + m_PelnorixInitParam.pathScenario + i_LoadDataParam.fileName );

                    break;
                case 1:
                    loader = m_work_oLoadObject as ScenarioLoader;
                    ScenarioLoader.LOAD_RESULT ret = loader.Loading();
                    if ( ScenarioLoader.LOAD_RESULT.LOADED == ret )
                    {
                        // The loader itself is stored, and its parsed command pack stays reachable
                        // through it.
                        m_SeqResource.scenarioMap[i_LoadDataParam.registerName] = loader;

                        // シナリオ読み込み終了時にプリロードも行う
                        prvSeachPreloadAndAddLoadParam( loader.GetCmdPack() );

                        result = false;
                    }
                    else if ( ScenarioLoader.LOAD_RESULT.ERROR == ret )
                    {
                        MmLogUtil.stfDebugLog( "[Engine::Loading] " + loader.GetError() );
                        // The error text goes only to the debug log; the exception propagates out
                        // of Loading to its caller.
                        throw new IOException();
                    }


                    break;
            }

            return result;
        }


        //----------------------------------------------------------------
        /**
         * 渡されたコマンドパックのプリロードリストから読み込みパラメータを作り、読み込みキューに追加する.
         */
        private void prvSeachPreloadAndAddLoadParam( Dictionary<String, System.Object> i_dicCmdPack )
        {
            // Expects the pack to hold a preload_list array of objects, each with type, file_name
            // and register_name strings. A missing preload_list key throws KeyNotFoundException
            // from the dictionary indexer, and an empty list enqueues nothing.
            List<System.Object> list = i_dicCmdPack["preload_list"] as List<System.Object>;

            int count = list.Count;
            Int32 i = 0;
            Dictionary<string, System.Object> d = null;
            String fileName = null;
            String registerName = null;
            String type = null;

            for ( i = 0; i < count; ++i )
            {
                d = list[i] as Dictionary<string, System.Object>;
                type = d["type"] as string;
                fileName = d["file_name"] as string;
                registerName = d["register_name"] as string;
                m_work_qLoadParam.Enqueue( new LoadDataParam( type, fileName, registerName ) );
            }
        }


        //----------------------------------------------------------------
        /**
         * 背景画像の読み込みを行う(一部品分)
         * 処理が終わっている場合: false.
         * 終わっていない場合: true
         */
        private Boolean prvLoad_IMG_BG( LoadDataParam i_LoadDataParam )
        {

            return prvLoadPartsBundle( m_PelnorixInitParam.pathData,
                            i_LoadDataParam.fileName,
                            (loader) =>
                            {
                                // Only the first object of the bundle is used and cast to
                                // Texture2D, so background bundles must hold the texture first.
                                System.Object[] oa = loader.GetDatas();
                                m_SeqResource.imgBGMap[i_LoadDataParam.registerName] = (Texture2D)oa[0];
                            } );
        }


        //----------------------------------------------------------------
        /**
         * 読み込み完了時に移動させるならそれ以前に、実体化を完了しなければならない
         * したがって、この関数内でLive2Dモデルの位置を0,0,0に初期化する
         */
        private void prvInitializeLive2DModelPos()
        {
            // Only direct children of the Live2D root are moved, because the Transform enumerator
            // does not descend further. Loading calls this once, after the last queued item and
            // before the sequencer is initialized.
            Vector3 vc = new Vector3( 0f, 0f, 0f );

            foreach ( Transform t in m_ref_goLive2DRoot.transform )
            {
                t.localPosition = vc;
            }
        }


        //----------------------------------------------------------------
        /**
         * Live2D立ち絵の読み込みを行う(一部品分)
         * 処理が終わっている場合: false.
         * 終わっていない場合: true
         */
        private Boolean prvLoad_CHAR_LIVE2D( LoadDataParam i_LoadDataParam )
        {
            return prvLoadPartsLive2D( i_LoadDataParam.fileName,
                                       (loader) =>
                                       {
                                           GreatMan greatMan = loader.GetLive2DModel();
                                           // The GameObject is renamed to the register name, so
                                           // the object under the Live2D root and its live2dMap
                                           // key match.
                                           greatMan.gameObject.name = i_LoadDataParam.registerName;
                                           m_SeqResource.live2dMap[i_LoadDataParam.registerName] = greatMan;
                                       } );
        }


        //----------------------------------------------------------------
        /**
         * BGM読み込みを行う(一部品分)
         * 処理が終わっている場合: false.
         * 終わっていない場合: true
         */
        private Boolean prvLoad_BGM( LoadDataParam i_LoadDataParam )
        {
            return prvLoadPartsBundle( m_PelnorixInitParam.pathData,
                                       i_LoadDataParam.fileName,
                                       (loader) =>
                                       {
                                           System.Object[] oa = loader.GetDatas();
                                           // The first bundle object is cast to AudioClip, renamed
                                           // to the register name and stored in the single
                                           // soundMap that BGM, SE and voice share.
                                           AudioClip a = (AudioClip)oa[0];
                                           a.name = i_LoadDataParam.registerName;
                                           m_SeqResource.soundMap[i_LoadDataParam.registerName] = a;
                                       } );
        }


        //----------------------------------------------------------------
        /**
         * SE読み込みを行う(一部品分)
         * 処理が終わっている場合: false.
         * 終わっていない場合: true
         */
        private Boolean prvLoad_SE( LoadDataParam i_LoadDataParam )
        {
            // Differs from prvLoad_BGM only in being the function selected for the se type; the
            // clip lands in the same soundMap.
            return prvLoadPartsBundle( m_PelnorixInitParam.pathData,
                                       i_LoadDataParam.fileName,
                                       (loader) =>
                                       {
                                           System.Object[] oa = loader.GetDatas();
                                           AudioClip a = (AudioClip)oa[0];
                                           a.name = i_LoadDataParam.registerName;
                                           m_SeqResource.soundMap[i_LoadDataParam.registerName] = a;
                                       } );
        }


        //----------------------------------------------------------------
        /**
         * 声読み込みを行う(一部品分)
         * 処理が終わっている場合: false.
         * 終わっていない場合: true
         */
        private Boolean prvLoad_VOICE( LoadDataParam i_LoadDataParam )
        {
            // Selected for the voice type; otherwise identical to prvLoad_BGM and prvLoad_SE.
            return prvLoadPartsBundle( m_PelnorixInitParam.pathData,
                                       i_LoadDataParam.fileName,
                                       (loader) =>
                                       {
                                           System.Object[] oa = loader.GetDatas();
                                           AudioClip a = (AudioClip)oa[0];
                                           a.name = i_LoadDataParam.registerName;
                                           m_SeqResource.soundMap[i_LoadDataParam.registerName] = a;
                                       } );
        }


        //================================
        // パブリックメソッド
        //================================

        //----------------------------------------------------------------
        /**
         * 初期化
         */
        public void Initialize( Camera i_Camera, InitParam i_PelnorixInitParam, String i_BeginScenarioName )
        {
            // Only records its arguments and arms the state machine; nothing is loaded until
            // Loading is called. Before the first Initialize the state is END and Loading does
            // nothing. Clearing the flag makes IsInitialized report false during a reload.
            this.m_bInitialized = false;

            this.m_ref_MainCamera = i_Camera;
            this.m_PelnorixInitParam = i_PelnorixInitParam;
            this.m_BeginScenarioName = i_BeginScenarioName;
            this.m_InitProgress = 0.0f;

            this.m_LoadState = LOAD_STATE.LOAD_BODY_ASSET;
        }

        
        //----------------------------------------------------------------
        /**
         * 解放
         */
        public void Release()
        {
            // Releases the sequencer and resources, then destroys the instantiated body, which in
            // Unity also destroys its child objects such as the Canvas and the Live2D root.
            this.m_work_qLoadParam = null;

            KcObjectUtil.stfSafeRelease<Sequencer>( ref this.m_Sequencer );
            KcObjectUtil.stfSafeRelease<Resource>( ref this.m_SeqResource );

            this.m_PelnorixInitParam = null;

            this.m_ref_MainCamera = null;
            this.m_ref_goLive2DRoot = null;

            MmObjectUtil.stfSafeDestroy<GameObject>( ref this.m_goBody );

            m_work_BodyABLoader = null;
            this.m_bInitialized = false;
        }


        //----------------------------------------------------------------
        /**
         * 読み込み
         */
        public Boolean Loading()
        {
            // Call once per frame until it returns true; each call does at most one state's work.
            // A loader failure is thrown out of this method as an IOException, and the state is
            // not advanced.
            Boolean result = false;

            switch ( m_LoadState )
            {
                case LOAD_STATE.LOAD_BODY_ASSET:
                    // pathData is concatenated directly with the body file name; unlike queued
                    // bundles, this name keeps its extension.
                    string bodyAssetUrl = m_PelnorixInitParam.pathData+ m_PelnorixInitParam.bodyAssetFileName;
                    MmLogUtil.stfDebugLog("[Engine::Loading] Load bodyAssetBundle " + bodyAssetUrl);

                    m_work_BodyABLoader = new PelnorixBundleLoader();
                    m_work_BodyABLoader.Start( bodyAssetUrl );
                    m_LoadState = LOAD_STATE.LOADING_BODY_ASSET;

                    break;

                // While the bundle downloads, progress is the loader's own progress scaled into 0
                // to 0.1; a loader progress of 0.5 reports 0.05.
                case LOAD_STATE.LOADING_BODY_ASSET:
                    if ( true == m_work_BodyABLoader.IsError() )
                    {
                        throw new System.IO.IOException();
                    }
                    else if ( true == m_work_BodyABLoader.IsLoaded() )
                    {
                        // Resource receives the three volumes and every object from the body
                        // bundle, and the prefab instantiated next is read from it.
                        m_SeqResource = new Resource(m_BeginScenarioName,
                                                     m_PelnorixInitParam.bgmVolume,
                                                     m_PelnorixInitParam.seVolume,
                                                     m_PelnorixInitParam.voiceVolume,
                                                     m_work_BodyABLoader.GetDatas());
                        // The instance, not the bundle's prefab, is renamed and configured, and
                        // the instance is what Release destroys.
                        m_goBody = UnityEngine.Object.Instantiate<GameObject>( m_SeqResource.bodyGO_Pelnorix );
                        m_goBody.name = GAMEOBJECT_NAME_BODY;

                        // FindChild searches the instance's direct children, so Live2D Root must
                        // sit directly under the prefab root.
                        m_ref_goLive2DRoot = m_goBody.transform.FindChild( GAMEOBJECT_NAME_LIVE2D_ROOT ).gameObject;

                        prvSetupCanvas();

                        // The Z constants are static, so a second engine reaching this point
                        // overwrites the values GetZ returns for all engines.
                        mst_ZBase = m_PelnorixInitParam.ZBase;
                        mst_ZStep =  m_PelnorixInitParam.ZStep;

                        // 読み込みパラメータキュー
                        m_work_qLoadParam = new Queue<LoadDataParam>();

                        // 開始とするシナリオを格納
                        m_work_qLoadParam.Enqueue( new LoadDataParam( "scenario", m_BeginScenarioName, m_BeginScenarioName ) );

                        // 読み込み進捗を設定
                        m_InitProgress = PROGRESS_BODY_ASSET;
                    

                        // キュー読み込みモードへ
                        m_LoadState = LOAD_STATE.LOAD_QUEUE_ITEM;

                    }
                    else
                    {
                        // 進捗を取る
                        m_InitProgress = m_work_BodyABLoader.GetProgress() * PROGRESS_BODY_ASSET;
                    }
                    break;

                case LOAD_STATE.LOAD_QUEUE_ITEM:
                    // Dequeues until it finds a request not yet registered or the queue runs dry.
                    // Requests already registered are dropped with only a debug log of their file
                    // name.
                    for ( ; ; )
                    {
                        if ( 0 >= m_work_qLoadParam.Count )
                        {
                            m_work_NowLoadParam = null;
                            break;
                        }

                        m_work_NowLoadParam = m_work_qLoadParam.Dequeue();

                        if ( false == prvIsExistInMap( m_work_NowLoadParam ) )
                        {
                            break;
                        }

                        UnityEngine.Debug.Log( m_work_NowLoadParam.fileName );
                    }

                    if ( null != m_work_NowLoadParam )
                    {
                        // Each started request adds 0.05 on top of the body asset's 0.1, capped at
                        // 0.95 so that only completion reports 1. After 17 requests progress is
                        // 0.1 + 17 × 0.05 = 0.95, and it stays there.
                        m_InitProgress += PROGRESS_PARTS_STEP;
                        if ( m_InitProgress > PROGRESS_PARTS_MAX )
                        {
                            m_InitProgress = PROGRESS_PARTS_MAX;
                        }
                        // 読み込み関数を取得
                        m_work_LoadFunc = prvGetLoadFunc( m_work_NowLoadParam );
                        if ( null != m_work_LoadFunc )
                        {
                            // The step counter restarts at 0 so the chosen function begins with
                            // its start step.
                            m_work_LoadParamCount = 0;
                            m_LoadState = LOAD_STATE.LOADING_QUEUE_ITEM;
                        }
                    }
                    else
                    {
                        // Queue empty: Live2D models are reset to their root's origin and the work
                        // state is cleared; only then is the sequencer initialized with the loaded
                        // resources.
                        this.prvInitializeLive2DModelPos();

                        m_work_qLoadParam = null;
                        m_work_NowLoadParam = null;
                        m_work_LoadFunc = null;
                        m_work_LoadParamCount = 0;
                        m_work_oLoadObject = null;

                        m_Sequencer.Initialize(m_ref_MainCamera, m_goBody, m_SeqResource);
                        m_InitProgress = 1f;
                        m_bInitialized = true;
                        // This is the only path that returns true, and it runs once; later calls
                        // find END and return false.
                        result = true;
                        m_LoadState = LOAD_STATE.END;
                    }

                    break;

                case LOAD_STATE.LOADING_QUEUE_ITEM:
                    // Runs one step of the current item; when the step reports done, the next call
                    // goes back to the queue.
                    if ( false == m_work_LoadFunc.Invoke( m_work_NowLoadParam ) )
                    {
                        m_LoadState = LOAD_STATE.LOAD_QUEUE_ITEM;
                    }
                    break;
            }

            return result;
        }


        //----------------------------------------------------------------
        /**
         * 実行
         */
        public Boolean Execute()
        {
            // While paused, the sequencer is skipped and true is returned.
            Boolean is_Exec = true;

            if ( true == m_bEnableSequencer )
            {
                is_Exec = m_Sequencer.Execute();
            }

            return is_Exec;
        }


        //----------------------------------------------------------------
        /**
         * ポーズ状態の切り替え
         */
        public void Pause( Boolean i_bPause )
        {
            this.m_bEnableSequencer = !i_bPause;
        }


        //----------------------------------------------------------------
        /**
         * 初期化の進捗状態を返す
         * 値域: [0f, 1f]
         */
        public float GetInitProgress()
        {
            return m_InitProgress;
        }


        //----------------------------------------------------------------
        /**
         * 初期化済みの状態か返す.
         */
        public Boolean IsInitialized()
        {
            // Set only when Loading finishes; Initialize and Release clear it.
            return m_bInitialized;
        }


        //----------------------------------------------------------------
        /**
         * Z値を返す
         */
        public static float GetZ( Z_TYPE i_Z )
        {
            // The Z_TYPE ordinal scales the step: with ZBase 10 and ZStep 0.5, CANVAS_MSG_1
            // (ordinal 4) gives 10 + 4 × 0.5 = 12.
            return mst_ZBase + (int)i_Z * mst_ZStep;
        }

    }
}
