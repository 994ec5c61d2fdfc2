/* ------------------------------------------------------------------------- */
/* ViewText.cs
/* ------------------------------------------------------------------------- */
using UnityEngine;

namespace Pelnorix.FenvaVio
{
    /// <summary>
    /// Drives a message window. Initialize binds existing Canvas children of the parent: a name
    /// label, the message lines and two window images. It also builds a return mark. AddText then
    /// reveals text one character at a time, and Execute advances the reveal on each call.
    /// Initialize must run before any other member, and after Release the references are null
    /// again.
    /// </summary>
    public sealed class ViewText : Obsadex.KcIReleasable
    {
        /* ----------------------------------------------------------------- */
        // private
        private const string GAMEOBJECT_NAME = "ViewText";

        /// <summary>
        /// Number of message lines. zTypeList in Initialize needs one Z type per line, and the
        /// Canvas must hold TextMessage1 up to TextMessageN, so raising this means growing both.
        /// </summary>
        private const int TF_LINE_MAX = 3;
        private const float TF_X = 0f;  // X座標
        private const float TF_NAME_Y = -370;   // Y座標
        private const float TF_MSG_Y_BASE = -420f;  // Y座標
        private const float TF_MSG_Y_STEP = 34f;    // Y座標
        private const int TF_FONT_SIZE = 25;    // フォントサイズ
        private const float TF_WIDTH = 608;     // テキストエリアの横幅
        private const float TF_HEIGHT = 65;     // テキストエリアの縦幅

        /// <summary>
        /// Positions of the name window image and the message window image, passed to
        /// prvSetupImage; the message window also uses TF_X.
        /// </summary>
        private const float TF_NAME_AREA_X = -180f;
        private const float TF_NAME_AREA_Y = -352f;
        private const float TF_TEXT_AREA_Y = -440f;

        /// <summary>
        /// RETM_X and RETM_Y are applied to the return mark's parent body in prvSetupReturnMark,
        /// not to the mark itself.
        /// </summary>
        private const float RETM_X = 280;   // X座標
        private const float RETM_Y = -470f; // Y座標
        /// <summary>
        /// Uniform X and Y scale for the instantiated mark; the Z scale stays 1.
        /// </summary>
        private const float RET_SCALE = 100f;    // スケール

        /// <summary>
        /// Step that Execute runs on each call. True means keep calling; false means the step has
        /// finished and Execute drops it.
        /// </summary>
        private delegate System.Boolean dgExec();

        /* As object */
        private GameObject m_goBody;

        /* As GameObject */
        private GameObject m_goCanvas;
        /// <summary>
        /// Instantiated child of m_goBody, hidden by Initialize until ShowReturnMark(true) is
        /// called.
        /// </summary>
        private GameObject m_goReturnMark;

        /* As UI.Text */
        private UnityEngine.UI.Text m_ref_TextName;         // 名前表示用
        /// <summary>
        /// One Text per message line, with index 0 as the top line; m_CurrentLineIndex picks which
        /// one receives characters.
        /// </summary>
        private System.Collections.Generic.List<UnityEngine.UI.Text> m_vTextField;    // テキスト表示用

        /* As Delegate */
        private dgExec m_funcExec;

        /* As Instance */
        private AddTextParam m_AddTextParam;                // テキスト追加用
 
        /* As UI.Image */
        private UnityEngine.UI.Image m_ref_baseName;     // 名前ウィンドウ
        private UnityEngine.UI.Image m_ref_TextWindow;      // テキストウィンドウ

        /* As Numeric */
        private int m_CurrentLineIndex;

        /* As String */
        private string m_CurrentAddWord;

        /// <summary>
        /// Phase of the return mark's bob, cycling 0, 15, ..., 165. It starts at 0 as a default
        /// field value.
        /// </summary>
        private int m_ReturnLoop;

        /* ----------------------------------------------------------------- */
        private sealed class AddTextParam : Obsadex.KcIReleasable
        {
            public AddTextParam()
            {
                /* Do nothing */
            }

