// Stand-in for the Unity engine's Android bridge and immediate-mode GUI. android.util.Log's static calls
// write the line to the console, as logcat would show it; GUILayout draws nothing.
using System;

namespace UnityEngine
{
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "android.util.Log" && args.Length >= 2) Debug.Log(args[1]);
            return default(T);
        }
        public void Dispose() { }
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
        public static bool Button(string text) { return false; }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }
}
