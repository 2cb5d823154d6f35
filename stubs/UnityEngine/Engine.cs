// Stand-in for the Unity engine: the plain frame loop. It keeps every live GameObject, sends the
// scripts' messages (Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy,
// mouse messages) by name, runs coroutines, clones objects and destroys them at the end of a frame.
// The host (example/ and tests/) drives it through UnityEngine.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class SceneData
        {
            public string Name;
            public int Handle;
            public bool Loaded = true;
        }

        static readonly List<GameObject> _Objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> _DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> _Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Action> EndOfFrame = new List<Action>();

        internal static SceneData DontDestroyScene = new SceneData { Name = "DontDestroyOnLoad", Handle = -1 };
        internal static SceneData ActiveScene = new SceneData { Name = "Untitled", Handle = 0 };
        internal static SceneData BuildingScene;
        internal static readonly List<GameObject> Built = new List<GameObject>();
        internal static int FrameCount;
        internal static bool InFrame;
        static float _FixedAccumulator;
        static GameObject _Pressed;

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in _Objects.ToArray()) if (go.IsAlive) yield return go;
        }

        internal static IEnumerable<T> FindAll<T>() where T : Object
        {
            foreach (GameObject go in LiveObjects())
            {
                if (typeof(T) == typeof(GameObject)) { if (go.activeInHierarchy) yield return (T)(Object)go; continue; }
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go._Components.ToArray()) if (c.IsAlive && c is T t) yield return t;
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in _Objects.ToArray()) DestroyNow(go);
            _Objects.Clear();
            _DestroyQueue.Clear();
            EndOfFrame.Clear();
            Built.Clear();
            BuildingScene = null;
            _Pressed = null;
            _FixedAccumulator = 0f;
            FrameCount = 0;
            InFrame = false;
        }

        // ---- creation -------------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            go._Scene = BuildingScene ?? ActiveScene;
            _Objects.Add(go);
            if (BuildingScene != null) { go._PendingBuild = true; Built.Add(go); }
        }

        internal static Component CreateComponent(Type type, GameObject go)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c._GameObject = go;
            c._Created = true;
            go._Components.Add(c);
            return c;
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (go._PendingBuild || !go.activeInHierarchy) return;
            Awake(c);
            Enable(c);
        }

        internal static void ReplaceTransform(GameObject go)
        {
            Transform old = go._Transform;
            RectTransform rect = new RectTransform();
            rect._GameObject = go;
            rect._Created = true;
            rect._LocalPosition = old._LocalPosition;
            rect._LocalRotation = old._LocalRotation;
            rect._LocalScale = old._LocalScale;
            rect._Parent = old._Parent;
            if (old._Parent != null) old._Parent._Children[old._Parent._Children.IndexOf(old)] = rect;
            foreach (Transform child in old._Children) { child._Parent = rect; rect._Children.Add(child); }
            go._Components[go._Components.IndexOf(old)] = rect;
            go._Transform = rect;
        }

        /// <summary>Runs Awake and OnEnable for the objects made while a scene was built, once its
        /// fields are all set, as Unity's loader does.</summary>
        internal static void FinishBuild()
        {
            GameObject[] built = Built.ToArray();
            Built.Clear();
            BuildingScene = null;
            foreach (GameObject go in built) go._PendingBuild = false;
            foreach (GameObject go in built)
            {
                if (go.IsAlive && go.activeInHierarchy) Activate(go);
            }
        }

        // ---- activation -----------------------------------------------------------------------

        /// <summary>Sends Awake and OnEnable to the components of an object that has come on.</summary>
        static void Activate(GameObject go)
        {
            foreach (Component c in go._Components.ToArray()) { Awake(c); Enable(c); }
        }

        static void Awake(Component c)
        {
            if (c._Awoken || !c.IsAlive) return;
            c._Awoken = true;
            if (c is MonoBehaviour mb) Call(mb, "Awake", null);
        }

        static void Enable(Component c)
        {
            if (c._EnableSent || !c.IsAlive || !c.IsEnabledSelf || !c.gameObject.activeInHierarchy) return;
            c._EnableSent = true;
            c.OnEngineEnable();
            if (c is MonoBehaviour mb) Call(mb, "OnEnable", null);
        }

        static void Disable(Component c)
        {
            if (!c._EnableSent) return;
            c._EnableSent = false;
            c.OnEngineDisable();
            if (c is MonoBehaviour mb)
            {
                Call(mb, "OnDisable", null);
            }
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (b.gameObject == null || b.gameObject._PendingBuild || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) { Awake(b); Enable(b); }
            else Disable(b);
        }

        /// <summary>Applies a change that may turn objects on or off in the hierarchy, then sends
        /// Awake/OnEnable to what came on and OnDisable to what went off.</summary>
        internal static void ChangeActive(GameObject go, Action change)
        {
            List<GameObject> subtree = new List<GameObject>();
            Collect(go, subtree);
            bool[] before = new bool[subtree.Count];
            for (int i = 0; i < subtree.Count; i++) before[i] = subtree[i].activeInHierarchy;
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                GameObject g = subtree[i];
                bool now = g.activeInHierarchy;
                if (now == before[i] || g._PendingBuild) continue;
                if (now)
                {
                    Activate(g);
                }
                else
                {
                    foreach (Component c in g._Components.ToArray())
                    {
                        Disable(c);
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                    if (_Pressed == g) _Pressed = null;
                }
            }
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go._Transform._Children) Collect(child.gameObject, list);
        }

        // ---- destroying -----------------------------------------------------------------------

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            _DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go._Transform._Children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go._Components.ToArray()) DestroyComponent(c);
                go._Destroyed = true;
                Transform parent = go._Transform._Parent;
                if (parent != null) parent._Children.Remove(go._Transform);
                _Objects.Remove(go);
                if (_Pressed == go) _Pressed = null;
            }
            else if (obj is Transform tr)
            {
                // Destroying a Transform destroys its whole GameObject here; Unity refuses to
                // destroy a Transform component and logs an error asking for the GameObject to be
                // destroyed instead.
                DestroyNow(tr.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject._Components.Remove(c);
            }
            else
            {
                obj._Destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c._Destroyed) return;
            Disable(c);
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (c._Awoken) Call(mb, "OnDestroy", null);
            }
            c.OnEngineDestroy();
            c._Destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // A child or its component marks its root's scene here, so the whole tree survives;
            // Unity only accepts root objects or components on them and warns otherwise.
            go._Transform.root.gameObject._Scene = DontDestroyScene;
        }

        internal static SceneManagement.Scene SceneOf(GameObject go)
        {
            return new SceneManagement.Scene(go._Transform.root.gameObject._Scene);
        }

        /// <summary>Destroys every root object of a scene at once (a scene being unloaded).</summary>
        internal static void DestroyScene(SceneData scene)
        {
            foreach (GameObject go in _Objects.ToArray())
            {
                if (go.IsAlive && go._Transform._Parent == null && go._Scene == scene) DestroyNow(go);
            }
        }

        // ---- cloning --------------------------------------------------------------------------

        internal static Object Instantiate(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original is Component comp)
            {
                GameObject clone = (GameObject)Instantiate(comp.gameObject, parent, position, rotation);
                int index = comp.gameObject._Components.IndexOf(comp);
                return clone._Components[index];
            }
            if (!(original is GameObject source))
            {
                // A shallow MemberwiseClone, so arrays, lists and other reference fields stay
                // shared with the original; Unity's Instantiate copies such an object through its
                // serializer.
                Object copy = original.CloneMemberwise();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> made = new List<GameObject>();
            GameObject root = CloneTree(source, map, made);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            if (parent != null) root._Transform.SetParent(parent, false);
            else { root._Transform.position = source.transform.position; root._Transform.rotation = source.transform.rotation; }
            if (position.HasValue) root._Transform.position = position.Value;
            if (rotation.HasValue) root._Transform.rotation = rotation.Value;

            foreach (GameObject go in made) Register(go);
            if (BuildingScene == null)
            {
                foreach (GameObject go in made) if (go.activeInHierarchy) Activate(go);
            }
            return root;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<GameObject> made)
        {
            GameObject go = new GameObject(source.name, false);
            go.tag = source.tag;
            go.layer = source.layer;
            go._ActiveSelf = source._ActiveSelf;
            map[source] = go;
            made.Add(go);
            foreach (Component c in source._Components)
            {
                if (!c.IsAlive) continue;
                Component copy = CreateComponent(c.GetType(), go);
                if (c is Transform t)
                {
                    Transform ct = (Transform)copy;
                    go._Transform = ct;
                    ct._LocalPosition = t._LocalPosition;
                    ct._LocalRotation = t._LocalRotation;
                    ct._LocalScale = t._LocalScale;
                    if (t is RectTransform rt) ((RectTransform)ct).sizeDelta = rt.sizeDelta;
                }
                map[c] = copy;
            }
            foreach (Transform child in source._Transform._Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, made);
                childCopy._Transform._Parent = go._Transform;
                go._Transform._Children.Add(childCopy._Transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool script = from is MonoBehaviour;
            for (Type type = from.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.Attributes & FieldAttributes.NotSerialized) != 0 || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                    if (script && !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                    field.SetValue(to, CloneValue(field.GetValue(from), map));
                }
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(CloneValue(item, map));
                return list;
            }
            // Other values are returned as they are, so an instance of a [Serializable] class ends
            // up shared by the original and the clone; Unity gives the clone its own copy.
            return value;
        }

        // ---- messages -------------------------------------------------------------------------

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
                }
                if (found != null) break;
            }
            _Methods[key] = found;
            return found;
        }

        /// <summary>Calls a message on a script if it has it; exceptions are logged, as Unity does.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
                object result = m.Invoke(mb, args);
                // Any message whose method returns an IEnumerator is run as a coroutine here,
                // Awake and Update included; Unity does not let those two be coroutines.
                if (result is IEnumerator routine && mb.IsAlive) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Host.ReportException(e.InnerException ?? e);
            }
            return true;
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            if (!go.IsAlive || !go.activeInHierarchy) return;
            bool received = false;
            foreach (Component c in go._Components.ToArray())
            {
                if (c.IsAlive && c is MonoBehaviour mb) received |= Call(mb, name, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver on " + go.name);
            }
        }

        static List<MonoBehaviour> RunningScripts()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in _Objects.ToArray())
            {
                if (!go.IsAlive || go._PendingBuild || !go.activeInHierarchy) continue;
                foreach (Component c in go._Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.IsAlive && mb.enabled) list.Add(mb);
                }
            }
            return list;
        }

        static void Broadcast(string name, bool startedOnly)
        {
            foreach (MonoBehaviour mb in RunningScripts())
            {
                if (mb.IsAlive && mb.enabled && mb.gameObject.activeInHierarchy && (!startedOnly || mb._Started)) Call(mb, name, null);
            }
        }

        internal static void BroadcastAll(string name, object arg)
        {
            foreach (MonoBehaviour mb in RunningScripts()) Call(mb, name, arg);
        }

        // ---- coroutines -----------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            Coroutine co = new Coroutine { _Owner = owner, _Root = routine, _MethodName = methodName };
            co._Stack.Push(routine);
            owner._Coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs a coroutine up to its next yield and decides when it resumes.</summary>
        static void Step(Coroutine co)
        {
            co._LastFrame = FrameCount;
            while (!co._Done && co._Stack.Count > 0)
            {
                IEnumerator top = co._Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Host.ReportException(e); co.Stop(); return; }
                if (co._Done) return;
                if (!more) { co._Stack.Pop(); continue; }
                object current = top.Current;
                co._WaitFor = null;
                co._ResumeAt = 0f;
                if (current is IEnumerator nested) { co._Stack.Push(nested); continue; }
                if (current is WaitForSeconds wait) co._ResumeAt = Time.time + wait._Seconds;
                else if (current is Coroutine || current is AsyncOperation) co._WaitFor = current;
                return;
            }
            co.Stop();
        }

        static bool Ready(Coroutine co)
        {
            if (co._LastFrame == FrameCount) return false;
            if (co._WaitFor is Coroutine other) return other._Done;
            if (co._WaitFor is AsyncOperation op) return op.isDone;
            return Time.time >= co._ResumeAt;
        }

        static void RunCoroutines()
        {
            foreach (MonoBehaviour mb in RunningScripts())
            {
                foreach (Coroutine co in mb._Coroutines.ToArray())
                {
                    if (!co._Done && mb.IsAlive && mb.gameObject.activeInHierarchy && Ready(co)) Step(co);
                }
            }
        }

        // ---- the frame ------------------------------------------------------------------------

        internal static void Frame(float deltaTime)
        {
            InFrame = true;
            FrameCount++;
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();

            _FixedAccumulator += deltaTime;
            // Runs as many fixed steps as the accumulated time holds, with no cap; Unity limits
            // the time one frame may feed to physics through Time.maximumDeltaTime.
            while (_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                _FixedAccumulator -= Time.fixedDeltaTime;
                Time.InFixedStep = true;
                Broadcast("FixedUpdate", true);
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.InFixedStep = false;
            }

            MouseMessages();

            // Start runs before a script's first Update; scripts made by a Start get theirs too.
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in RunningScripts())
                {
                    if (mb._Started || !mb.IsAlive || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                    mb._Started = true;
                    any = true;
                    Call(mb, "Start", null);
                }
                if (!any) break;
            }

            Broadcast("Update", true);
            RunCoroutines();
            AsyncOperation.Advance();

            foreach (GameObject go in _Objects.ToArray())
            {
                if (!go.IsAlive || go._PendingBuild || !go.activeInHierarchy) continue;
                foreach (Component c in go._Components.ToArray())
                {
                    if (c.IsAlive && !(c is MonoBehaviour) && c.IsEnabledSelf && go.activeInHierarchy) c.OnEngineFrame(Time.deltaTime);
                }
            }

            Broadcast("LateUpdate", true);
            EndFrame();
            InFrame = false;
        }

        internal static void EndFrame()
        {
            foreach (var entry in _DestroyQueue.ToArray())
            {
                if (entry.Value <= Time.time + 1e-5f)
                {
                    _DestroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
            Action[] actions = EndOfFrame.ToArray();
            EndOfFrame.Clear();
            foreach (Action action in actions) action();
        }

        static void MouseMessages()
        {
            // Only the left button's down, drag, up and up-as-button messages come from a 2D pick
            // here; Unity also sends OnMouseEnter, OnMouseOver and OnMouseExit and tests 3D
            // colliders as well.
            Camera cam = Camera.main;
            if (Input.GetMouseButtonDown(0) && cam != null)
            {
                Vector3 world = cam.ScreenToWorldPoint(Input.mousePosition);
                _Pressed = Physics2D.PickAt(new Vector2(world.x, world.y));
                if (_Pressed != null) SendToEnabled(_Pressed, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0) && _Pressed != null)
            {
                SendToEnabled(_Pressed, "OnMouseDrag");
            }
            if (Input.GetMouseButtonUp(0) && _Pressed != null)
            {
                GameObject pressed = _Pressed;
                _Pressed = null;
                SendToEnabled(pressed, "OnMouseUp");
                if (cam != null)
                {
                    Vector3 world = cam.ScreenToWorldPoint(Input.mousePosition);
                    if (Physics2D.PickAt(new Vector2(world.x, world.y)) == pressed) SendToEnabled(pressed, "OnMouseUpAsButton");
                }
            }
        }

        static void SendToEnabled(GameObject go, string name)
        {
            if (!go.IsAlive || !go.activeInHierarchy) return;
            foreach (Component c in go._Components.ToArray())
            {
                if (c.IsAlive && c is MonoBehaviour mb && mb.enabled) Call(mb, name, null);
            }
        }
    }
}
