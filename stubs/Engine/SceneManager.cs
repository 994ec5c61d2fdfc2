// Stand-in for the Unity engine's scene manager. There is no scene data: a loaded scene is one root
// placeholder GameObject named after the scene, holding the component "<name>SceneController" when the
// program has that class (else the scene is empty). Loads take effect at the next frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = string.Empty;
        static readonly Dictionary<string, GameObject> roots = new Dictionary<string, GameObject>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static float loadTime;

        /// <summary>Stand-in for the scenes' data: called with each new scene's root before its controller
        /// is added, for the host to add what the scene held and the code does not find by path.</summary>
        public static Action<string, GameObject> sceneContent;

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
            operations.Add(op);
            return op;
        }

        /// <summary>Destroys the roots of that scene (at the end of the frame).</summary>
        public static bool UnloadScene(string sceneName)
        {
            bool found = false;
            foreach (GameObject go in Runtime.LiveObjects())
            {
                if (go.transform.parent == null && go.scene == sceneName) { Object.Destroy(go); found = true; }
            }
            roots.Remove(sceneName);
            return found;
        }

        /// <summary>The root object of the active scene.</summary>
        internal static GameObject activeRoot()
        {
            GameObject root;
            return roots.TryGetValue(active, out root) && root != null ? root : null;
        }

        /// <summary>The root object of a loaded scene, or null.</summary>
        public static GameObject GetRoot(string sceneName)
        {
            GameObject root;
            return roots.TryGetValue(sceneName, out root) && root != null ? root : null;
        }

        internal static void processLoads()
        {
            KeyValuePair<string, LoadSceneMode>[] loads = pending.ToArray();
            AsyncOperation[] ops = operations.ToArray();
            pending.Clear();
            operations.Clear();
            for (int i = 0; i < loads.Length; i++)
            {
                load(loads[i].Key, loads[i].Value);
                ops[i].isDone = true;
            }
        }

        static void load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Runtime.LiveObjects())
                    if (go.transform.parent == null && go.scene != Runtime.DontDestroyScene) Runtime.DestroyNow(go);
                roots.Clear();
                active = name;
                loadTime = Time.time;
            }
            GameObject root = new GameObject(name, true, false);
            root.scene = name;
            roots[name] = root;
            if (sceneContent != null) sceneContent(name, root);
            Type controller = findType(name + "SceneController");
            if (controller != null) root.AddComponent(controller);
        }

        static Type findType(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name, false);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            return null;
        }

        internal static void reset()
        {
            active = string.Empty;
            roots.Clear();
            pending.Clear();
            operations.Clear();
        }
    }
}
