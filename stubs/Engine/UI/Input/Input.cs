// Stand-in for the game engine's Input: touches, mouse, keys and axes, all at rest by default. There is
// no device; a test plays input through the stand-in-specific setters below. "Down"/"Up" flags and axis
// values last one frame: they are cleared when the frame reaches EngineLoop.OnFrame (after Update and
// coroutines). Touches go on from frame to frame as in the engine: Began and Moved become Stationary
// (delta zero), and Ended/Canceled touches are gone the frame after.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly bool[] s_MouseHeld = new bool[7];
        static readonly bool[] s_MouseDown = new bool[7];
        static readonly bool[] s_MouseUp = new bool[7];
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Vector3 s_MousePosition;

        public static int touchCount
        {
            get { return s_Touches.Count; }
        }

        public static Touch[] touches
        {
            get { return s_Touches.ToArray(); }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Count)
            {
                throw new System.ArgumentException("Index out of bounds.");
            }
            return s_Touches[index];
        }

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        public static bool GetMouseButton(int button)
        {
            return InRange(button) && s_MouseHeld[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return InRange(button) && s_MouseDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return InRange(button) && s_MouseUp[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_KeysDown.Contains(key);
        }

        // "Mouse X", "Mouse Y", "Mouse ScrollWheel", "Horizontal", ...: 0 unless a test set it this frame.
        public static float GetAxis(string axisName)
        {
            return s_Axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        // ---- Stand-in specific: for tests ----

        // The touches of the coming frame (replacing any earlier ones).
        public static void SetTouches(params Touch[] touches)
        {
            Hook();
            s_Touches.Clear();
            s_Touches.AddRange(touches);
        }

        public static void SetMousePosition(Vector3 position)
        {
            s_MousePosition = position;
        }

        // Presses (held = true) or releases a mouse button (0 left, 1 right, 2 middle). A press sets the
        // button's "down" flag and a release its "up" flag for the coming frame.
        public static void SetMouseButton(int button, bool held)
        {
            if (!InRange(button))
            {
                return;
            }
            Hook();
            if (held && !s_MouseHeld[button])
            {
                s_MouseDown[button] = true;
            }
            if (!held && s_MouseHeld[button])
            {
                s_MouseUp[button] = true;
            }
            s_MouseHeld[button] = held;
        }

        // Moves the mouse and presses or releases a button in one call.
        public static void SetMouse(Vector3 position, int button, bool held)
        {
            SetMousePosition(position);
            SetMouseButton(button, held);
        }

        // A key tapped in the coming frame: GetKeyDown is true for that frame only.
        public static void SetKeyDown(KeyCode key)
        {
            Hook();
            s_KeysDown.Add(key);
        }

        // An axis value ("Mouse X", "Mouse ScrollWheel", ...) for the coming frame.
        public static void SetAxis(string axisName, float value)
        {
            Hook();
            s_Axes[axisName] = value;
        }

        // Everything back at rest (between tests).
        public static void ResetInput()
        {
            s_Touches.Clear();
            System.Array.Clear(s_MouseHeld, 0, s_MouseHeld.Length);
            ClearFrameFlags();
            s_MousePosition = Vector3.zero;
        }

        static bool InRange(int button)
        {
            return button >= 0 && button < s_MouseHeld.Length;
        }

        // (Re)subscribes the end-of-frame step; removing first keeps one subscription.
        static void Hook()
        {
            EngineLoop.OnFrame -= EndFrame;
            EngineLoop.OnFrame += EndFrame;
        }

        static void ClearFrameFlags()
        {
            System.Array.Clear(s_MouseDown, 0, s_MouseDown.Length);
            System.Array.Clear(s_MouseUp, 0, s_MouseUp.Length);
            s_KeysDown.Clear();
            s_Axes.Clear();
        }

        static void EndFrame()
        {
            ClearFrameFlags();
            for (int i = s_Touches.Count - 1; i >= 0; i--)
            {
                Touch touch = s_Touches[i];
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    s_Touches.RemoveAt(i);
                    continue;
                }
                touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = Vector2.zero;
                s_Touches[i] = touch;
            }
        }
    }
}