            public System.String text        { get; private set; }
            public System.Int64  speedMS     { get; private set; }
            /// <summary>
            /// Position of the next character of text to reveal; it equals text.Length once
            /// everything has been shown.
            /// </summary>
            public System.Int32  index       { get; set; }
            /// <summary>
            /// Time of the last reveal step, or of Initialize. A step fires once the elapsed time
            /// reaches speedMS.
            /// </summary>
            public System.Int64  beginTimeMS { get; set; }

            public void Initialize(System.String i_Text, System.Int64 i_SpeedMS)
            {
                this.text        = i_Text;
                this.speedMS     = i_SpeedMS;
                this.index       = 0;
                // Because the clock starts here, the first character appears only after one full
                // speedMS interval.
                this.beginTimeMS = Obsadex.KcTimeUtil.stfGetNowMS();
            }

            public void Release()
            {
                // Only the text reference is dropped; index and timing values stay until the next
                // Initialize.
                this.text = null;
            }
        }

        /* ----------------------------------------------------------------- */
        public ViewText()
        {
            /* Do nothing */
        }

        /* ----------------------------------------------------------------- */
        private UnityEngine.UI.Text prvSetupTextArea(UnityEngine.GameObject  i_Parent, 
                                                     System.String           i_Name, 
                                                     System.Single         i_X,
                                                     System.Single         i_Y,
                                                     Pelnorix.Engine.Z_TYPE i_ZType,
                                                     System.Single         i_Width,
                                                     System.Single         i_Height,
                                                     System.Int32          i_FontSize)
        {
            // Both Find calls expect the named children to exist; a missing Canvas or text object
            // makes the .gameObject access throw a NullReferenceException.
            UnityEngine.GameObject goCanvas     = i_Parent.transform.Find("Canvas").gameObject;
            UnityEngine.GameObject goText       = goCanvas.transform.Find(i_Name).gameObject;
            UnityEngine.RectTransform rectTf    = goText.GetComponent<UnityEngine.RectTransform>();
            UnityEngine.UI.Text       reftxt    = goText.GetComponent<UnityEngine.UI.Text>();

            /* テキストエリアのセットアップ */
            rectTf.localPosition = new Vector3(i_X, i_Y, Pelnorix.Engine.GetZ(i_ZType));     // 座標
            rectTf.sizeDelta     = new Vector2(i_Width, i_Height);                                          // 表示エリア
            // The font is loaded from Resources on every call: once for the name label and once
            // per message line.
            reftxt.font          = UnityEngine.Resources.Load<UnityEngine.Font>("font/FOT-SkipStd-B");   // 文字種類
            reftxt.color         = UnityEngine.Color.white;                                                 // 文字色
            reftxt.fontSize      = i_FontSize;                                                              // フォントサイズ
            // With rich text off, tag characters in a message are shown as typed instead of being
            // parsed.
            reftxt.supportRichText = false;
            reftxt.text          = System.String.Empty;

            return reftxt;
        }

        /* ----------------------------------------------------------------- */
        private UnityEngine.GameObject prvSetupReturnMark(UnityEngine.GameObject i_Parent, Resource i_Resource)
        {
            /* 復帰マークのセットアップ */
            UnityEngine.GameObject go = UnityEngine.Object.Instantiate(i_Resource.bodyGO_ReturnMark);
            Mimir.MmObjectUtil.stfSetNameRemoveClone(ref go);

            // The position and the return-mark Z are set on the parent body, not on the mark; the
            // mark, made its child below, moves with that body.
            i_Parent.transform.localPosition = new UnityEngine.Vector3(RETM_X, RETM_Y, Pelnorix.Engine.GetZ(Engine.Z_TYPE.VIEW_TEXT_RETURN_MARK));
            go.transform.localScale = new UnityEngine.Vector3(RET_SCALE, RET_SCALE, 1.0f);

            /* Go.Bodyの子供に設定 */
            go.transform.SetParent(i_Parent.transform);

            /* SpriteをUI対応のマテリアルに差し替え */
            {
                UnityEngine.SpriteRenderer refSr = go.GetComponent<UnityEngine.SpriteRenderer>();

                // Reading .material gives this renderer its own material instance, so the shader
                // swap leaves the shared material asset as it was.
                refSr.material.shader = UnityEngine.Shader.Find("Sprites/Default");
            }

            return go;
        }

