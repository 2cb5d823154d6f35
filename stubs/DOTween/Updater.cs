// Small working replacement for DOTween: DOTween.Sequence() and the hidden updater that moves every
// running tween each frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>A new, empty sequence; it plays by itself from the next update.</summary>
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>The component of the hidden "[DOTween]" object: made on first use, kept across scene
    /// loads, made again if it was destroyed (the tweens it ran go with it). It holds every tween that
    /// is not nested in a sequence and steps them by Time.deltaTime in its Update.</summary>
    internal sealed class TweenUpdater : MonoBehaviour
    {
        static TweenUpdater _Instance;

        readonly List<Tween> _Tweens = new List<Tween>();

        static TweenUpdater Instance
        {
            get
            {
                if (_Instance == null)
                {
                    GameObject go = new GameObject("[DOTween]");
                    _Instance = go.AddComponent<TweenUpdater>();
                    Object.DontDestroyOnLoad(go);
                }
                return _Instance;
            }
        }

        internal static void Add(Tween t)
        {
            Instance._Tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            if (_Instance != null) _Instance._Tweens.Remove(t);
        }

        /// <summary>The running tweens that are not in a sequence, as a copy.</summary>
        internal static Tween[] All()
        {
            return _Instance != null ? _Instance._Tweens.ToArray() : new Tween[0];
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;
            // Tweens made during this pass (in callbacks) start at the next update.
            foreach (Tween t in _Tweens.ToArray())
            {
                try
                {
                    t.Step(deltaTime);
                }
                catch (System.Exception e)
                {
                    // As the library's safe mode: one failing tween or callback does not stop the others.
                    Debug.LogException(e);
                }
            }
        }
    }
}
