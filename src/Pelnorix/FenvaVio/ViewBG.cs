/*
 * Shows the background as two sprites under one body object: a fixed sprite on display and a work
 * sprite that fades in over it. Change creates the work sprite and installs a crossfade routine.
 * Execute runs that routine once per call until it reports completion, and at that point the work
 * sprite replaces the fixed one. Initialize must run before Change, because the work sprite is
 * created under the body object that Initialize makes.
 */
using UnityEngine;
using Obsadex;
using Mimir;

namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////
    // 背景

    public sealed class ViewBG : KcIReleasable
    {
        public const string GAMEOBJECT_NAME = "ViewBG";
        public const string LIVE2DOBJECT_NAME = "Live2D Root";

        /// <summary>
        /// Uniform scale given to the fixed sprite when a crossfade completes.
        /// </summary>
        private const float DISP_TEXTURE_SCALE = 2.34375f;

        public ViewBG() {}

        //////////////////////////////////////////
        #region "private メソッド"

        private void prvReleaseMMSprite( ref MmSprite io_MMSp )
        {
            // Releases and nulls a sprite passed by reference; a null sprite is left as it is.
            if ( null != io_MMSp ) { io_MMSp.Release(); io_MMSp = null; }
        }

        //////////////////////////////////////////

        private bool prvExec_Crossfade()
        {
            // Change installs this routine only together with an ExecParamCrossfade, so this cast
            // finds one while the routine runs.
            ExecParamCrossfade objExecParam = m_ExecParam as ExecParamCrossfade;

            bool bRetExec = true;

            // 準備
            if ( 0 == objExecParam.runningCount )
            {
                // Stage 0 takes one call: it centres the work sprite and makes it transparent. The
                // fade clock started when Change built the parameters, so time spent before and
                // during this call already counts toward the fade.
                m_spDataWork.SetLocalPosX( 0.0f );
                m_spDataWork.SetLocalPosY( 0.0f );

                m_spDataWork.SetAlpha( 0.0f );
                objExecParam.runningCount += 1;
            }
            // クロスフェードスタート
            else if ( 1 == objExecParam.runningCount )
            {
                // Stage 1: alpha is the elapsed fraction, e.g. 200 ms into a 500 ms fade gives
                // 0.4. Once the time is reached, alpha is set to 1 and the stage advances; a time
                // of 0 goes straight to 1 with no division.
                long lDiff = KcTimeUtil.stfGetNowMS() - objExecParam.beginTime;
                float fAlpha = 1.0f;

                if ( lDiff < objExecParam.runningTime )
                {
                    fAlpha = (float)( lDiff ) / (float)( objExecParam.runningTime );
                }
                else
                {
                    objExecParam.runningCount += 1;
                }

                m_spDataWork.SetAlpha( fAlpha );
            }
            // 終了
            else if ( 2 == objExecParam.runningCount )
            {
                // Stage 2 releases the old fixed sprite, promotes the work sprite to the fixed
                // depth and scales it, and returns false so Execute clears the routine. A
                // crossfade therefore takes at least three Execute calls.
                KcObjectUtil.stfSafeRelease<MmSprite>( ref m_spDataFix );
                m_spDataFix = m_spDataWork;
                m_spDataFix.SetName( "DataFix" );
                m_spDataFix.SetPosZ( Engine.GetZ( Engine.Z_TYPE.VIEW_BG_FIX ) );
                m_spDataFix.SetLocalScaleX( DISP_TEXTURE_SCALE );
                m_spDataFix.SetLocalScaleY( DISP_TEXTURE_SCALE );

                m_spDataWork = null;

                bRetExec = false;
            }

            return bRetExec;
        }
        #endregion
        //////////////////////////////////////////
        #region "KcIntf_Management[KcIF_Generic.cs]"
        public void Initialize( GameObject i_goParent )
        {
            // Creates the body object under the given parent; the sprites are created under it
            // later.
            m_goBody = Utility.stfCreateGameObject( i_goParent, GAMEOBJECT_NAME, Engine.Z_TYPE.ZERO );
        }

        public void Release()
        {
            // The sprites are released before the body object they sit under.
            KcObjectUtil.stfSafeRelease<MmSprite>( ref m_spDataFix );
            KcObjectUtil.stfSafeRelease<MmSprite>( ref m_spDataWork );

            MmObjectUtil.stfSafeDestroy<GameObject>( ref m_goBody );
        }

        //////////////////////////////////////////
        #endregion
        //////////////////////////////////////////
        public void Execute()
        {
            // The routine returns false when finished; clearing it and its parameters makes
            // IsRunning false.
            if( m_funcExec != null && !m_funcExec() )
            {
                m_funcExec   = null;
                m_ExecParam  = null;
            }
        }

        //////////////////////////////////////////

        public void Change( Texture2D i_Texture, string i_Method, long i_Time )
        {
            const string CROSSFADE = "crossfade";

            // Whatever i_Method holds, the crossfade routine below is installed.
            switch( i_Method )
            {
                case CROSSFADE: break;
            }

            m_funcExec  = prvExec_Crossfade;
            // Creating the parameters starts the fade clock, so the fade time runs from this call.
            m_ExecParam = new ExecParamCrossfade( i_Time );

            // A work sprite still fading from an earlier Change is released and replaced; the
            // fixed sprite is kept.
            KcObjectUtil.stfSafeRelease<MmSprite>( ref m_spDataWork );
            m_spDataWork = new MmSprite();
            m_spDataWork.Initialize( m_goBody, "DataWork", i_Texture, 0.5f, 0.5f, 1.0f );
            m_spDataWork.SetPosZ( Engine.GetZ( Engine.Z_TYPE.VIEW_BG_WORK ) );
            m_spDataWork.SetAlpha( 0.0f );
        }

        //////////////////////////////////////////

        public bool IsRunning() { return ( null != m_funcExec ); }

        //////////////////////////////////////////

        private delegate bool dgExec();

        //////////////////////////////////////////

        private class ExecParam_Base
        {
            public ExecParam_Base( long i_RunningTime )
            {
                // runningCount is the crossfade stage (0 prepare, 1 fade, 2 finish) and
                // runningTime is the fade length in milliseconds.
                runningCount = 0;
                runningTime  = i_RunningTime;
            }

            //////////////////////////////////////////

            public uint runningCount { get; set; }
            public long runningTime  { get; private set; }
        }

        //////////////////////////////////////////

        // クロスフェード
        private sealed class ExecParamCrossfade : ExecParam_Base
        {
            public ExecParamCrossfade( long i_RunningTime ) : base( i_RunningTime )
            {
                beginTime = KcTimeUtil.stfGetNowMS();
            }

            //////////////////////////////////////////

            public long beginTime { get; private set; }
        }

        //////////////////////////////////////////

        private GameObject m_goBody;

        //定義
        private MmSprite m_spDataWork;
        private MmSprite m_spDataFix;

        private dgExec           m_funcExec;
        private ExecParam_Base   m_ExecParam;
    }
}