        /* ----------------------------------------------------------------- */
        private System.Boolean prvExec_AddText()
        {
            // Starts as true so that a call made before the interval has elapsed keeps the step
            // alive without changing anything.
            System.Boolean retval = true;

            /* 一定時間経過でテキスト表示（速度制御） */
            System.Int64 nowMS = Obsadex.KcTimeUtil.stfGetNowMS();
            // beginTimeMS is reset to now rather than advanced by speedMS, so at most one
            // character appears per call and any extra delay is lost. With speedMS 50 and calls
            // every 16 ms, characters come at 64 ms, 128 ms and so on.
            if (nowMS - this.m_AddTextParam.beginTimeMS >= this.m_AddTextParam.speedMS)
            {
                this.m_AddTextParam.beginTimeMS = nowMS;    // 次回Timeチェック用に更新
                UnityEngine.UI.Text reftxt = m_vTextField[m_CurrentLineIndex];

                /* 1文字分取得 */
                System.String onechar = System.String.Empty;
                // Past the end, the Substring call is skipped and onechar stays empty, so the else
                // branch ends the run.
                if (this.m_AddTextParam.index < this.m_AddTextParam.text.Length)
                {
                    onechar = this.m_AddTextParam.text.Substring(this.m_AddTextParam.index, 1);
                }

                if (null != onechar && System.String.Empty != onechar)
                {
                    // テキストが残っている場合だけ１文字追加
                    m_CurrentAddWord = onechar;
                    // Characters append to what the line already holds, so successive AddText
                    // calls on one line continue it until ClearText.
                    reftxt.text = reftxt.text + onechar;
                    this.m_AddTextParam.index = this.m_AddTextParam.index + 1;      // 次回参照位置
                }
                else
                {
                    // The end is detected one interval after the last character. For "ab" the
                    // steps show a, then b, then report false, so IsRunning stays true for one
                    // more interval.
                    m_CurrentAddWord = System.String.Empty;
                    /* テキストの終わりに達した */
                    retval = false; // 処理終了を返す
                }
            }

            return retval;
        }

        /* ----------------------------------------------------------------- */
        private UnityEngine.UI.Image prvSetupImage(UnityEngine.GameObject       i_Parent,
                                                   System.String                i_Name,
                                                   System.Single              i_X,
                                                   System.Single              i_Y,
                                                   Pelnorix.Engine.Z_TYPE      i_ZType)
        {
            // Uses the same lookup as prvSetupTextArea. The image object is switched active here
            // whatever its stored state, and only its position is changed.
            UnityEngine.GameObject goCanvas       = i_Parent.transform.Find("Canvas").gameObject;
            UnityEngine.GameObject goImage        = goCanvas.transform.Find(i_Name).gameObject;
            UnityEngine.RectTransform rectTf      = goImage.GetComponent<UnityEngine.RectTransform>();
            UnityEngine.UI.Image         refImage = goImage.GetComponent<UnityEngine.UI.Image>();

            /* Imageコンポーネントのセットアップ */
            goImage.SetActive(true);

            rectTf.localPosition   = new Vector3(i_X, i_Y, Pelnorix.Engine.GetZ(i_ZType));;     // 座標

            return refImage;
        }

        /* ----------------------------------------------------------------- */
        /* Public Interface                                                  */
        /* ----------------------------------------------------------------- */

