// Stand-in for the Unity engine: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
// Objects behave as in the engine, plainly: Destroy takes effect at the end of the frame, after which
// the object compares equal to null; placeholders (scene roots, Resources prefabs and all under them)
// make missing children on Find and add a missing concrete component on GetComponent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        static int nextId = 1;
        readonly int id = nextId++;
        string _name = string.Empty;
        internal bool destroyed;

        /// <summary>
        /// There is no destroyed check here, so the name can still be read and set after Destroy
        /// takes effect, while Unity throws a MissingReferenceException.
        /// </summary>
        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : (other == null && IsNull(this)); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Runtime.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go == null) return;
            go.transform.root.gameObject.scene = Runtime.DontDestroyScene;
        }

        public static Object Instantiate(Object original) { return Runtime.Clone(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Runtime.Clone(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Runtime.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Runtime.Clone(original, parent); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Runtime.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                T c = go.GetComponentNoCreate(typeof(T)) as T;
                if (c != null) return c;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool placeholder;
        internal bool asset;
        internal string scene;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        public GameObject(string name, params Type[] types) : this(name, false, false)
        {
            foreach (Type t in types) AddComponent(t);
        }
        internal GameObject(string name, bool placeholder, bool asset)
        {
            this.name = name;
            this.placeholder = placeholder;
            this.asset = asset;
            _transform = new RectTransform();
            _transform.attach(this);
            components.Add(_transform);
            if (!asset) Runtime.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string can be stored here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parent)
                    if (!t.gameObject.active) return false;
                return !asset && !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Runtime.OnActivated(this);
            if (was && !activeInHierarchy) Runtime.OnDeactivated(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return _transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.attach(this);
            components.Add(c);
            // Unity sets no tag when a component is added; there the MainCamera tag comes from the
            // scene or is set by code.
            if (c is Camera && name == "Main Camera") tag = "MainCamera";
            Runtime.OnAdded(c);
            return c;
        }

        internal Component GetComponentNoCreate(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        /// <summary>On a placeholder, a concrete component that is missing is added.</summary>
        public Component GetComponent(Type type)
        {
            Component c = GetComponentNoCreate(type);
            if (c == null && placeholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
                c = AddComponent(type);
            return c;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T && !c.destroyed) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T found = findInChildren<T>(_transform, true, includeInactive);
            if (found == null && placeholder && !typeof(T).IsAbstract && !typeof(T).IsInterface)
                found = (T)(object)AddComponent(typeof(T));
            return found;
        }
        /// <summary>The object itself is searched whatever its state; its children only when active (or asked).</summary>
        static T findInChildren<T>(Transform t, bool self, bool includeInactive)
        {
            if (!self && !includeInactive && !t.gameObject.active) return default(T);
            foreach (Component c in t.gameObject.components) if (c is T && !c.destroyed) return (T)(object)c;
            foreach (Transform child in t.childList.ToArray())
            {
                T r = findInChildren<T>(child, false, includeInactive);
                if (r != null) return r;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy || t.gameObject.asset)
                    foreach (Component c in t.gameObject.components) if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            collect(_transform, includeInactive, list);
            return list.ToArray();
        }
        static void collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.active) return;
            foreach (Component c in t.gameObject.components) if (c is T && !c.destroyed) list.Add((T)(object)c);
            foreach (Transform child in t.childList) collect(child, includeInactive, list);
        }

        /// <summary>Finds an active object by name (or by "a/b" path from a root). On a scene whose root is a
        /// placeholder, a missing object is made under that root, as the scene data would have held it.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Runtime.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    if (go.transform.parent == null)
                    {
                        Transform t = go.transform.findPath(name.TrimStart('/'), false);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                else if (go.name == name) return go;
            }
            GameObject root = SceneManagement.SceneManager.activeRoot();
            if (root != null && root.placeholder) return root.transform.Find(name.TrimStart('/')).gameObject;
            return null;
        }

        /// <summary>Calls the method of that name on every component that has one (any visibility).</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                Runtime.CallMethod(c, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        GameObject _gameObject;
        internal void attach(GameObject go) { _gameObject = go; }
        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null) { _gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        /// <summary>
        /// Setting this only stores the flag, while Unity also calls OnEnable or OnDisable when the
        /// value changes on an active object.
        /// </summary>
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Runtime.Invocation> invokes = new List<Runtime.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            Runtime.Step(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Runtime.CallMethod(this, methodName, null));
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.routine == routine) c.stop();
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.stop(); }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new Runtime.Invocation { method = methodName, at = Time.time + time });
        }
        public bool IsInvoking(string methodName) { return invokes.Exists(i => i.method == methodName); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> childList = new List<Transform>();
        Transform _parent;
        Vector3 _localPosition = Vector3.zero;
        Vector3 _localScale = Vector3.one;
        Quaternion _localRotation = Quaternion.identity;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return childList.Count; } }
        public Transform GetChild(int index) { return childList[index]; }
        public IEnumerator GetEnumerator() { return childList.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this._parent) return;
            Vector3 pos = position;
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent.childList.Remove(this);
            _parent = p;
            if (p != null)
            {
                p.childList.Add(this);
                gameObject.scene = null;
                if (p.gameObject.asset && !gameObject.asset) Runtime.MakeAsset(gameObject);
            }
            else
            {
                gameObject.scene = SceneManagement.SceneManager.GetActiveScene().name;
            }
            // Only the world position is kept, while Unity with worldPositionStays also keeps the
            // world rotation and scale by adjusting the local ones.
            if (worldPositionStays) position = pos;
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Runtime.OnActivated(gameObject);
            if (was && !now) Runtime.OnDeactivated(gameObject);
        }

        public void SetAsLastSibling()
        {
            // A root object stays where it is here, while Unity moves a root object to the end of
            // its scene's root list.
            if (_parent == null) return;
            _parent.childList.Remove(this);
            _parent.childList.Add(this);
        }

        /// <summary>Finds a child by name or "a/b" path; on a placeholder a missing path is made.</summary>
        public Transform Find(string name) { return findPath(name, true); }
        public Transform FindChild(string name) { return findPath(name, true); }

        internal Transform findPath(string path, bool create)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.childList) if (c.gameObject.name == part && !c.gameObject.destroyed) { next = c; break; }
                if (next == null)
                {
                    if (!create || !t.gameObject.placeholder) return null;
                    GameObject made = new GameObject(part, true, t.gameObject.asset);
                    made.transform.SetParent(t, false);
                    next = made.transform;
                }
                t = next;
            }
            return t;
        }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return _parent == null ? m : _parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint(value); }
        }
    }

    /// <summary>Every object's transform is a RectTransform here; its layout values are plain state.</summary>
    public class RectTransform : Transform
    {
        /// <summary>
        /// Here this is just the local position's x and y, while in Unity it is the pivot's offset
        /// from the anchor reference point, which matches localPosition only when that point sits
        /// at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin = Vector2.zero;
        public Vector2 offsetMax = Vector2.zero;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The size here is sizeDelta alone, while in Unity the rect also grows by the parent's
        /// size times (anchorMax - anchorMin), so the two agree only when the anchors meet.
        /// Example: sizeDelta (100, 100) with pivot (0.5, 0.5) gives x = -50, y = -50, width 100,
        /// height 100.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }
}
