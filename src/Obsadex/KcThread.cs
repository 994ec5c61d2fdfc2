/*
 * Runs a worker delegate repeatedly on a background thread until it returns false, with a sleep
 * switch and captured exception text. Initialize sets the delegate and its parameter. Start
 * creates the thread and its wakeup event. Sleep toggles a flag that the loop checks between
 * worker calls.
 */
using System;
using System.Threading;

namespace Obsadex
{
	public sealed class KcThread : KcIReleasable
	{
		public delegate bool dgWorker( int i_ThreadID, object io_Param );


		private dgWorker m_ref_funcWorker;
		private object m_ref_WorkerParam;

		private Thread m_Thread;
		private AutoResetEvent m_EventWakeup;
		private bool m_bSleep;
		private string m_ExceptionMsg;

		/* ---------------------------------------- */
		private void prvWorking()
		{
			int ls_ThreadID = Thread.CurrentThread.ManagedThreadId;
			try
			{
				while ( true )
				{
					// The flag is read between worker calls, so Sleep(true) takes effect only
					// after the current call returns. The flag is also read again after each wake,
					// so a leftover signal costs only one extra pass.
					if ( false == m_bSleep ) {
						if ( null == m_ref_funcWorker ) { break; }
						else { if ( false == m_ref_funcWorker( ls_ThreadID, m_ref_WorkerParam ) ) { break; } }
					}
					else { m_EventWakeup.WaitOne(); }
				}
			}
			catch ( Exception e ) {
				// Any exception ends the loop. Its message stays available to IsOccurException and
				// GetExceptionMessage.
				m_ExceptionMsg = "Exception ThreadID: " + ls_ThreadID + ", " + e.Message;
			}
		}

		/* ---------------------------------------- */
		public void Initialize( dgWorker i_funcWorker, object io_Param )
		{
			m_ref_funcWorker = i_funcWorker;
			m_ref_WorkerParam = io_Param;
			m_ExceptionMsg = null;
		}
		public void Release() { if ( true == IsAlive() ) { m_Thread.Abort(); } }

		public void Start()
		{
			m_Thread = new Thread( prvWorking );
			m_Thread.IsBackground = true;
			m_EventWakeup = new AutoResetEvent( false );
			m_bSleep = false;
			
			m_Thread.Start();
		}
		public void Sleep( bool i_bOnOff )
		{
			if ( m_bSleep != i_bOnOff ) { m_bSleep = i_bOnOff; if ( false == i_bOnOff ) { m_EventWakeup.Set(); } }
		}

		public bool IsAlive() { bool ans = false; if ( null != m_Thread ) { ans = m_Thread.IsAlive; } return ans; }
		public bool IsOccurException() { return ( null != m_ExceptionMsg ); }
		public string GetExceptionMessage() { return m_ExceptionMsg; }
	} // class KcThread
} // namespace Obsadex
