// Stand-in for the Unity engine: not a rebuild, only the members that the plug-in calls, plus the
// host's part, Frame: one frame calls Update, then OnGUI, by name on every live behaviour, as the
// engine does, with at most one key press and one click, and keeps the controls that it shows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static readonly List<Object> Live = new List<Object>();
        static int _lastId;
        readonly int _id = ++_lastId;
        public Object() { Live.Add(this); }
        public int GetInstanceID() { return _id; }
        public static void DontDestroyOnLoad(Object target) { }
        public static T[] FindObjectsOfType<T>() where T : Object { return Live.OfType<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        readonly List<Component> _components = new List<Component>();
        public string name;
        public GameObject(string name) { this.name = name; }
        public T AddComponent<T>() where T : Component
        {
            var component = Activator.CreateInstance<T>();
            component.gameObject = this;
            _components.Add(component);
            return component;
        }
        public T GetComponent<T>() where T : Component { return _components.OfType<T>().FirstOrDefault(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class MonoBehaviour : Component
    {
        public MonoBehaviour() { }
        public MonoBehaviour(IntPtr ptr) { }
    }

    public enum KeyCode
    {
        None, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == Frame.Key; }
    }

    public static class Time
    {
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        public static float unscaledTime { get { return (float)Clock.Elapsed.TotalSeconds; } }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) { return Math.Min(Math.Max(value, min), max); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
    }

    public static class Random
    {
        static readonly System.Random Source = new System.Random();
        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) { return Source.Next(min, max); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class GUI
    {
        public static void Box(Rect position, string text) { Draw("Box", text); }
        public static void Label(Rect position, string text) { Draw("Label", text); }
        /// <summary>True in the frame whose click is this control's number in the draw order.</summary>
        public static bool Button(Rect position, string text) { return Draw("Button", text) == Frame.Click; }
        static int Draw(string kind, string text) { Frame.Controls.Add((kind, text)); return Frame.Controls.Count - 1; }
    }

    /// <summary>The host's part, not the engine's API.</summary>
    public static class Frame
    {
        internal static KeyCode Key;
        internal static int Click = -1;
        internal static readonly List<(string Kind, string Text)> Controls = new List<(string, string)>();

        /// <summary>Runs one frame and returns the controls drawn in it, in order.</summary>
        public static List<(string Kind, string Text)> Run(KeyCode key = KeyCode.None, int click = -1)
        {
            var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            Key = key;
            Send(behaviours, "Update");
            Key = KeyCode.None;
            // OnGUI runs once for the click's event, then once more to repaint what the frame shows.
            Click = click; Controls.Clear();
            Send(behaviours, "OnGUI");
            Click = -1; Controls.Clear();
            Send(behaviours, "OnGUI");
            return new List<(string Kind, string Text)>(Controls);
        }

        static void Send(MonoBehaviour[] behaviours, string message)
        {
            foreach (var behaviour in behaviours)
                behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }
    }
}
