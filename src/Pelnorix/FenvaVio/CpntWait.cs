/*
 * One-shot timer: Start with a positive duration in milliseconds marks it running, and each
 * Execute call clears the flag once that much time has passed since Start, so callers poll
 * IsRunning to learn when the wait is over.
 */
using Obsadex;

namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////

    public sealed class CpntWait : KcIReleasable
    {
        public CpntWait(){}

        //////////////////////////////////////////
        #region "KcIntf_Management[KcIF_Generic.cs]"
        public void Initialize()
        {
        }

        public void Release()
        {
        }

        //////////////////////////////////////////
        #endregion
        //////////////////////////////////////////
        public void Execute()
        {
            if ( !m_bRunning ) { return; }

            long lDiff = KcTimeUtil.stfGetNowMS() - m_BeginTimeMS;

            if ( lDiff >= m_ExecTimeMS )
            {
                m_bRunning = false;
            }
        }

        //////////////////////////////////////////

        public void Start( long i_Time )
        {
            // A non-positive duration is ignored and does not stop a wait already in progress.
            if ( 0 >= i_Time ) { return; }

            m_BeginTimeMS = KcTimeUtil.stfGetNowMS();
            m_ExecTimeMS  = i_Time;
            m_bRunning    = true;
        }

        //////////////////////////////////////////

        public bool IsRunning() { return m_bRunning; }

        //////////////////////////////////////////

        private bool m_bRunning;
        private long m_ExecTimeMS;
        private long m_BeginTimeMS;
    }
}
