// Stand-in for the Unity engine's player loop: one Frame() a frame runs scene loads, Awake/Start/Update,
// coroutines, Invoke, end-of-frame coroutines and destruction, in the engine's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps from 0 straight to 1 when the operation is done. There is no
        /// allowSceneActivation or completed event here, while Unity's AsyncOperation reports
        /// progress in between and has both.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal Func<bool> waitUntil;
        internal int readyFrame;
        internal bool endOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
        internal void stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    /// <summary>The player loop and the bookkeeping of live objects.</summary>
    public static class Runtime
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal class Invocation { public string method; public float at; }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrameStart = -1;
        static bool inEndOfFrame;

        /// <summary>Exceptions thrown by the game's code during frames (the engine logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
        }

        /// <summary>The live objects that have no parent.</summary>
        public static GameObject[] Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in LiveObjects()) if (go.transform.parent == null) roots.Add(go);
            return roots.ToArray();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            go.scene = SceneManagement.SceneManager.GetActiveScene().name;
        }

        internal static void MakeAsset(GameObject go)
        {
            go.asset = true;
            objects.Remove(go);
            foreach (Transform c in go.transform.childList) MakeAsset(c.gameObject);
        }

        /// <summary>Runs one frame of the player loop, paced at Application.targetFrameRate in real time.</summary>
        public static void Frame()
        {
            int fps = Application.targetFrameRate;
            double now = clock.Elapsed.TotalSeconds;
            if (fps > 0 && lastFrameStart >= 0)
            {
                double wait = lastFrameStart + 1.0 / fps - now;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            else if (lastFrameStart >= 0) Thread.Sleep(1);
            now = clock.Elapsed.TotalSeconds;
            Time.unscaledDeltaTime = lastFrameStart < 0 ? 0f : (float)Math.Min(now - lastFrameStart, 0.333);
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            lastFrameStart = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            SceneManagement.SceneManager.processLoads();

            // No FixedUpdate runs in this loop, unlike Unity's, which calls FixedUpdate at fixed
            // steps before Update. Only Start, Update, coroutines, Invoke calls, LateUpdate and
            // end-of-frame coroutines are driven.
            List<MonoBehaviour> behaviours = activeBehaviours();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.destroyed || b.started || !b.awoken || !b.isActiveAndEnabled) continue;
                b.started = true;
                object r = CallMethod(b, "Start", null);
                if (r is IEnumerator) b.StartCoroutine((IEnumerator)r);
            }
            foreach (MonoBehaviour b in behaviours)
                if (!b.destroyed && b.started && b.isActiveAndEnabled) CallMethod(b, "Update", null);

            foreach (Coroutine c in allCoroutines())
                if (!c.done && !c.endOfFrame && c.readyFrame <= Time.frameCount && (c.waitUntil == null || c.waitUntil())) Step(c);

            foreach (MonoBehaviour b in activeBehaviours())
            {
                foreach (Invocation i in b.invokes.ToArray())
                {
                    if (i.at > Time.time || b.destroyed) continue;
                    b.invokes.Remove(i);
                    CallMethod(b, i.method, null);
                }
            }
            foreach (MonoBehaviour b in activeBehaviours())
                if (!b.destroyed && b.started && b.isActiveAndEnabled) CallMethod(b, "LateUpdate", null);

            inEndOfFrame = true;
            foreach (Coroutine c in allCoroutines())
                if (!c.done && c.endOfFrame) { c.endOfFrame = false; Step(c); }
            inEndOfFrame = false;

            foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
            {
                if (d.Value > Time.time) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            Input.endFrame();
        }

        static List<MonoBehaviour> activeBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            }
            return list;
        }

        static List<Coroutine> allCoroutines()
        {
            List<Coroutine> list = new List<Coroutine>();
            foreach (MonoBehaviour b in activeBehaviours()) list.AddRange(b.coroutines);
            return list;
        }

        /// <summary>Advances a coroutine to its next yield and records what it waits for.</summary>
        internal static void Step(Coroutine c)
        {
            c.waitUntil = null;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more || c.done) { c.stop(); return; }
            object y = c.routine.Current;
            c.readyFrame = Time.frameCount + 1;
            if (y is WaitForSeconds)
            {
                float until = Time.time + ((WaitForSeconds)y).seconds;
                c.waitUntil = () => Time.time >= until;
            }
            else if (y is WaitForEndOfFrame)
            {
                c.endOfFrame = true;
                if (inEndOfFrame) c.readyFrame = Time.frameCount + 1;
            }
            else if (y is Coroutine)
            {
                Coroutine other = (Coroutine)y;
                c.waitUntil = () => other.done;
                c.readyFrame = 0;
            }
            else if (y is AsyncOperation)
            {
                AsyncOperation op = (AsyncOperation)y;
                c.waitUntil = () => op.isDone;
            }
            else if (y is CustomYieldInstruction)
            {
                CustomYieldInstruction ci = (CustomYieldInstruction)y;
                c.waitUntil = () => !ci.keepWaiting;
            }
            else if (y is IEnumerator)
            {
                Coroutine nested = c.owner.StartCoroutine((IEnumerator)y);
                if (nested != null) c.waitUntil = () => nested.done;
                c.readyFrame = 0;
                if (nested == null || nested.done) { Step(c); }
            }
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Calls a method by name on a component, as the engine's messages do. The method found for
        /// a type, name and argument type is kept, since the loop calls Update and the others every frame.</summary>
        internal static object CallMethod(object target, string methodName, object arg)
        {
            Type argType = arg == null ? null : arg.GetType();
            var key = (target.GetType(), methodName, argType);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                m = findMethod(key.Item1, methodName, argType);
                methods[key] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
            catch (Exception e) { Report(e); return null; }
        }

        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

        static MethodInfo findMethod(Type type, string methodName, Type argType)
        {
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != methodName) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 0 || (n == 1 && argType != null && mi.GetParameters()[0].ParameterType.IsAssignableFrom(argType)) || (n == 1 && argType == null && !mi.GetParameters()[0].ParameterType.IsValueType))
                    {
                        m = mi;
                        if (n == (argType == null ? 0 : 1)) break;
                    }
                }
            }
            return m;
        }

        internal static void OnAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && c.gameObject.activeInHierarchy) awake(b);
        }

        static void awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            CallMethod(b, "Awake", null);
            if (!b.destroyed && b.isActiveAndEnabled) CallMethod(b, "OnEnable", null);
        }

        internal static void OnActivated(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null) continue;
                if (!b.awoken) awake(b);
                else if (b.enabled) CallMethod(b, "OnEnable", null);
            }
            foreach (Transform t in go.transform.childList.ToArray()) OnActivated(t.gameObject);
        }

        internal static void OnDeactivated(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || !b.awoken) continue;
                b.StopAllCoroutines();
                if (b.enabled) CallMethod(b, "OnDisable", null);
            }
            foreach (Transform t in go.transform.childList.ToArray()) OnDeactivated(t.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.childList.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                Transform p = go.transform.parent;
                if (p != null) p.childList.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            // Destroying a Transform does nothing and reports nothing here, whereas Unity refuses
            // it and logs an error.
            if (comp is Transform) return;
            obj.destroyed = true;
            if (comp == null) return;
            MonoBehaviour b = comp as MonoBehaviour;
            if (b != null)
            {
                b.StopAllCoroutines();
                b.invokes.Clear();
                if (b.awoken)
                {
                    if (b.enabled && comp.gameObject.activeInHierarchy) CallMethod(b, "OnDisable", null);
                    CallMethod(b, "OnDestroy", null);
                }
            }
            comp.gameObject.components.Remove(comp);
        }

        /// <summary>Destroys every object and clears the queues (a fresh start for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            destroyQueue.Clear();
            Exceptions.Clear();
            SceneManagement.SceneManager.reset();
            Input.reset();
        }

        /// <summary>Copies an object, its children and its components' serialized fields.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = cloneTree(source, map, false);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) copyFields((Component)pair.Key, (Component)pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (GameObject go in treeOf(copy)) foreach (Component c in go.components.ToArray()) OnAdded(c);
            return original is GameObject ? (Object)copy : map[original];
        }

        static IEnumerable<GameObject> treeOf(GameObject go)
        {
            yield return go;
            foreach (Transform t in go.transform.childList.ToArray()) foreach (GameObject g in treeOf(t.gameObject)) yield return g;
        }

        static GameObject cloneTree(GameObject src, Dictionary<Object, Object> map, bool asChild)
        {
            GameObject dst = new GameObject(src.name, src.placeholder, false);
            dst.active = src.active;
            dst.tag = src.tag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localScale = src.transform.localScale;
            dst.transform.localRotation = src.transform.localRotation;
            copyFields(src.transform, dst.transform, map);
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.attach(dst);
                dst.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.childList)
            {
                GameObject cc = cloneTree(child.gameObject, map, true);
                cc.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        static void copyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool engine = src.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!engine && !serialized) continue;
                    f.SetValue(dst, remap(f.GetValue(src), f.FieldType, map));
                }
            }
        }

        static object remap(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            // The copy gets a new, empty event of the same type. Listeners set up on the original
            // are therefore missing from the copy, including persistent ones that Unity's
            // Instantiate would carry over.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
            if (value is Array)
            {
                Array a = (Array)((Array)value).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(remap(a.GetValue(i), type.GetElementType(), map), i);
                return a;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList l = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in (IList)value) l.Add(remap(e, null, map));
                return l;
            }
            // Any other value is shared by reference between the original and the copy. This
            // includes instances of plain serializable classes, which Unity's Instantiate copies
            // deeply, and types Unity does not serialize, such as dictionaries, which Unity would
            // leave at their defaults in the copy.
            return value;
        }
    }

    /// <summary>
    /// Only these members exist here. Unity's Time also has realtimeSinceStartup, fixedDeltaTime,
    /// maximumDeltaTime and others.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>Scaled time runs this many times as fast as real time (1 by default).</summary>
        public static float timeScale = 1f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeSinceLevelLoad { get { return time - SceneManagement.SceneManager.loadTime; } }
    }
}
