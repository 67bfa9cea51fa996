// Stand-in for the Unity engine's Input: the host simulates the mouse, touches, keys and the accelerometer.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323, Mouse1 = 324 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static partial class Input
    {
        static readonly bool[] _buttons = new bool[3], _down = new bool[3], _up = new bool[3];
        static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>(), _keysUp = new HashSet<KeyCode>();
        static readonly List<Touch> _touches = new List<Touch>();
        static int _edgeFrame = -1;

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported => true;
        /// <summary>
        /// Only mouse button 0 counts here, as in anyKeyDown below; in Unity both properties are
        /// also true for the other mouse buttons.
        /// </summary>
        public static bool anyKey => _keys.Count > 0 || _buttons[0];
        public static bool anyKeyDown { get { Edges(); return _keysDown.Count > 0 || _down[0]; } }
        public static Touch[] touches => _touches.ToArray();
        public static int touchCount => _touches.Count;
        public static Touch GetTouch(int index) => _touches[index];

        static void Edges()
        {
            // Edges last for the frame they were made in.
            if (_edgeFrame == Time.frameCount) return;
            if (_edgeFrame >= 0 && _edgeFrame < Time.frameCount)
            {
                for (int i = 0; i < 3; i++) _down[i] = _up[i] = false;
                _keysDown.Clear(); _keysUp.Clear();
            }
            _edgeFrame = Time.frameCount;
        }

        public static bool GetMouseButton(int button) => _buttons[button];
        public static bool GetMouseButtonDown(int button) { Edges(); return _down[button]; }
        public static bool GetMouseButtonUp(int button) { Edges(); return _up[button]; }
        public static bool GetKey(KeyCode key) => _keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) { Edges(); return _keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { Edges(); return _keysUp.Contains(key); }
        /// <summary>
        /// Only "Cancel" (Escape) and "Fire1" (mouse button 0) are mapped, and any other name gives
        /// false. Unity looks the name up in the Input Manager and throws for a name that is not
        /// set up.
        /// </summary>
        public static bool GetButtonDown(string name) => name == "Cancel" ? GetKeyDown(KeyCode.Escape) : name == "Fire1" && GetMouseButtonDown(0);
        /// <summary>
        /// Always 0 in this stub, whatever keys are held. Unity returns the value of the axis set
        /// up in the Input Manager.
        /// </summary>
        public static float GetAxis(string name) => 0f;

        /// <summary>Host side: presses or releases a mouse button at a screen position; the edge lasts this frame.</summary>
        public static void SetMouse(Vector3 position, bool pressed, int button = 0)
        {
            Edges();
            mousePosition = position;
            if (pressed && !_buttons[button]) _down[button] = true;
            if (!pressed && _buttons[button]) _up[button] = true;
            _buttons[button] = pressed;
        }
        /// <summary>Host side: presses (and with release, lets go of) a key; the edges last this frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            Edges();
            if (pressed && _keys.Add(key)) _keysDown.Add(key);
            if (!pressed && _keys.Remove(key)) _keysUp.Add(key);
        }
        /// <summary>Host side: the touches on the screen this frame.</summary>
        public static void SetTouches(params Touch[] touches) { _touches.Clear(); _touches.AddRange(touches); }

        internal static void ResetInput()
        {
            for (int i = 0; i < 3; i++) _buttons[i] = _down[i] = _up[i] = false;
            _keys.Clear(); _keysDown.Clear(); _keysUp.Clear(); _touches.Clear();
            _edgeFrame = -1; mousePosition = Vector3.zero; acceleration = Vector3.zero;
        }
    }
}
