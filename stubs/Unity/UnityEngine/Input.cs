// Stand-in for UnityEngine.Input (Unity is not rebuilt here): the player queues one input state a frame
// (mouse position and buttons, keys, touches), and the project's code reads it as it reads a device.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each BeginFrame makes the next queued frame the current input and keeps the last one, so
    /// that button presses and mouse axes are read as changes between the two frames.
    /// </summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323, Mouse1 = 324 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        /// <summary>One frame of simulated input.</summary>
        public class Frame
        {
            public Vector3 mousePosition;
            public bool[] held = new bool[3];
            public float scroll;
            public KeyCode key;
            public List<Touch> touches = new List<Touch>();
        }

        static readonly Queue<Frame> queue = new Queue<Frame>();
        static Frame current = new Frame(), previous = new Frame();

        public static void Enqueue(Frame f) => queue.Enqueue(f);
        public static int PendingFrames => queue.Count;

        internal static void BeginFrame()
        {
            previous = current;
            current = queue.Count > 0 ? queue.Dequeue() : new Frame { mousePosition = previous.mousePosition };
            StandIn.MouseEvents.Dispatch();
        }
        internal static void EndFrame() { }
        internal static void Reset() { queue.Clear(); current = new Frame(); previous = new Frame(); }

        public static Vector3 mousePosition => current.mousePosition;
        public static Vector2 mouseScrollDelta => new Vector2(0, current.scroll);
        public static bool GetMouseButton(int button) => current.held[button];
        public static bool GetMouseButtonDown(int button) => current.held[button] && !previous.held[button];
        public static bool GetMouseButtonUp(int button) => !current.held[button] && previous.held[button];
        /// <summary>
        /// This is true on every frame whose queued key matches, so a key queued in consecutive
        /// frames counts as pressed again each time, unlike Unity, where a held key counts only on
        /// the frame it goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => current.key == key;
        public static bool GetKeyDown(string key) => current.key.ToString().ToLowerInvariant() == key.ToLowerInvariant();
        public static float GetAxis(string axis)
        {
            switch (axis)
            {
                case "Mouse X": return (current.mousePosition.x - previous.mousePosition.x) * 0.1f;
                case "Mouse Y": return (current.mousePosition.y - previous.mousePosition.y) * 0.1f;
                case "Mouse ScrollWheel": return current.scroll;
                default: return 0f;
            }
        }
        public static int touchCount => current.touches.Count;
        public static Touch GetTouch(int index) => current.touches[index];
        public static Touch[] touches => current.touches.ToArray();
    }
}
