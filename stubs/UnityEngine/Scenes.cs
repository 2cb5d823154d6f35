// Stand-in for the Unity engine: scenes. A scene is whatever the builder the host registered under
// its name makes. Single loads replace every scene but DontDestroyOnLoad's; additive loads wait at
// 0.9 progress until activation is allowed; activeSceneChanged fires as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly Engine.SceneData _Data;

        internal Scene(Engine.SceneData data) { _Data = data; }

        public string name { get { return _Data == null ? null : _Data.Name; } }
        public bool isLoaded { get { return _Data != null && _Data.Loaded; } }
        public int handle { get { return _Data == null ? 0 : _Data.Handle; } }
        public bool IsValid() { return _Data != null; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.transform.parent == null && go._Scene == _Data) roots.Add(go);
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a._Data == b._Data; }
        public static bool operator !=(Scene a, Scene b) { return a._Data != b._Data; }
        public override bool Equals(object obj) { return obj is Scene s && s._Data == _Data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<Engine.SceneData> Loaded = new List<Engine.SceneData>();
        static int _NextHandle = 1;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return Loaded.Count; } }

        public static Scene GetActiveScene() { return new Scene(Engine.ActiveScene); }

        public static Scene GetSceneByName(string name)
        {
            foreach (Engine.SceneData data in Loaded) if (data.Name == name) return new Scene(data);
            return default(Scene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            ChangeActive(scene._Data);
            return true;
        }

        /// <summary>Loads a scene in place of all others; inside a frame it happens at the frame's end.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.InFrame) Engine.EndOfFrame.Add(() => LoadSingle(sceneName)); else LoadSingle(sceneName);
        }

        /// <summary>
        /// The scene is built inside AsyncOperation.Advance, once progress reaches 0.9 and
        /// activation is allowed, not on a loading thread as in Unity.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation();
            op._OnActivate = () =>
            {
                if (mode == LoadSceneMode.Single) LoadSingle(sceneName);
                else Build(sceneName);
            };
            AsyncOperation.Pending.Add(op);
            return op;
        }

        /// <summary>
        /// The unload happens in a single step at the end of the frame, or at once outside a frame,
        /// and the operation finishes then; Unity's progresses over frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Action unload = () =>
            {
                foreach (Engine.SceneData data in Loaded.ToArray())
                {
                    if (data.Name != sceneName) continue;
                    Unload(data);
                    if (data == Engine.ActiveScene && Loaded.Count > 0) ChangeActive(Loaded[0]);
                    break;
                }
                op.Finish();
            };
            if (Engine.InFrame) Engine.EndOfFrame.Add(unload); else unload();
            return op;
        }

        static void LoadSingle(string sceneName)
        {
            foreach (Engine.SceneData data in Loaded.ToArray()) Unload(data);
            ChangeActive(Build(sceneName));
        }

        static Engine.SceneData Build(string sceneName)
        {
            Engine.SceneData scene = new Engine.SceneData { Name = sceneName, Handle = _NextHandle++ };
            Loaded.Add(scene);
            Engine.BuildingScene = scene;
            try
            {
                Host.BuildScene(sceneName);
            }
            finally
            {
                Engine.FinishBuild();
            }
            return scene;
        }

        static void Unload(Engine.SceneData data)
        {
            Loaded.Remove(data);
            data.Loaded = false;
            Engine.DestroyScene(data);
        }

        static void ChangeActive(Engine.SceneData scene)
        {
            Engine.SceneData previous = Engine.ActiveScene;
            Engine.ActiveScene = scene;
            if (previous != scene && activeSceneChanged != null) activeSceneChanged(new Scene(previous), new Scene(scene));
        }

        internal static void Reset()
        {
            Loaded.Clear();
            activeSceneChanged = null;
            AsyncOperation.Pending.Clear();
            Engine.ActiveScene = new Engine.SceneData { Name = "Untitled" };
        }
    }
}

namespace UnityEngine
{
    /// <summary>A scene load or unload in progress: progress climbs to 0.9 over a few frames, then
    /// waits for allowSceneActivation before the scene is built.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal static readonly List<AsyncOperation> Pending = new List<AsyncOperation>();
        internal Action _OnActivate;
        float _Progress;
        bool _Done;

        public bool allowSceneActivation = true;
        public float progress { get { return _Progress; } }
        public bool isDone { get { return _Done; } }

        internal void Finish() { _Progress = 1f; _Done = true; }

        internal static void Advance()
        {
            foreach (AsyncOperation op in Pending.ToArray())
            {
                op._Progress = Mathf.Min(0.9f, op._Progress + 0.3f);
                if (op._Progress >= 0.9f && op.allowSceneActivation)
                {
                    Pending.Remove(op);
                    op._OnActivate();
                    op.Finish();
                }
            }
        }
    }
}
