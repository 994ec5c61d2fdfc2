/*
 * Puts a full-size coloured quad over the view and fades its alpha in or out over a set time.
 * Initialize builds the object tree from a resource prefab and leaves the quad inactive and clear.
 * FadeIn or FadeOut records a start time and switches it on. Execute, called every frame, computes
 * the alpha from elapsed time and ends the fade. A finished fade-out switches the quad off again.
 */
using UnityEngine;

using Obsadex;
using Mimir;

namespace Pelnorix.FenvaVio
{
    public sealed class ViewOverlap : KcIReleasable
    {
        private enum STATE
        {
            NONE     = 0,
            FADE_IN  ,
            FADE_OUT ,
        };
        
        private class ExecParam_Base
        {
            public ExecParam_Base(int i_RunningTime)
            {
                runningCount = 0;
                runningTime = i_RunningTime;
            }
            
            public uint runningCount { get; set; }

            public long runningTime { get; private set; }
        };

        private class ExecParamCrossfade : ExecParam_Base
        {
            public ExecParamCrossfade(int i_RunningTime) : base(i_RunningTime)
            {
                beginTime = KcTimeUtil.stfGetNowMS();
            }


            public long beginTime { get; private set; }
        };
        
        private const string GAMEOBJECT_NAME = "ViewOverlap";

        private GameObject m_goBody;
        private GameObject m_goOverlap;
        private long m_BeginTime;
        private long m_ExecTime;
        private STATE m_State;
        /// <summary>
        /// Kept as a field so alpha changes can be applied without losing the colour chosen by
        /// FadeIn.
        /// </summary>
        private Color m_Color = Color.clear;
        
        public ViewOverlap()
        {}

        private void prvUpdateAlpha(float i_A)
        {
            m_Color.a = i_A;
            prvUpdateColor();
        }

        private void prvUpdateColor()
        {
            // Every colour or alpha change is written to the overlap's MeshRenderer material.
            m_goOverlap.GetComponent<MeshRenderer>().material.color = m_Color;
        }

        /// <summary>
        /// The overlap is created under a fresh body object so Release can destroy both. Its scale
        /// is forced to fixed values and its Z set from the engine's overlap layer.
        /// </summary>
        public void Initialize(GameObject i_goParent, Resource i_Resource)
        {
            // ゲームオブジェクトの作成
            m_goBody = Utility.stfCreateGameObject(i_goParent, GAMEOBJECT_NAME, Engine.Z_TYPE.ZERO);

            // オーバーレイの作成
            m_goOverlap = GameObject.Instantiate(i_Resource.bodyGO_Overlap);
            MmObjectUtil.stfSetNameRemoveClone(ref m_goOverlap);
            m_goOverlap.transform.SetParent( m_goBody.transform );

            // メッシュのサイズ強制設定
            var localScale = m_goOverlap.transform.localScale;
            localScale.x = 1168.0f;
            localScale.y = 1168.0f;
            m_goOverlap.transform.localScale = localScale;

            // Zインデックスは描画指示取得順なので独自に保持
            var localPosition = m_goOverlap.transform.localPosition;
            localPosition.x = 0.0f;
            localPosition.y = 0.0f;
            localPosition.z = Engine.GetZ(Engine.Z_TYPE.VIEW_OVERLAP);
            m_goOverlap.transform.localPosition = localPosition;
            
            m_goOverlap.GetComponent<MeshRenderer>().material.shader = Shader.Find("Sprites/Default");

            m_Color = Color.clear;
            prvUpdateColor();

            // Starts hidden and clear; only FadeIn or FadeOut switch it on.
            m_goOverlap.SetActive(false);

            m_State = STATE.NONE;
        }

        public void Release()
        {
            MmObjectUtil.stfSafeDestroy( ref m_goOverlap );
            MmObjectUtil.stfSafeDestroy( ref m_goBody );
        }

        /// <summary>
        /// Alpha is the elapsed share of the fade time, reversed for a fade-out. Example: 250 ms
        /// into a 1000 ms fade gives 0.25 for a fade-in and 0.75 for a fade-out. When the time is
        /// over, a fade-in stays at 1, a fade-out ends at 0 with the quad switched off, and the
        /// state returns to NONE. A zero time finishes on the first Execute.
        /// </summary>
        public void Execute()
        {
            if (STATE.NONE == m_State)
            {
                return;
            }

            long nowTime = KcTimeUtil.stfGetNowMS() - m_BeginTime;
            float alpha   = (m_State == STATE.FADE_IN) ? 1.0f : 0.0f;
            if (nowTime < m_ExecTime) {
                alpha = (float)nowTime / (float)m_ExecTime;
                if (STATE.FADE_OUT == m_State)
                {
                    alpha = 1.0f - alpha;
                }
            } else {
                if (STATE.FADE_OUT == m_State)
                {
                    m_goOverlap.SetActive(false);
                }
                
                m_State = STATE.NONE;
            }
            
            prvUpdateAlpha(alpha);
        }

        public void FadeIn(string i_Color, long i_Time)
        {
            // The RGB comes from the string and the alpha starts at 0, so the colour holds until
            // Execute raises it.
            m_Color       = MmColorUtil.stfCreateColorFromRGB(i_Color, 0.0f);
            prvUpdateColor();

            m_BeginTime   = KcTimeUtil.stfGetNowMS();
            m_ExecTime    = i_Time;

            m_goOverlap.SetActive(true);

            m_State       = STATE.FADE_IN;
        }

        public void FadeOut(long i_Time)
        {
            // Keeps the RGB from the last FadeIn and starts from full alpha.
            prvUpdateAlpha(1.0f);

            m_BeginTime  = KcTimeUtil.stfGetNowMS();
            m_ExecTime   = i_Time;

            m_goOverlap.SetActive(true);

            m_State      = STATE.FADE_OUT;
        }

        public bool IsRunning()
        {
            return (STATE.NONE != m_State );
        }
    }
}
