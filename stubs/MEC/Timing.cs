// Small working replacement for More Effective Coroutines: MovementEffects.Timing runs
// IEnumerator<float> routines from a hidden MonoBehaviour. A yielded value is the time (on
// Timing's own clock) to resume at, so 0 or float.NegativeInfinity means the next frame.
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public static class Timing
    {
        private class Entry
        {
            public IEnumerator<float> Routine;
            public float ResumeAt;
        }

        private static readonly List<Entry> _Running = new List<Entry>();
        private static Updater _Updater;
        private static float _LocalTime;

        /// <summary>Runs the routine at once up to its first yield; the routine is its own handle.</summary>
        public static IEnumerator<float> RunCoroutine(IEnumerator<float> routine)
        {
            if (_Updater == null)
            {
                GameObject holder = new GameObject("[MEC]");
                _Updater = holder.AddComponent<Updater>();
                Object.DontDestroyOnLoad(holder);
            }

            Entry entry = new Entry { Routine = routine };
            _Running.Add(entry);
            Step(entry);
            return routine;
        }

        /// <summary>Stops every running copy of the routine; a null handle kills nothing.</summary>
        public static void KillCoroutines(IEnumerator<float> handle)
        {
            if (handle == null)
            {
                return;
            }

            _Running.RemoveAll(entry => entry.Routine == handle);
        }

        /// <summary>The time to resume at: Timing's local time plus the given seconds.</summary>
        public static float WaitForSeconds(float waitTime)
        {
            return _LocalTime + waitTime;
        }

        private static void Step(Entry entry)
        {
            bool more = false;
            try
            {
                more = entry.Routine.MoveNext();
            }
            finally
            {
                if (!more)
                {
                    _Running.Remove(entry);
                }
            }

            // It may have been killed while it ran.
            if (more && _Running.Contains(entry))
            {
                entry.ResumeAt = entry.Routine.Current;
            }
        }

        private class Updater : MonoBehaviour
        {
            private void Update()
            {
                _LocalTime += Time.deltaTime;

                // Routines started during this update wait for the next one.
                foreach (Entry entry in _Running.ToArray())
                {
                    if (_Running.Contains(entry) && entry.ResumeAt <= _LocalTime)
                    {
                        Step(entry);
                    }
                }
            }

            private void OnDestroy()
            {
                // As in the library, a routine lives on the Timing object and ends with it.
                if (ReferenceEquals(_Updater, this))
                {
                    _Running.Clear();
                }
            }
        }
    }
}
