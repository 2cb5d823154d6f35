// Stand-in for the Unity engine: the host side. Unity itself loads scene files, runs frames and reads
// the device; here the host program (example/) and the tests do it through this class: they register
// a builder per scene name, step frames, move the pointer, press and release, tilt, click UI buttons
// and read what the game printed (Debug, analytics, vibration) with the game time.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly Dictionary<string, Action> _Builders = new Dictionary<string, Action>();

        /// <summary>Length of one frame stepped by Run.</summary>
        public static float FrameLength = 1f / 30f;

        /// <summary>Everything printed, one line each, as "kind: text".</summary>
        public static readonly List<string> Lines = new List<string>();

        /// <summary>Exceptions thrown by the game's scripts (logged and carried on past, as Unity does).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Where lines go as well (the example prints them); null prints nothing.</summary>
        public static Action<string> Output;

        public static bool HasQuit { get; private set; }

        public static void RegisterScene(string name, Action builder) { _Builders[name] = builder; }

        internal static void BuildScene(string name)
        {
            Action builder;
            if (!_Builders.TryGetValue(name, out builder)) throw new ArgumentException("No scene builder for " + name);
            builder();
        }

        /// <summary>Tears down every object and scene and sets the clock back to 0 (tests call it first).</summary>
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Physics2D.gravity = new Vector2(0f, -9.81f);
            Lines.Clear();
            Errors.Clear();
            HasQuit = false;
        }

        public static void LoadScene(string name) { SceneManager.LoadScene(name); }

        public static void Step(float frameLength) { Engine.Frame(frameLength); }

        /// <summary>Runs frames for the given game time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameLength));
            for (int i = 0; i < frames && !HasQuit; i++) Engine.Frame(FrameLength);
        }

        /// <summary>Puts the pointer at a world point, through the main camera.</summary>
        public static void SetPointer(Vector2 world)
        {
            Camera cam = Camera.main;
            Vector3 screen = cam == null ? (Vector3)world : cam.WorldToScreenPoint(world);
            Input.mousePosition = new Vector3(screen.x, screen.y, 0f);
        }

        public static void SetPointerScreen(Vector2 screen) { Input.mousePosition = screen; }

        public static void SetButton(bool held) { Input.Held = held; }

        public static void SetTilt(Vector3 acceleration) { Input.acceleration = acceleration; }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        /// <summary>Presses at a world point for one frame and releases.</summary>
        public static void Tap(Vector2 world)
        {
            SetPointer(world);
            SetButton(true);
            Step(FrameLength);
            SetButton(false);
            Step(FrameLength);
        }

        /// <summary>Clicks an enabled, active UI Button by its GameObject's name.</summary>
        public static bool ClickButton(string name)
        {
            foreach (UI.Button button in Object.FindObjectsOfType<UI.Button>())
            {
                if (button.name == name && button.enabled && button.interactable)
                {
                    button.onClick.Invoke();
                    return true;
                }
            }
            Print("host", "no button " + name + " to click");
            return false;
        }

        /// <summary>Sends OnApplicationPause/OnApplicationFocus to every running script.</summary>
        public static void SetPaused(bool paused)
        {
            Engine.BroadcastAll("OnApplicationPause", paused);
            Engine.BroadcastAll("OnApplicationFocus", !paused);
        }

        public static void Quit()
        {
            if (HasQuit) return;
            Engine.BroadcastAll("OnApplicationQuit", null);
            HasQuit = true;
        }

        internal static void Print(string kind, object message)
        {
            string line = kind + ": " + message;
            Lines.Add(line);
            if (Output != null) Output(string.Format("[{0,7:0.00}] {1}", Time.time, line));
        }

        internal static void ReportException(Exception e)
        {
            Errors.Add(e);
            Print("exception", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }
}
