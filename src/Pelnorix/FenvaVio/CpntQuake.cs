/*
 * Drives a timed shake as a 2D offset. Start sets the cycle count, the length of one cycle in
 * milliseconds and the horizontal and vertical reach. Execute is called once per frame and
 * recomputes the offset from the time elapsed in the current cycle. Each cycle moves from the
 * centre through the corners of the box ±HMax by ±VMax and back to the centre. Callers poll
 * IsRunning and read GetOffset after Execute; once every cycle is done the component stops with a
 * zero offset.
 */
using UnityEngine;
using Obsadex;

namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////

    public sealed class CpntQuake : KcIReleasable
    {
        public CpntQuake() {}

        //////////////////////////////////////////
        #region "private メソッド"

        private float prvGetStep( float i_MasterRate )
        {
            // Scales a cycle fraction to 0..4, one unit per path leg, and wraps values of 4 or
            // more back by whole steps of 4; e.g. 1.3 gives 5.2, then 1.2. Execute passes only
            // rates below 1, so for non-negative input the loop body does not run.
            float fValue = i_MasterRate * 4.0f;

            for(; ( 4.0f <= fValue );)
            {
                fValue -= 4.0f;
            }

            return fValue;
        }
        #endregion
        //////////////////////////////////////////
        #region "KcIntf_Management[KcIF_Generic.cs]"
        public void Initialize()
        {
            m_NowOffset = Vector2.zero;
        }

        public void Release()
        {
        }

        //////////////////////////////////////////
        #endregion
        //////////////////////////////////////////
        public void Execute()
        {
            // Before a valid Start, or after the last cycle, nothing is recomputed and the offset
            // keeps its last value.
            if ( !m_bRunning ) { return; }

            float fOffsetX = 0.0f;
            float fOffsetY = 0.0f;

            if ( m_CountNow < m_CountMax )
            {
                long lDiff = KcTimeUtil.stfGetNowMS() - m_BeginTimeMS;
                // Fraction of the current cycle elapsed; Start rejects a non-positive cycle time,
                // so this divides by a positive number.
                float fRate = (float)lDiff / (float)m_ExecTimeMS;

                if ( 1.0 > fRate)
                {
                    // Legs by step: [0,0.5) centre to left/top, [0.5,1.5) left/top to right/top,
                    // [1.5,2.5) right/top to left/bottom, [2.5,3.5) left/bottom to right/bottom,
                    // [3.5,4) right/bottom to centre. With a 400 ms cycle, HMax 10 and VMax 5, 100
                    // ms gives rate 0.25 and step 1.0, which is the second leg at local rate 0.5,
                    // so the offset is (0, -5).
                    float fStep = prvGetStep( fRate );
                    float fLocalBeginX = 0.0f;
                    float fLocalBeginY = 0.0f;
                    float fLocalEndX = 0.0f;
                    float fLocalEndY = 0.0f;

                    float fLocalRate = 0.0f;

                    // X軸上部左端へ移動する
                    if ( 0.5f > fStep )
                    {
                        // The outer legs last half a unit and the middle legs one unit, so each
                        // local rate is divided by its leg length to run 0..1.
                        fLocalRate = fStep / 0.5f;

                        fLocalBeginX = 0.0f;
                        fLocalBeginY = 0.0f;
                        fLocalEndX = m_TargetLeft;
                        fLocalEndY = m_TargetTop;
                    }
                    // X軸上部を右端へ移動する
                    else if ( 1.5f > fStep )
                    {
                        fLocalRate = ( fStep - 0.5f ) / 1.0f;

                        fLocalBeginX = m_TargetLeft;
                        fLocalBeginY = m_TargetTop;
                        fLocalEndX = m_TargetRight;
                        fLocalEndY = m_TargetTop;
                    }
                    // X軸下部を左端へ移動する
                    else if ( 2.5f > fStep )
                    {
                        fLocalRate = ( fStep - 1.5f ) / 1.0f;

                        fLocalBeginX = m_TargetRight;
                        fLocalBeginY = m_TargetTop;
                        fLocalEndX = m_TargetLeft;
                        fLocalEndY = m_TargetBottom;
                    }
                    // X軸下部を右端へ移動する
                    else if ( 3.5f > fStep )
                    {
                        fLocalRate = ( fStep - 2.5f ) / 1.0f;

                        fLocalBeginX = m_TargetLeft;
                        fLocalBeginY = m_TargetBottom;
                        fLocalEndX = m_TargetRight;
                        fLocalEndY = m_TargetBottom;
                    }
                    // 中央に戻る
                    else
                    {
                        fLocalRate = ( fStep - 3.5f ) / 0.5f;

                        fLocalBeginX = m_TargetRight;
                        fLocalBeginY = m_TargetBottom;
                        fLocalEndX = 0.0f;
                        fLocalEndY = 0.0f;
                    }

                    fOffsetX = Mathf.Lerp( fLocalBeginX, fLocalEndX, fLocalRate );
                    fOffsetY = Mathf.Lerp( fLocalBeginY, fLocalEndY, fLocalRate );
                }
                else
                {
                    // At the end of a cycle the clock restarts and the cycle counts as done; this
                    // frame's offset stays zero, which is the path's end point.
                    m_BeginTimeMS = KcTimeUtil.stfGetNowMS();
                    m_CountNow += 1;
                }
            }
            else
            {
                m_bRunning = false;
            }

            m_NowOffset.x = fOffsetX;
            m_NowOffset.y = fOffsetY;
        }

        //////////////////////////////////////////

        public void Start( int i_Count, long i_Time, float i_HMax, float i_VMax )
        {
            m_NowOffset.x = 0.0f;
            m_NowOffset.y = 0.0f;
            m_bRunning = false;

            // Any non-positive argument leaves the component stopped with a zero offset, even if a
            // quake was running, because both were reset above.
            if ( 0 >= i_Count || 0 >= i_Time || 0.0 >= i_HMax || 0.0 >= i_VMax ) { return; }

            m_CountNow   = 0;
            m_CountMax   = i_Count;
            m_ExecTimeMS = i_Time;
            m_BeginTimeMS = KcTimeUtil.stfGetNowMS();

            // Left and top are the negative bounds, right and bottom the positive ones.
            m_TargetLeft   = -i_HMax;
            m_TargetRight  =  i_HMax;
            m_TargetTop    = -i_VMax;
            m_TargetBottom =  i_VMax;

            m_bRunning = true;
        }

        //////////////////////////////////////////

        public bool IsRunning() { return m_bRunning; }

        //////////////////////////////////////////

        public Vector2 GetOffset() { return m_NowOffset; }

        //////////////////////////////////////////

        private bool        m_bRunning;

        private int         m_CountNow;
        private int         m_CountMax;

        /// <summary>
        /// Length of one cycle and start time of the current cycle, both in milliseconds from
        /// KcTimeUtil.stfGetNowMS.
        /// </summary>
        private long        m_ExecTimeMS;
        private long        m_BeginTimeMS;

        private float m_TargetLeft;
        private float m_TargetRight;
        private float m_TargetTop;
        private float m_TargetBottom;

        private Vector2     m_NowOffset   = Vector2.zero;
    }
}
