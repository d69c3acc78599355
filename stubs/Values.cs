// Stand-in for the game engine (see README): time, screen, input, platform, saved prefs, the
// console, yield instructions and the attributes that only mark. Host or a test sets the device
// values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time;
        static double s_realtime;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get { return (float)s_time; } }
        public static float realtimeSinceStartup { get { return (float)s_realtime; } }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            s_time += deltaTime;
            s_realtime += seconds;
        }

        internal static void Reset()
        {
            s_time = s_realtime = 0.0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
        }
    }

    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public static class Screen
    {
        /// <summary>
        /// Unlike Unity, where Screen.width and height can only be read, this stub lets them be
        /// set, and they start at 800 by 600.
        /// </summary>
        public static int width { get; set; } = 800;
        public static int height { get; set; } = 600;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
    }

    /// <summary>Host sets the axes and held buttons; Down and Up hold for the one frame where the state changed.</summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> s_held = new HashSet<string>();
        static readonly HashSet<string> s_heldLastFrame = new HashSet<string>();

        /// <summary>
        /// Settable here, while Unity's Input.deviceOrientation can only be read.
        /// </summary>
        public static DeviceOrientation deviceOrientation { get; set; }

        /// <summary>
        /// An axis with no value set gives 0 in this stub, where Unity throws an ArgumentException
        /// for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return s_axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>
        /// Returns the same value as GetAxis; in Unity only GetAxis applies smoothing, which this
        /// stub does not do.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        public static bool GetButton(string buttonName) { return s_held.Contains(buttonName); }

        public static bool GetButtonUp(string buttonName) { return s_heldLastFrame.Contains(buttonName) && !s_held.Contains(buttonName); }

        public static bool GetMouseButtonDown(int button) { return s_held.Contains("mouse " + button) && !s_heldLastFrame.Contains("mouse " + button); }

        public static bool GetMouseButtonUp(int button) { return GetButtonUp("mouse " + button); }

        internal static void EndFrame()
        {
            s_heldLastFrame.Clear();
            s_heldLastFrame.UnionWith(s_held);
        }

        internal static void Reset()
        {
            s_axes.Clear();
            s_held.Clear();
            s_heldLastFrame.Clear();
            deviceOrientation = DeviceOrientation.Unknown;
        }
    }

    public enum RuntimePlatform { LinuxPlayer, OSXPlayer, WindowsPlayer, IPhonePlayer, Android, WebGLPlayer }

    public static class Application
    {
        /// <summary>
        /// Settable here, while Unity's Application.platform can only be read.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    }

    /// <summary>An in-memory store.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return s_values.ContainsKey(key); }

        public static string GetString(string key)
        {
            object value;
            return s_values.TryGetValue(key, out value) && value is string ? (string)value : "";
        }

        public static void SetString(string key, string value) { s_values[key] = value; }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return s_values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value) { s_values[key] = value; }

        public static void DeleteKey(string key) { s_values.Remove(key); }
    }

    /// <summary>Writes one line each to the console.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>Its progress rises by a step each frame; when it reaches 1 its work is done and isDone turns true.</summary>
    public class AsyncOperation
    {
        readonly float m_step;
        readonly Action m_onDone;

        internal AsyncOperation(float step, Action onDone)
        {
            m_step = step;
            m_onDone = onDone;
            Host.s_operations.Add(this);
        }

        public float progress { get; private set; }

        public bool isDone { get; private set; }

        internal void Tick()
        {
            progress = Math.Min(1f, progress + m_step);
            if (progress < 1f) return;
            if (m_onDone != null) m_onDone();
            isDone = true;
        }
    }

    public static class Resources
    {
        /// <summary>Done after a frame.</summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(1f, null); }
    }

    /// <summary>Waits the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public sealed class WaitForEndOfFrame
    {
    }

    /// <summary>Runs as a nested routine that waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }

        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped here; Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
}
