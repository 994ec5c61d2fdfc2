using UnityEngine;

namespace Mimir
{
    /// <summary>
    /// ログユーティリティ
    /// </summary>
    public static class MmLogUtil
    {
        private static void stfprvLog(string i_Msg)
        {
            // Writes to Android logcat with tag UnityApp at info level. It needs the Android Java
            // runtime. The class handle is released after each call.
            using (AndroidJavaClass _Log = new AndroidJavaClass("android.util.Log"))
            {
                _Log.CallStatic<int>("i", "UnityApp", i_Msg);
            }
        }

        /// <summary>
        /// Logを表示
        /// </summary>
        /// <param name="i_Msg">メッセージ</param>
        public static void stfLog(object i_Msg)
        {
            // A null message is skipped silently.
            if (null != i_Msg)
            {
                stfprvLog(i_Msg.ToString());
            }
        }

        /// <summary>
        /// Debug時にLogを表示
        /// </summary>
        /// <param name="i_Msg">メッセージ</param>
        public static void stfDebugLog(object i_Msg)
        {
            // Release builds drop these messages.
            if (Debug.isDebugBuild)
            {
                stfLog(i_Msg);
            }
        }
    }
}
