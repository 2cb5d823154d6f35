// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and the
// serialization attributes. Plain C# that keeps the state the game's scripts read and write; the
// frame loop that calls their messages is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// The header text is dropped here; Unity's HeaderAttribute keeps it in a public header field
    /// for the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The bounds are dropped here; Unity's RangeAttribute keeps them in public min and max fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// The required type is ignored, so AddComponent adds nothing extra here; Unity adds the
    /// required component when the script is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    /// <summary>Base of everything the engine owns. A destroyed object, and a component made with
    /// `new` instead of AddComponent, compares equal to null and is false as a bool.</summary>
    public class Object
    {
        internal bool _Destroyed;
        internal bool _Created = true;
        string _Name = "";

        public virtual string name { get { return _Name; } set { _Name = value; } }

        internal bool IsAlive { get { return _Created && !_Destroyed; } }

        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || !a.IsAlive;
            bool bNull = ReferenceEquals(b, null) || !b.IsAlive;
            if (aNull || bNull) return aNull && bNull;
            return false;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && !IsAlive); }
        public override int GetHashCode() { return GetInstanceID(); }
        /// <summary>
        /// Gives the short type name, as "Door (Rigidbody2D)"; Unity's version writes the full name
        /// with its namespace, as "Door (UnityEngine.Rigidbody2D)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Instantiate(original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Instantiate(original, null, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Engine.FindAll<T>()) return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return new List<T>(Engine.FindAll<T>()).ToArray(); }

        internal Object CloneMemberwise() { return (Object)MemberwiseClone(); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _Components = new List<Component>();
        internal Transform _Transform;
        internal bool _ActiveSelf = true;
        internal Engine.SceneData _Scene;
        internal bool _PendingBuild;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            _Transform = (Transform)Engine.CreateComponent(rect ? typeof(RectTransform) : typeof(Transform), this);
            Engine.Register(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
            }
        }

        /// <summary>A bare object for cloning: no transform yet and not registered.</summary>
        internal GameObject(string name, bool bare) { this.name = name; }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _Transform; } }
        public bool activeSelf { get { return _ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!_ActiveSelf || _Destroyed) return false;
                Transform parent = _Transform._Parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public SceneManagement.Scene scene { get { return Engine.SceneOf(this); } }

        public void SetActive(bool value)
        {
            if (_ActiveSelf == value) return;
            Engine.ChangeActive(this, () => _ActiveSelf = value);
        }

        /// <summary>
        /// Any string is compared as it is here; Unity reports an error when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public bool CompareTag(string other) { return tag == other; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(_Transform is RectTransform))
            {
                Engine.ReplaceTransform(this);
                return _Transform;
            }
            Component c = Engine.CreateComponent(type, this);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _Components)
            {
                if (c.IsAlive && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in _Components)
            {
                if (c.IsAlive && c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectChildren(this, includeInactive, list);
            return list.ToArray();
        }

        static void CollectChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go._Transform._Children.ToArray())
            {
                CollectChildren(child.gameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _Transform; t != null; t = t._Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            for (Transform t = _Transform; t != null; t = t._Parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Engine.SendMessage(this, methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>
        /// The whole name is compared and a "/" has no meaning here; Unity treats a name containing
        /// "/" as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined just gives an empty array here; Unity throws a UnityException
        /// for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _GameObject;

        /// <summary>A component made with `new` is not attached and compares equal to null.</summary>
        protected Component() { _Created = false; }

        public GameObject gameObject { get { return _GameObject; } }
        public Transform transform { get { return _GameObject == null ? null : _GameObject._Transform; } }
        public override string name { get { return _GameObject == null ? "" : _GameObject.name; } set { if (_GameObject != null) _GameObject.name = value; } }
        public string tag { get { return _GameObject.tag; } set { _GameObject.tag = value; } }

        public bool CompareTag(string tag) { return _GameObject.CompareTag(tag); }
        public T GetComponent<T>() { return _GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _GameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _GameObject.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _GameObject.SendMessage(methodName, value, options); }

        // Hooks for the engine's own components (Animator, AudioSource, ParticleSystem ...).
        internal virtual void OnEngineFrame(float deltaTime) { }
        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }
        internal virtual void OnEngineDestroy() { }

        // Engine bookkeeping of the messages already sent.
        [NonSerialized] internal bool _Awoken;
        [NonSerialized] internal bool _Started;
        [NonSerialized] internal bool _EnableSent;

        internal virtual bool IsEnabledSelf { get { return true; } }
    }

    public class Behaviour : Component
    {
        bool _Enabled = true;

        public bool enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value) return;
                _Enabled = value;
                Engine.RefreshEnabled(this);
            }
        }

        public bool isActiveAndEnabled { get { return _Enabled && _GameObject != null && _GameObject.activeInHierarchy; } }

        internal override bool IsEnabledSelf { get { return _Enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> _Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            // With no method of that name, FindMethod gives null and the Invoke call throws a
            // NullReferenceException here; Unity logs an error that the coroutine could not be
            // started.
            var method = Engine.FindMethod(GetType(), methodName);
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in _Coroutines.ToArray()) if (c._Root == routine) c.Stop();
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in _Coroutines.ToArray()) if (c._MethodName == methodName) c.Stop();
        }

        public void StopAllCoroutines() { foreach (Coroutine c in _Coroutines.ToArray()) c.Stop(); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _Seconds;
        public WaitForSeconds(float seconds) { _Seconds = seconds; }
    }

    /// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _Owner;
        internal IEnumerator _Root;
        internal string _MethodName;
        internal readonly Stack<IEnumerator> _Stack = new Stack<IEnumerator>();
        internal float _ResumeAt;
        internal object _WaitFor;
        internal int _LastFrame = -1;
        internal bool _Done;

        internal void Stop()
        {
            _Done = true;
            if (_Owner != null) _Owner._Coroutines.Remove(this);
        }
    }
}