        /* ----------------------------------------------------------------- */
        public void Initialize(UnityEngine.GameObject i_goParent, Resource i_Resource)
        {
            // m_goBody hangs under the parent at Z 0 and holds only the return mark; the text
            // fields and images are existing Canvas children of the parent.
            this.m_goBody      = Utility.stfCreateGameObject(i_goParent, GAMEOBJECT_NAME, Engine.Z_TYPE.ZERO);

            /* テキスト表示エリアの設定 */
            m_ref_TextName = prvSetupTextArea(i_goParent,
                                              "TextName",
                                              TF_X,
                                              TF_NAME_Y,
                                              Pelnorix.Engine.Z_TYPE.CANVAS_NAME,
                                              TF_WIDTH,
                                              TF_HEIGHT,
                                              TF_FONT_SIZE);
            // One Z type per message line, indexed by the loop below; its length must be at least
            // TF_LINE_MAX.
            Pelnorix.Engine.Z_TYPE[] zTypeList = new Pelnorix.Engine.Z_TYPE[]
            {
                Pelnorix.Engine.Z_TYPE.CANVAS_MSG_1, 
                Pelnorix.Engine.Z_TYPE.CANVAS_MSG_2,
                Pelnorix.Engine.Z_TYPE.CANVAS_MSG_3,
            };
            {
                UnityEngine.UI.Text work_reftxt = null;
                m_vTextField = new System.Collections.Generic.List<UnityEngine.UI.Text>(TF_LINE_MAX);
                for (System.Int32 i = 0; i < TF_LINE_MAX; ++i)
                {
                    // Line i looks up TextMessage(i+1) and is placed TF_MSG_Y_STEP lower than the
                    // line before it.
                    work_reftxt = prvSetupTextArea(i_goParent,
                                           "TextMessage" + (i + 1).ToString(),
                                           TF_X,
                                           TF_MSG_Y_BASE - TF_MSG_Y_STEP * i,
                                           zTypeList[i],
                                           TF_WIDTH,
                                           TF_HEIGHT,
                                           TF_FONT_SIZE);
                    m_vTextField.Add(work_reftxt);
                }
            }

            /* 復帰マークエリアのセットアップ */
            m_goReturnMark = prvSetupReturnMark(this.m_goBody, i_Resource);
            // Must follow prvSetupReturnMark, because ShowReturnMark uses m_goReturnMark.
            ShowReturnMark(false);

            /* 名前ウィンドウエリアのセットアップ */
            m_ref_baseName   = prvSetupImage(i_goParent, "baseName", 
                                             TF_NAME_AREA_X, TF_NAME_AREA_Y, 
                                             Engine.Z_TYPE.VIEW_TEXT_NAME_AREA);

            /* テキストウィンドウエリアのセットアップ */
            m_ref_TextWindow = prvSetupImage(i_goParent, "TextWindow", 
                                             TF_X, TF_TEXT_AREA_Y, 
                                             Engine.Z_TYPE.VIEW_TEXT_TEXT_AREA);

            /* 全体CanvasのGO取得 */
            m_goCanvas = i_goParent.transform.Find("Canvas").gameObject;
            // Needs m_goCanvas set just above. The whole parent Canvas, name and message windows
            // included, stays hidden until the first AddText.
            ShowMsgWindow(false);
            
            /* その他初期化 */
            this.m_funcExec       = null;
            this.m_AddTextParam   = new AddTextParam();
            this.m_CurrentLineIndex = 0;
            this.m_CurrentAddWord = System.String.Empty;
        }

        /* ----------------------------------------------------------------- */
        public void Release()
        {
            this.m_funcExec = null;
            this.m_goCanvas = null;

            Obsadex.KcObjectUtil.stfSafeRelease(ref this.m_AddTextParam);
            // The mark is destroyed before the body that is its parent.
            Mimir.MmObjectUtil.stfSafeDestroy(ref this.m_goReturnMark);

            /* 表示要素の解放 */
            Mimir.MmObjectUtil.stfSafeDestroy(ref this.m_goBody);
            // The Canvas, text fields and images were found in the parent's hierarchy, not created
            // here, so they are only dereferenced. Any public call other than Initialize after
            // this dereferences null.
            this.m_ref_TextName  = null;
            this.m_vTextField    = null;
            this.m_ref_baseName  = null;
            this.m_ref_TextWindow = null;
        }

