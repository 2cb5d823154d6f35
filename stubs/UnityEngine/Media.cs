// Stand-in for the Unity engine: renderers, sprites and materials, lights, the Animator, audio and
// particle systems. Nothing is drawn or heard: each keeps the state the game's scripts read and
// write, and the Animator, AudioSource and ParticleSystem move on in time in the engine's frame
// (OnEngineFrame) by the plain rules written beside them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // ---- sprites, materials, renderers ------------------------------------------------------------

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class Sprite : Object
    {
        Vector2 _Pivot; // 0..1 within the rect

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite sprite = new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, _Pivot = pivot };
            sprite.name = texture != null ? texture.name : "";
            return sprite;
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>In the sprite's own units: the rect's size over pixels-per-unit, placed so that
        /// the pivot is at the origin.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - _Pivot.x) * size.x, (0.5f - _Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }

    /// <summary>Named colours ("_Color" is `color`). HasProperty is true for a colour the material
    /// has been given. Instantiate copies a material member by member, so the colour table is never
    /// changed in place: SetColor puts a new table in, and a copy never shares changes.</summary>
    public class Material : Object
    {
        Dictionary<string, Color> _Colors = new Dictionary<string, Color> { { "_Color", Color.white } };

        /// <summary>Stand-in only: a blank material (Unity makes one from a shader).</summary>
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            _Colors = source._Colors;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public bool HasProperty(string name) { return _Colors.ContainsKey(name); }

        public Color GetColor(string name)
        {
            Color value;
            return _Colors.TryGetValue(name, out value) ? value : default(Color);
        }

        public void SetColor(string name, Color value)
        {
            Dictionary<string, Color> colors = new Dictionary<string, Color>(_Colors);
            colors[name] = value;
            _Colors = colors;
        }
    }

    public struct SortingLayer
    {
        static readonly Dictionary<string, int> _Ids = new Dictionary<string, int> { { "Default", 0 } };

        /// <summary>Each name gets its own id, the first time it is asked for; "Default" is 0.</summary>
        public static int NameToID(string name)
        {
            int id;
            if (!_Ids.TryGetValue(name, out id))
            {
                id = _Ids.Count;
                _Ids[name] = id;
            }
            return id;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public int sortingLayerID;

        Material _Material = new Material { name = "Default-Material" };
        [NonSerialized] bool _OwnsMaterial = false;

        public Material sharedMaterial
        {
            get { return _Material; }
            set { _Material = value; _OwnsMaterial = false; }
        }

        /// <summary>The first read gives this renderer its own copy of its material, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (_Material != null && !_OwnsMaterial)
                {
                    Material copy = new Material(_Material);
                    copy.name = _Material.name + " (Instance)";
                    _Material = copy;
                    _OwnsMaterial = true;
                }
                return _Material;
            }
            set { _Material = value; _OwnsMaterial = false; }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipY;

        /// <summary>The sprite's bounds scaled by the transform's lossy scale around its position
        /// (rotation is left out).</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds local = sprite.bounds;
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, scale);
                size = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z));
                return new Bounds(transform.position + Vector3.Scale(local.center, scale), size);
            }
        }
    }

    public class LineRenderer : Renderer
    {
        public float startWidth = 1f;
        public float endWidth = 1f;
        Vector3[] _Positions = new Vector3[0];

        public int numPositions
        {
            get { return _Positions.Length; }
            set { Array.Resize(ref _Positions, Mathf.Max(0, value)); }
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, _Positions, Mathf.Min(positions.Length, _Positions.Length));
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    // ---- animation --------------------------------------------------------------------------------

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        List<AnimationEvent> _Events = new List<AnimationEvent>();

        /// <summary>Stand-in only: Unity reads a clip's length from the asset.</summary>
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }

        public AnimationEvent[] events { get { return _Events.ToArray(); } }

        /// <summary>The Animator playing this clip sends functionName to its GameObject when the
        /// clip's time passes `time` (once per entry into the state).</summary>
        public void AddEvent(AnimationEvent evt) { _Events.Add(evt); }
    }

    /// <summary>What Unity reads from an animator controller asset, given by the host in the
    /// plainest form: states with a clip, the entry state, transitions on a trigger or a bool value
    /// (from any state or from one), and the state that follows when a state's clip ends. The
    /// set-up members (the constructor, AddState, SetEntryState, AddTrigger, AddBool, SetNextState)
    /// are stand-in only. Animation events are on the clips (AnimationClip.AddEvent).</summary>
    public class RuntimeAnimatorController : Object
    {
        internal class State
        {
            public string Name;
            public AnimationClip Clip;
            public string Next;
        }

        internal class Transition
        {
            public string From; // null: from any state
            public string To;
            public string Parameter;
            public bool IsTrigger;
            public bool Value;
        }

        internal readonly List<State> _States = new List<State>();
        internal readonly List<Transition> _Transitions = new List<Transition>();
        string _Entry;

        public RuntimeAnimatorController() { }

        public AnimationClip[] animationClips
        {
            get
            {
                List<AnimationClip> clips = new List<AnimationClip>();
                foreach (State state in _States)
                {
                    if (state.Clip != null && !clips.Contains(state.Clip)) clips.Add(state.Clip);
                }
                return clips.ToArray();
            }
        }

        /// <summary>Adds a state playing the clip. The first state added is the entry state.</summary>
        public void AddState(string stateName, AnimationClip clip)
        {
            _States.Add(new State { Name = stateName, Clip = clip });
            if (_Entry == null) _Entry = stateName;
        }

        public void SetEntryState(string stateName) { _Entry = stateName; }

        /// <summary>SetTrigger(trigger) moves to toState: from fromState, or from any state when it
        /// is null. The trigger is used up by the move.</summary>
        public void AddTrigger(string trigger, string toState, string fromState = null)
        {
            _Transitions.Add(new Transition { From = fromState, To = toState, Parameter = trigger, IsTrigger = true });
        }

        /// <summary>While the bool parameter has this value the animator moves to toState: from
        /// fromState, or from any other state when it is null.</summary>
        public void AddBool(string parameter, bool value, string toState, string fromState = null)
        {
            _Transitions.Add(new Transition { From = fromState, To = toState, Parameter = parameter, Value = value });
        }

        /// <summary>When stateName's clip has played to its end the animator moves to nextState.</summary>
        public void SetNextState(string stateName, string nextState)
        {
            State state = FindState(stateName);
            if (state != null) state.Next = nextState;
        }

        internal State FindState(string stateName)
        {
            foreach (State state in _States)
            {
                if (state.Name == stateName) return state;
            }
            return null;
        }

        internal State EntryState { get { return _Entry == null ? null : FindState(_Entry); } }
    }

    public struct AnimatorStateInfo
    {
        string _Name;
        float _Time;
        float _Length;

        internal AnimatorStateInfo(string name, float time, float length)
        {
            _Name = name;
            _Time = time;
            _Length = length;
        }

        public bool IsName(string name) { return _Name != null && (name == _Name || name == "Base Layer." + _Name); }

        /// <summary>Time in the state over its clip's length; it keeps growing past 1.</summary>
        public float normalizedTime { get { return _Length > 0f ? _Time / _Length : 0f; } }

        public float length { get { return _Length; } }
    }

    /// <summary>Plain state machine on layer 0. Each engine frame it either takes one transition
    /// (the new state starts at time 0) or advances the current state's time, sending the clip's
    /// events that the time passes to its GameObject and, past the clip's end, moving to the state
    /// that follows. So events never fire inside SetTrigger, only in the animator's own update.
    /// Enabling it (again) starts from the entry state with every parameter cleared. Parameters
    /// no transition uses are simply kept (Unity only warns). Without a controller it does
    /// nothing.</summary>
    public class Animator : Behaviour
    {
        RuntimeAnimatorController _Controller;

        [NonSerialized] HashSet<string> _Triggers = new HashSet<string>();
        [NonSerialized] Dictionary<string, bool> _Bools = new Dictionary<string, bool>();
        [NonSerialized] Dictionary<string, int> _Ints = new Dictionary<string, int>();
        [NonSerialized] RuntimeAnimatorController.State _State = null;
        [NonSerialized] float _Time = 0f;
        [NonSerialized] int _StateVersion = 0;
        [NonSerialized] bool _Running = false;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _Controller; }
            set
            {
                _Controller = value;
                if (_Running) Restart();
            }
        }

        public void SetTrigger(string name) { _Triggers.Add(name); }
        public void ResetTrigger(string name) { _Triggers.Remove(name); }
        public void SetBool(string name, bool value) { _Bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return _Bools.TryGetValue(name, out value) && value;
        }

        public void SetInteger(string name, int value) { _Ints[name] = value; }

        public int GetInteger(string name)
        {
            int value;
            return _Ints.TryGetValue(name, out value) ? value : 0;
        }

        /// <summary>Goes to the state at once. An unknown state is ignored (Unity warns); playing
        /// the current state again without a normalizedTime changes nothing.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (_Controller == null) return;
            RuntimeAnimatorController.State state = _Controller.FindState(stateName);
            if (state == null) return;
            bool restart = !float.IsNegativeInfinity(normalizedTime);
            if (state == _State && !restart) return;
            Enter(state);
            if (restart) _Time = Mathf.Max(0f, normalizedTime) * ClipLength(state);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (_State == null) return new AnimatorStateInfo(null, 0f, 0f);
            return new AnimatorStateInfo(_State.Name, _Time, ClipLength(_State));
        }

        internal override void OnEngineEnable()
        {
            _Running = true;
            Restart();
        }

        internal override void OnEngineDisable() { _Running = false; }

        internal override void OnEngineFrame(float deltaTime)
        {
            if (_Controller == null || _State == null) return;
            if (TakeTransition()) return;

            float before = _Time;
            _Time += deltaTime;
            int version = _StateVersion;
            if (_State.Clip != null)
            {
                List<AnimationEvent> passed = new List<AnimationEvent>();
                foreach (AnimationEvent evt in _State.Clip.events)
                {
                    if (evt.time >= before && evt.time < _Time) passed.Add(evt);
                }
                passed.Sort((a, b) => a.time.CompareTo(b.time));
                foreach (AnimationEvent evt in passed)
                {
                    if (!_Running || version != _StateVersion || !IsAlive) return;
                    gameObject.SendMessage(evt.functionName, null, SendMessageOptions.DontRequireReceiver);
                }
            }
            if (!_Running || version != _StateVersion || !IsAlive) return;
            if (_State.Next != null && _Time > ClipLength(_State))
            {
                RuntimeAnimatorController.State next = _Controller.FindState(_State.Next);
                if (next != null) Enter(next);
            }
        }

        bool TakeTransition()
        {
            foreach (RuntimeAnimatorController.Transition t in _Controller._Transitions)
            {
                if (t.From != null && t.From != _State.Name) continue;
                RuntimeAnimatorController.State to = _Controller.FindState(t.To);
                if (to == null) continue;
                if (t.IsTrigger)
                {
                    if (!_Triggers.Contains(t.Parameter)) continue;
                    _Triggers.Remove(t.Parameter);
                }
                else if (GetBool(t.Parameter) != t.Value || to == _State)
                {
                    continue;
                }
                Enter(to);
                return true;
            }
            return false;
        }

        void Restart()
        {
            _Triggers.Clear();
            _Bools.Clear();
            _Ints.Clear();
            _State = null;
            _Time = 0f;
            if (_Controller != null && _Controller.EntryState != null) Enter(_Controller.EntryState);
        }

        void Enter(RuntimeAnimatorController.State state)
        {
            _State = state;
            _Time = 0f;
            _StateVersion++;
        }

        static float ClipLength(RuntimeAnimatorController.State state) { return state.Clip != null ? state.Clip.length : 0f; }
    }

    // ---- audio ------------------------------------------------------------------------------------

    public class AudioClip : Object
    {
        AudioClip() { }

        /// <summary>A silent clip lengthSamples / frequency seconds long.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip { length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
            clip.name = name;
            return clip;
        }

        public float length { get; private set; }
    }

    /// <summary>Plays in time, silently: isPlaying from Play (or PlayDelayed, delay included) until
    /// the clip's length has passed, false while paused; a looping source keeps playing. Time runs
    /// unscaled, as audio does. playOnAwake plays each time the source is enabled; disabling stops
    /// it.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;

        [NonSerialized] bool _Playing = false;
        [NonSerialized] bool _Paused = false;
        [NonSerialized] float _Delay = 0f;
        [NonSerialized] float _Time = 0f;

        public bool isPlaying { get { return _Playing && !_Paused; } }

        /// <summary>Seconds into the clip; Play starts from here.</summary>
        public float time
        {
            get { return _Time; }
            set { _Time = Mathf.Max(0f, value); }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            if (_Time >= clip.length) _Time = 0f;
            _Playing = true;
            _Paused = false;
            _Delay = delay;
        }

        public void Stop()
        {
            _Playing = false;
            _Paused = false;
            _Delay = 0f;
            _Time = 0f;
        }

        public void Pause() { if (_Playing) _Paused = true; }
        public void UnPause() { _Paused = false; }

        internal override void OnEngineEnable() { if (playOnAwake) { Stop(); Play(); } }
        internal override void OnEngineDisable() { Stop(); }

        internal override void OnEngineFrame(float deltaTime)
        {
            if (!_Playing || _Paused) return;
            if (clip == null) { Stop(); return; }
            float step = Time.unscaledDeltaTime;
            if (_Delay > 0f)
            {
                _Delay -= step;
                if (_Delay > 0f) return;
                step = -_Delay;
                _Delay = 0f;
            }
            _Time += step;
            if (_Time < clip.length) return;
            if (loop && clip.length > 0f) _Time %= clip.length;
            else Stop();
        }
    }

    // ---- particles --------------------------------------------------------------------------------

    public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }

    /// <summary>Plain particles. Play starts the system; at its first frame it emits its bursts'
    /// counts (at their times; maxCount each) or, with no bursts, 10 particles. They sit spread on a
    /// circle of radius 1 around the system's position (following it) and live while it plays: Stop,
    /// or the end of `main.duration` when not looping, kills them all (bursts fire once per Play).
    /// While a live particle is inside one of the trigger module's colliders (enabled and active,
    /// by their bounds in x/y) OnParticleTrigger is sent to the GameObject each frame, and
    /// Get/SetTriggerParticles give and take them; a particle set back with remainingLifetime 0 dies.
    /// Stand-in defaults: duration 5, looping, playOnAwake off (the host turns it on).</summary>
    public class ParticleSystem : Component
    {
        const int DefaultCount = 10;
        const float SpreadRadius = 1f;

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
            internal int _Id;
            internal Vector3 _Offset;
            internal bool _Inside;
        }

        public struct Burst
        {
            public Burst(float time, short count) : this(time, count, count) { }

            public Burst(float time, short minCount, short maxCount)
            {
                this.time = time;
                this.minCount = minCount;
                this.maxCount = maxCount;
            }

            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            readonly ParticleSystem _System;
            internal MainModule(ParticleSystem system) { _System = system; }

            public float duration { get { return _System._Duration; } set { _System._Duration = value; } }
            public bool loop { get { return _System._Loop; } set { _System._Loop = value; } }
            public bool playOnAwake { get { return _System._PlayOnAwake; } set { _System._PlayOnAwake = value; } }
            public MinMaxGradient startColor { get { return _System._StartColor; } set { _System._StartColor = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _System;
            internal EmissionModule(ParticleSystem system) { _System = system; }

            public int burstCount { get { return _System._Bursts.Length; } }

            public int GetBursts(Burst[] bursts)
            {
                int count = Mathf.Min(bursts.Length, _System._Bursts.Length);
                Array.Copy(_System._Bursts, bursts, count);
                return count;
            }

            public void SetBursts(Burst[] bursts) { _System._Bursts = (Burst[])bursts.Clone(); }
        }

        public struct TriggerModule
        {
            readonly ParticleSystem _System;
            internal TriggerModule(ParticleSystem system) { _System = system; }

            /// <summary>A Collider or Collider2D the particles are checked against.</summary>
            public void SetCollider(int index, Component collider)
            {
                if (index >= _System._TriggerColliders.Length) Array.Resize(ref _System._TriggerColliders, index + 1);
                _System._TriggerColliders[index] = collider;
            }
        }

        // Set-up (copied by Instantiate).
        float _Duration = 5f;
        bool _Loop = true;
        bool _PlayOnAwake = false;
        MinMaxGradient _StartColor = new MinMaxGradient(Color.white);
        Burst[] _Bursts = new Burst[0];
        Component[] _TriggerColliders = new Component[0];

        // Running state.
        [NonSerialized] bool _Playing = false;
        [NonSerialized] float _Time = 0f;
        [NonSerialized] bool _Emitted = false;
        [NonSerialized] int _NextId = 0;
        [NonSerialized] List<Particle> _Particles = new List<Particle>();
        [NonSerialized] List<Particle> _Entered = new List<Particle>();
        [NonSerialized] List<Particle> _InsideNow = new List<Particle>();

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public TriggerModule trigger { get { return new TriggerModule(this); } }

        public bool isPlaying { get { return _Playing; } }
        public bool isStopped { get { return !_Playing; } }
        public int particleCount { get { return _Particles.Count; } }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Family(withChildren)) system.PlaySelf();
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Family(withChildren)) system.StopSelf();
        }

        public int GetParticles(Particle[] particles)
        {
            int count = Mathf.Min(particles.Length, _Particles.Count);
            _Particles.CopyTo(0, particles, 0, count);
            return count;
        }

        /// <summary>The live particles become the first `size` of these (those with life left).</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            _Particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++) Keep(particles[i]);
        }

        /// <summary>Enter: the particles that came inside a trigger collider this frame; Inside: all
        /// those inside one. Other kinds give none.</summary>
        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            particles.Clear();
            if (type == ParticleSystemTriggerEventType.Enter) particles.AddRange(_Entered);
            else if (type == ParticleSystemTriggerEventType.Inside) particles.AddRange(_InsideNow);
            return particles.Count;
        }

        /// <summary>Writes the particles back over the live ones they were got from.</summary>
        public void SetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            foreach (Particle p in particles)
            {
                int index = _Particles.FindIndex(live => live._Id == p._Id);
                if (index >= 0) _Particles[index] = WithOffset(p);
            }
            _Particles.RemoveAll(live => live.remainingLifetime <= 0f);
        }

        internal override void OnEngineEnable() { if (_PlayOnAwake) PlaySelf(); }
        internal override void OnEngineDisable() { StopSelf(); }

        internal override void OnEngineFrame(float deltaTime)
        {
            if (!_Playing) return;
            float before = _Time;
            _Time += deltaTime;
            if (!_Emitted)
            {
                _Emitted = true;
                if (_Bursts.Length == 0) Emit(DefaultCount);
            }
            foreach (Burst burst in _Bursts)
            {
                if (burst.time >= before && burst.time < _Time) Emit(burst.maxCount);
            }
            if (!_Loop && _Time >= _Duration)
            {
                StopSelf();
                return;
            }

            _Entered.Clear();
            _InsideNow.Clear();
            for (int i = 0; i < _Particles.Count; i++)
            {
                Particle p = _Particles[i];
                p.position = transform.position + p._Offset;
                bool inside = InsideTrigger(p.position);
                if (inside && !p._Inside) _Entered.Add(p);
                if (inside) _InsideNow.Add(p);
                p._Inside = inside;
                _Particles[i] = p;
            }
            if (_InsideNow.Count > 0) gameObject.SendMessage("OnParticleTrigger", null, SendMessageOptions.DontRequireReceiver);
        }

        void PlaySelf()
        {
            if (_Playing || !gameObject.activeInHierarchy) return;
            _Playing = true;
            _Time = 0f;
            _Emitted = false;
        }

        void StopSelf()
        {
            _Playing = false;
            _Particles.Clear();
            _Entered.Clear();
            _InsideNow.Clear();
        }

        List<ParticleSystem> Family(bool withChildren)
        {
            List<ParticleSystem> family = new List<ParticleSystem> { this };
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    if (child != this) family.Add(child);
                }
            }
            return family;
        }

        void Emit(int count)
        {
            for (int i = 0; i < count; i++)
            {
                float angle = 2f * Mathf.PI * i / count;
                Vector3 offset = count == 1 ? Vector3.zero : new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * SpreadRadius;
                Particle p = new Particle();
                p._Id = ++_NextId;
                p._Offset = offset;
                p.position = transform.position + offset;
                p.remainingLifetime = _Duration;
                _Particles.Add(p);
            }
        }

        void Keep(Particle p)
        {
            if (p.remainingLifetime <= 0f) return;
            if (p._Id == 0) p._Id = ++_NextId;
            _Particles.Add(WithOffset(p));
        }

        Particle WithOffset(Particle p)
        {
            p._Offset = p.position - transform.position;
            return p;
        }

        bool InsideTrigger(Vector3 point)
        {
            foreach (Component c in _TriggerColliders)
            {
                if (c == null || !(c is Behaviour b) || !b.isActiveAndEnabled) continue;
                Bounds bounds;
                if (c is Collider2D c2) bounds = c2.bounds;
                else if (c is Collider c3) bounds = c3.bounds;
                else continue;
                if (point.x >= bounds.min.x && point.x <= bounds.max.x && point.y >= bounds.min.y && point.y <= bounds.max.y) return true;
            }
            return false;
        }
    }
}
