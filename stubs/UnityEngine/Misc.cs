// Stand-in for the Unity engine: Time, Input (set by the host), Screen, an orthographic Camera,
// Application, Debug and the device services (Handheld.Vibrate, Analytics.CustomEvent), which print
// through the host instead of reaching a device or an analytics server.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The fields and setters are exposed to the host here; time and deltaTime still follow
    /// timeScale and the fixed step as in Unity.
    /// </summary>
    public static class Time
    {
        static float _DeltaTime;
        internal static bool InFixedStep;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get { return Engine.FrameCount; } }
        public static float deltaTime { get { return InFixedStep ? fixedDeltaTime : _DeltaTime; } }
        public static float unscaledDeltaTime { get; private set; }

        internal static void BeginFrame(float frameLength)
        {
            unscaledDeltaTime = frameLength;
            unscaledTime += frameLength;
            _DeltaTime = frameLength * timeScale;
            time += _DeltaTime;
        }

        internal static void Reset()
        {
            time = 0f;
            unscaledTime = 0f;
            _DeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
        public int fingerId;
    }

    /// <summary>Input as the host sets it: one mouse (button 0), no touches, and the tilt.</summary>
    public static class Input
    {
        internal static bool Held;
        static bool _WasHeld;
        static bool _Down;
        static bool _Up;

        public static Vector3 mousePosition { get; internal set; }
        public static Vector3 acceleration { get; internal set; } = new Vector3(0f, -1f, 0f);
        /// <summary>
        /// touchCount is always 0 here, unlike Unity, which counts the fingers on a touch screen.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException(nameof(index), "no touches: the host gives a mouse"); }

        public static bool GetMouseButton(int button) { return button == 0 && Held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _Down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _Up; }

        internal static void BeginFrame()
        {
            _Down = Held && !_WasHeld;
            _Up = !Held && _WasHeld;
            _WasHeld = Held;
        }

        internal static void Reset()
        {
            Held = _WasHeld = _Down = _Up = false;
            mousePosition = Vector3.zero;
            acceleration = new Vector3(0f, -1f, 0f);
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    /// <summary>An orthographic camera looking down +z; no rendering.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float depth;
        public Color backgroundColor = Color.black;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (Camera cam in allCameras) if (cam.CompareTag("MainCamera")) return cam;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return Engine.FindAll<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray(); }
        }

        /// <summary>
        /// The orthographic field is ignored: this maths is always orthographic, unlike Unity,
        /// which projects by perspective when the camera is not orthographic.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 cam = transform.position;
            float x = cam.x + (screen.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect;
            float y = cam.y + (screen.y / Screen.height - 0.5f) * 2f * orthographicSize;
            return new Vector3(x, y, cam.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 cam = transform.position;
            float x = ((world.x - cam.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width;
            float y = ((world.y - cam.y) / (2f * orthographicSize) + 0.5f) * Screen.height;
            return new Vector3(x, y, world.z - cam.z);
        }
    }

    public static class Application
    {
        /// <summary>
        /// isPlaying is always true in this stub, unlike Unity, where it is false in the editor
        /// outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static void Quit() { Host.Quit(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Print("log", message); }
        public static void LogWarning(object message) { Host.Print("warning", message); }
        public static void LogError(object message) { Host.Print("error", message); }
        public static void LogException(Exception exception) { Host.ReportException(exception); }
        /// <summary>
        /// DrawLine has an empty body here, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
    }

    /// <summary>Stand-in for the device: a vibration is printed.</summary>
    public static class Handheld
    {
        public static void Vibrate() { Host.Print("vibrate", "bzz"); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

    /// <summary>Stand-in for the analytics service: an event is printed with its values.</summary>
    public static class Analytics
    {
        /// <summary>
        /// This stub always returns Ok.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            string values = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            Host.Print("analytics", customEventName + " {" + values + "}");
            return AnalyticsResult.Ok;
        }
    }
}