        /* ----------------------------------------------------------------- */
        public void Execute()
        {
            // Runs the current step, if any, and clears it when it reports false; IsRunning reads
            // that same field.
            if (null != this.m_funcExec)
            {
                if (!this.m_funcExec())
                {
                    this.m_funcExec = null;
                }
            }

            // The mark bobs only on the iPhone player. m_ReturnLoop advances 15 per call, so one
            // dip takes 12 calls.
            if ((null != this.m_goReturnMark)
                && (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer))
            {
                m_ReturnLoop = (this.m_ReturnLoop + 15) % 180;

                // Y = -5 * sin(loop / 180 * pi) goes from 0 down to -5 at loop 90 and back up. The
                // local X and Z are forced to 0.
                this.m_goReturnMark.transform.localPosition = 
                    new UnityEngine.Vector3(0.0f,
                                            -5f * UnityEngine.Mathf.Sin(((float)this.m_ReturnLoop / 180f) * Mathf.PI),
                                            0.0f);
            }
        }

        /* ----------------------------------------------------------------- */
        public void AddText(string     i_Text, 
                            System.Int64 i_Speed)
        {
            // Restarts the reveal state, so a run still in progress is cut off and its unrevealed
            // rest is dropped. i_Text must not be null, because each step reads its Length.
            // i_Speed is the interval between characters, measured in the units of stfGetNowMS.
            this.m_AddTextParam.Initialize(i_Text, i_Speed);
            this.m_funcExec = new dgExec(prvExec_AddText);

            ShowMsgWindow(true);
        }

        /* ----------------------------------------------------------------- */
        public void AddReturn()
        {
            // With three lines the index stops at 2, and further returns keep writing on the last
            // line.
            if (this.m_CurrentLineIndex < this.m_vTextField.Count - 1)
            {
                this.m_CurrentLineIndex++;
            }
        }

        /* ----------------------------------------------------------------- */
        public void SetNameText(string i_Name)
        {
            // A null or empty name hides the label and clears it; any other name shows it.
            if (   null == i_Name
                || System.String.Empty == i_Name)
            {
                m_ref_TextName.enabled = false;
                m_ref_TextName.text   = System.String.Empty;
            }
            else
            {
                m_ref_TextName.enabled = true;
                m_ref_TextName.text   = i_Name;
            }
        }

        /* ----------------------------------------------------------------- */
        public void ClearText()
        {
            int max = this.m_vTextField.Count;
            int i = 0;
            for (i = 0; i < max; ++i)
            {
                this.m_vTextField[i].text = System.String.Empty;
            }

            this.m_CurrentLineIndex = 0;
        }

        /* ----------------------------------------------------------------- */
        public void Skip()
        {
            // Without a running reveal, Skip does nothing.
            if (IsRunning())
            {
                UnityEngine.UI.Text reftxt = m_vTextField[m_CurrentLineIndex];
                // The part not yet revealed is appended, so what the line held before this AddText
                // stays.
                reftxt.text = reftxt.text + this.m_AddTextParam.text.Substring(this.m_AddTextParam.index);

                // The step is dropped without a final false, and m_CurrentAddWord keeps the last
                // revealed character.
                this.m_funcExec = null;
            }
        }

        /* ----------------------------------------------------------------- */
        public void ShowReturnMark(System.Boolean i_bShow)
        {
            this.m_goReturnMark.SetActive(i_bShow);
        }

        /* ----------------------------------------------------------------- */
        public void ShowMsgWindow(System.Boolean i_bShow)
        {
            this.m_goCanvas.SetActive(i_bShow);
        }

        /* ----------------------------------------------------------------- */
        public System.Boolean IsRunning()
        {
            return (!(null == this.m_funcExec));
        }

        /* ----------------------------------------------------------------- */
        public System.String GetCurrentAddWord()
        {
            return m_CurrentAddWord;
        }
    }
}
/* vim: set expandtab ts=4 sw=4: */
