/*
 * Renders a Live2D model away from the scene through its own orthographic render-texture camera
 * and shows the captured image on a mesh sprite, then drives fading, flipping, position and
 * lip-sync on that sprite. FenvaVioViewLive2DSprite places each model and its camera at a fresh X
 * slot taken from a static counter and points the sprite at the camera's texture.
 * ViewCharacterLive2D wraps it: Initialize must run first, Show or Hide start a timed fade, and
 * Execute, called every frame, advances the fade alpha and the looping automatic mouth animation.
 * ChangeMouthAnimation sets the mouth from the first character of text, or falls back to that
 * automatic loop.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Obsadex;
using Mimir;

namespace Pelnorix.FenvaVio
{
    /// <summary>
    /// Owns the render texture and mesh sprite and releases both, but only holds a reference to the
    /// model, which Release leaves alone.
    /// </summary>
    public sealed class FenvaVioViewLive2DSprite : KcIReleasable
    {
        /// <summary>
        /// Each instance takes the current slot X and then advances it by the step, so the first
        /// model and camera sit at X 2000, the second at 3000, and so on, keeping captured models
        /// apart.
        /// </summary>
        private const float CAMERA_FIRST_POS_X   = 2000.0f;
        private const float CAMERA_FIRST_POS_Y   = 0.0f;
        private const float CAMERA_POS_STEP_X    = 1000.0f;

        /// <summary>
        /// Square size used both for the render texture and for the sprite's width and height.
        /// </summary>
        private const int TEXTURE_SIZE    = 2048;
        /// <summary>
        /// The model sits 50 units above the camera's Y of 0, so it is framed off-centre in the
        /// capture.
        /// </summary>
        private const float LIVE2D_MODEL_Y = 50.0f;

        /// <summary>
        /// Shared by all instances and only ever increased, by one step per Initialize.
        /// </summary>
        private static float mst_CameraLocalPosX;

        private GreatMan        m_ref_TL2DModel;
        private MmOrthoRenderTexture m_DRTex;
        private MmMeshSprite m_MeshSprite;

        static FenvaVioViewLive2DSprite()
        {
            mst_CameraLocalPosX = CAMERA_FIRST_POS_X;
        }

        public FenvaVioViewLive2DSprite()
        {}

        /// <summary>
        /// Requires the model's GameObject to have a parent transform; that parent becomes the
        /// parent of both the camera object and the sprite. The main camera's orthographic size is
        /// handed to the render texture so the capture uses the same scale.
        /// </summary>
        public void Initialize(
            GreatMan i_Live2DModel,
            Camera i_MainCamera
        )
        {
            m_ref_TL2DModel = i_Live2DModel;
            m_ref_TL2DModel.gameObject.transform.localPosition = new Vector3(mst_CameraLocalPosX, LIVE2D_MODEL_Y, 0.0f);

            GameObject goParent = m_ref_TL2DModel.gameObject.transform.parent.gameObject;

            // モデル用カメラ
            m_DRTex = new MmOrthoRenderTexture();
            m_DRTex.Initialize(m_ref_TL2DModel.gameObject.name + "-DynaRTex", i_MainCamera.orthographicSize, TEXTURE_SIZE);
            m_DRTex.SetParent(goParent, true);                           // DynaRTexの親を設定
            // Same X as the model, at Z -10 while the model sits at Z 0, so the camera is offset
            // from the model along Z.
            m_DRTex.SetPos(mst_CameraLocalPosX, 0.0f, -10.0f);         // DynaRTexの座標を設定
            // Advanced only after this instance has used the value, so the next Initialize gets
            // the following slot.
            mst_CameraLocalPosX += CAMERA_POS_STEP_X;

            // メッシュスプライト
            m_MeshSprite = new MmMeshSprite();
            // The sprite's texture is the camera's output, so the sprite shows whatever the camera
            // captures. Shader.Find returns null when the named shader is not available in the
            // build.
            m_MeshSprite.Initialize(
                m_ref_TL2DModel.gameObject.name + "-MeshSprite",
                Shader.Find("Sprites/Brightness"),
                m_DRTex.GetTexture(),
                TEXTURE_SIZE,
                TEXTURE_SIZE,
                200.0f,
                0.5f,
                0.5f,
                0.0f,
                0.0f,
                1.0f,
                1.0f,
                false
            );
            m_MeshSprite.SetParent(goParent, true);
            m_MeshSprite.SetLocalPos(0.0f, 0.0f, 0.0f);
            // Local position is first zeroed under the parent, then only Z is overridden with the
            // engine's Live2D front layer depth.
            m_MeshSprite.SetPos(null, null, Engine.GetZ(Engine.Z_TYPE.L2D_CHARA_FRONT));
        }

        public void Release()
        {
            KcObjectUtil.stfSafeRelease(ref m_DRTex);
            KcObjectUtil.stfSafeRelease(ref m_MeshSprite);
        }

        /// <summary>
        /// Hides or shows the sprite and the model together; when showing, draw() is called on the
        /// model in the same step.
        /// </summary>
        public void Show(bool i_bShow)
        {
            m_MeshSprite.SetActive(i_bShow);
            m_ref_TL2DModel.gameObject.SetActive(i_bShow);

            if (i_bShow)
            {
                m_ref_TL2DModel.draw();
            }
        }

        public GreatMan GetLive2DModel()
        {
            return m_ref_TL2DModel;
        }

        public MmMeshSprite GetMeshSprite()
        {
            return m_MeshSprite;
        }
    }

    public sealed class ViewCharacterLive2D : ViewCharacter_base
    {
        /// <summary>
        /// One step of the automatic mouth loop: the open value to apply and how many milliseconds
        /// it lasts.
        /// </summary>
        private struct MouthAnimationFrameParam
        {
            public float scale;
            public long  timeMS;
            
            public MouthAnimationFrameParam(float i_Scale, long i_TimeMS)
            {
                scale  = i_Scale;
                timeMS = i_TimeMS;
            }
        }

        /// <summary>
        /// Plays the frame table in a loop while m_bPlaying is set. The table is held by reference
        /// and is the static table shared by every character.
        /// </summary>
        private sealed class MouthAnimationCtrl
        {
            private List<MouthAnimationFrameParam> m_ref_Table;

            private bool m_bPlaying;
            private long m_BaseTimeMS;
            private int  m_NowIndex;
            
            public MouthAnimationCtrl(List<MouthAnimationFrameParam> i_Table)
            {
                m_ref_Table = i_Table;
                // The index keeps its default of 0, so GetMouthScale is valid before the first
                // Start.
                Stop();
            }
            
            /// <summary>
            /// A forced start always restarts from frame 0; an unforced one does nothing while
            /// already playing.
            /// </summary>
            public void Start(bool i_bForce)
            {
                if (i_bForce || !IsPlaying())
                {
                    m_bPlaying = true;
                    m_BaseTimeMS = KcTimeUtil.stfGetNowMS();
                    m_NowIndex   = 0;
                }
            }

            public void Stop()
            {
                m_bPlaying = false;
            }
            
            /// <summary>
            /// Moves at most one frame per call and resets the base time to now, so time beyond a
            /// frame's length is dropped rather than carried. Example: frame 0 lasts 32 ms; a call
            /// at 40 ms moves to frame 1 and starts its 96 ms from that moment. After the last
            /// frame it wraps to 0. The table must not be empty.
            /// </summary>
            public void Update()
            {
                MouthAnimationFrameParam FrameParam = m_ref_Table[m_NowIndex];

                long nowTime = KcTimeUtil.stfGetNowMS() - m_BaseTimeMS;
                if (nowTime >= FrameParam.timeMS)
                {
                    ++m_NowIndex;
                    if (m_ref_Table.Count <= m_NowIndex)
                    {
                        m_NowIndex = 0;
                    }
                    
                    m_BaseTimeMS = KcTimeUtil.stfGetNowMS();
                }
            }

            public float GetMouthScale()
            {
                return m_ref_Table[m_NowIndex].scale;
            }

            public bool IsPlaying()
            {
                return m_bPlaying;
            }
        }

        private FenvaVioViewLive2DSprite m_L2DSprite;
        
        private MouthAnimationCtrl m_MouthAnimCtrl;
        /// <summary>
        /// Throttles ChangeMouthAnimation: it is decremented on each speech call, and a new open
        /// value is applied only once it drops below zero.
        /// </summary>
        private int                m_MouthAnimWaitCount;
    
        /// <summary>
        /// Start time and length of the current fade; both are 0 when the fade should end on the
        /// next Execute.
        /// </summary>
        private long      m_temp_beginMS;
        private long      m_temp_execTimeMS;

        /// <summary>
        /// Last applied mouth type; the smoothing in ChangeMouthAnimation compares against it, and
        /// it is reset to M1 whenever text yields no mouth shape.
        /// </summary>
        private string m_OldMouthType = ViewCharacterDef.MOUTH_TYPE_M1;

        private static readonly Dictionary<string, float> mst_dicMouthOpenValueMap;
        private static readonly List<MouthAnimationFrameParam> mst_MouthAnimFrameTable;
            
        static ViewCharacterLive2D()
        {
            mst_dicMouthOpenValueMap = new Dictionary<string, float>();
            mst_dicMouthOpenValueMap.Add(ViewCharacterDef.MOUTH_TYPE_M1, ViewCharacterDef.MOUTH_SIZE_M1);
            mst_dicMouthOpenValueMap.Add(ViewCharacterDef.MOUTH_TYPE_M2, ViewCharacterDef.MOUTH_SIZE_M2);
            mst_dicMouthOpenValueMap.Add(ViewCharacterDef.MOUTH_TYPE_M3, ViewCharacterDef.MOUTH_SIZE_M3);

            // TTS無し自動再生用
            mst_MouthAnimFrameTable = new List<MouthAnimationFrameParam>();
            // Loop used when there is no speech text to follow: 32 + 96 + 96 + 64 + 32 = 320 ms
            // per cycle, closed, wide, half, wide, closed.
            mst_MouthAnimFrameTable.Add(new MouthAnimationFrameParam(ViewCharacterDef.MOUTH_SIZE_M1,  32));
            mst_MouthAnimFrameTable.Add(new MouthAnimationFrameParam(ViewCharacterDef.MOUTH_SIZE_M3,  96));
            mst_MouthAnimFrameTable.Add(new MouthAnimationFrameParam(ViewCharacterDef.MOUTH_SIZE_M2,  96));
            mst_MouthAnimFrameTable.Add(new MouthAnimationFrameParam(ViewCharacterDef.MOUTH_SIZE_M3,  64));
            mst_MouthAnimFrameTable.Add(new MouthAnimationFrameParam(ViewCharacterDef.MOUTH_SIZE_M1,  32));
        }

        /// <summary>
        /// prtInitialize must run before the sprite is created, and the sprite before SetPosX,
        /// SetPosY and FlipX, which all reach the mesh sprite through m_L2DSprite.
        /// </summary>
        public void Initialize(GreatMan i_TL2DModel, Camera i_MainCamera)
        {
            prtInitialize();

            m_L2DSprite = new FenvaVioViewLive2DSprite();
            m_L2DSprite.Initialize(i_TL2DModel, i_MainCamera);

            SetPosX(0.0f);
            SetPosY(0.0f);
            FlipX(false);
            
            // 口パク
            m_MouthAnimCtrl = new MouthAnimationCtrl(mst_MouthAnimFrameTable);

            m_MouthAnimWaitCount = 0;
        }

        /// <summary>
        /// Releases this class's objects before the base class.
        /// </summary>
        public override void Release() {
            m_MouthAnimCtrl = null;

            KcObjectUtil.stfSafeRelease(ref m_L2DSprite);

            base.Release();
        }

        /// <summary>
        /// The mouth loop advances on every call, even when no fade is running. For a fade, the
        /// alpha is the elapsed share of the fade time. Example: 250 ms into a 500 ms show gives
        /// 0.5, and the same point of a hide also gives 0.5. Once the time is over, a show ends at
        /// 1, a hide ends at 0 with the model and sprite hidden, and the state returns to ST_NONE.
        /// </summary>
        public override void Execute()
        {
            base.Execute();

            if (m_MouthAnimCtrl.IsPlaying())
            {
                m_MouthAnimCtrl.Update();
                m_L2DSprite.GetLive2DModel().setMouthOpenValue(m_MouthAnimCtrl.GetMouthScale());
            }
            
            if (!IsRunning())
            {
                return;
            }
            
            long nowTime = KcTimeUtil.stfGetNowMS() - m_temp_beginMS;
            float alpha  = 0.0f;
            // With a zero fade time, nowTime is the raw clock value and never below 0, so the fade
            // finishes on the first Execute.
            if (nowTime < m_temp_execTimeMS)
            {
                float ft  = (float)nowTime / (float)m_temp_execTimeMS;
                alpha  = (m_State == STATE.ST_SHOW) ? ft : 1.0f - ft;
            }
            else
            {
                if (m_State == STATE.ST_SHOW)
                {
                    alpha = 1.0f;
                }
                else if (m_State == STATE.ST_HIDE)
                {
                    alpha = 0.0f;
                    m_L2DSprite.Show(false);
                }
                
                m_State = STATE.ST_NONE;
            }
            
            // Written on every running frame, including the one that finishes the fade.
            m_L2DSprite.GetMeshSprite().SetAlpha(alpha);
        }

        /// <summary>
        /// A zero or negative time makes the fade finish on the next Execute. The sprite starts at
        /// alpha 0 and becomes visible only as Execute raises the alpha. The motion is started with
        /// MP_FORCE.
        /// </summary>
        public void Show(string i_FaceLabel, MdlCharMotion i_Motion, long i_TimeMS, bool i_bFlipX)
        {
            if(0 < i_TimeMS)
            {
                m_temp_beginMS  = KcTimeUtil.stfGetNowMS();
                m_temp_execTimeMS   = i_TimeMS;
            }
            else
            {
                m_temp_beginMS  = 0;
                m_temp_execTimeMS   = 0;
            }

            m_L2DSprite.GetMeshSprite().SetAlpha(0.0f);

            ChangeMotion(i_Motion, ViewCharacterDef.MOTION_PRIORITY.MP_FORCE);
            ChangeFace(i_FaceLabel);

            FlipX(i_bFlipX);
            
            m_L2DSprite.Show(true);
            
            m_State = STATE.ST_SHOW;
        }

        /// <summary>
        /// Starts from full alpha; the model and sprite are only hidden when Execute sees the fade
        /// time end.
        /// </summary>
        public override void Hide(long i_TimeMS)
        {
            if(0 < i_TimeMS)
            {
                m_temp_beginMS  = KcTimeUtil.stfGetNowMS();
                m_temp_execTimeMS   = i_TimeMS;
            }
            else
            {
                m_temp_beginMS  = 0;
                m_temp_execTimeMS   = 0;
            }

            m_L2DSprite.GetMeshSprite().SetAlpha(1.0f);
            m_State = STATE.ST_HIDE;
        }

        /// <summary>
        /// Null, empty, or unmapped text, or a hold character while the loop already plays, resets
        /// the type to M1 and starts the automatic loop if idle. A mapped first character stops the
        /// loop and applies its open value. Example with the counter at 0: the first call takes it
        /// to -1, applies the value and sets it to 40. The next 40 speech calls count down to 0
        /// without changing the mouth. The 42nd applies again.
        /// </summary>
        public override void ChangeMouthAnimation(string i_Words)
        {
            bool bChangeVoice = false;
            float i_MouthOpenValue = float.NaN;

            // 口パク
            if (i_Words != null && String.Empty != i_Words)
            {
                string firstChar = i_Words.Substring(0, 1);
                string mouthTypeName = null;
                if (ViewCharacterDef.MOUTH_TYPE_MAP.ContainsKey(firstChar))
                {
                    mouthTypeName = ViewCharacterDef.MOUTH_TYPE_MAP[firstChar];
                    // A direct jump between closed and wide is replaced by the half-open M2.
                    // Example: after "い" (M1), "あ" (M3) is applied as M2.
                    if ((m_OldMouthType == ViewCharacterDef.MOUTH_TYPE_M1 && mouthTypeName == ViewCharacterDef.MOUTH_TYPE_M3)
                     || (m_OldMouthType == ViewCharacterDef.MOUTH_TYPE_M3 && mouthTypeName == ViewCharacterDef.MOUTH_TYPE_M1)
                        ) {
                        mouthTypeName = ViewCharacterDef.MOUTH_TYPE_M2;
                    }
                    m_OldMouthType = mouthTypeName;

                    // Holds for every value MOUTH_TYPE_MAP contains, since all of them are one of
                    // the three types registered in the static constructor.
                    if (mst_dicMouthOpenValueMap.ContainsKey(mouthTypeName))
                    {
                        bChangeVoice    = true;
                        i_MouthOpenValue = mst_dicMouthOpenValueMap[mouthTypeName];
                    }
                }
                else if (!m_MouthAnimCtrl.IsPlaying() && ViewCharacterDef.MOUTH_NO_CHANGE_FALG_MAP.ContainsKey(firstChar))
                {
                    bChangeVoice    = true;
                    i_MouthOpenValue = float.NaN;
                }
            }

            if (bChangeVoice)
            {
                m_MouthAnimCtrl.Stop();
                --m_MouthAnimWaitCount;
                if (0 > m_MouthAnimWaitCount && !Single.IsNaN(i_MouthOpenValue))
                {
                    m_L2DSprite.GetLive2DModel().setMouthOpenValue(i_MouthOpenValue);
                    // Sets how many further speech calls pass before the next open value is
                    // applied.
                    m_MouthAnimWaitCount = 40;
                }
            }
            else
            {
                m_OldMouthType = ViewCharacterDef.MOUTH_TYPE_M1;
                // An already playing loop is not restarted, so repeated non-speech calls do not
                // reset it to frame 0.
                m_MouthAnimCtrl.Start(false);        // 再生してなければアニメ再生
            }
        }

        public override void PlayMouthAutoAnimation()
        {
            // Forced, so the loop always restarts from its first frame.
            m_MouthAnimCtrl.Start(true);
        }

        public override void StopMouthAnimation()
        {
            // Closes the mouth immediately as well as stopping the loop, so the last frame's value
            // does not stay on the model.
            m_L2DSprite.GetLive2DModel().setMouthOpenValue(0.0f);
            m_MouthAnimCtrl.Stop();
        }

        public override void FlipX(bool i_bFlipX)
        {
            MmMeshSprite sprite = m_L2DSprite.GetMeshSprite();
            // Mirrors by setting the sprite's X scale to -1, leaving Y and Z scale unchanged.
            sprite.SetLocalScale(i_bFlipX ? -1.0f : 1.0f, null, null);
        }

        public void ChangeFace(string i_FaceLabel)
        {
            m_L2DSprite.GetLive2DModel().changeFace(i_FaceLabel);
        }

        public void ChangeMotion(MdlCharMotion i_Motion, ViewCharacterDef.MOTION_PRIORITY i_Priority)
        {
            // The priority's enum number is passed to the model's changeMotion call.
            m_L2DSprite.GetLive2DModel().changeMotion(i_Motion.group, i_Motion.index, (int)i_Priority);
        }

        public bool IsFinishedMotion()
        {
            return m_L2DSprite.GetLive2DModel().isFinishedMotion();
        }

        public sealed override MmMeshSprite GetMeshSprite()
        {
            return m_L2DSprite.GetMeshSprite();
        }

        public sealed override void SetPosX(float i_X)
        {
            GetMeshSprite().SetLocalPos(i_X, null, null);
        }

        public sealed override void SetPosY(float i_Y)
        {
            // The Y value is negated, so SetPosY(10) puts the sprite at local Y -10.
            GetMeshSprite().SetLocalPos(null, -i_Y, null);
        }
    }
}
