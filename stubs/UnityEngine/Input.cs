// Stand-in for the Unity engine's Input: axes by name, touches and the mouse, all fed by the host program.
// While fingers touch the screen the mouse follows the first finger, as the engine's mouse simulation does.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<int, Touch> fingers = new Dictionary<int, Touch>();
        static Touch[] frameTouches = new Touch[0];
        static Vector3 mouse;
        static bool mouseHeld, mouseWasHeld;

        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
        /// <summary>
        /// No smoothing is applied, so GetAxis and GetAxisRaw return the same value, unlike Unity,
        /// where GetAxis eases toward the raw value over several frames.
        /// </summary>
        public static float GetAxisRaw(string name) => GetAxis(name);
        public static bool GetButton(string name) => GetAxis(name) != 0;
        /// <summary>
        /// Always false here, even while GetButton is true, unlike Unity, which is true on the
        /// frame the button goes down.
        /// </summary>
        public static bool GetButtonDown(string name) => false;
        /// <summary>
        /// Keys are never pressed here, unlike Unity, which reports the keyboard.
        /// </summary>
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static int touchCount => frameTouches.Length;
        public static Touch[] touches => frameTouches.ToArray();
        public static Touch GetTouch(int index) => frameTouches[index];
        public static Vector3 mousePosition => frameTouches.Length > 0 ? (Vector3)frameTouches[0].position : mouse;
        /// <summary>
        /// Only button 0 is ever down here, unlike Unity, where other buttons report their own
        /// state.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && (frameTouches.Length > 0 || mouseHeld);
        public static bool GetMouseButtonDown(int button) => button == 0 && GetMouseButton(0) && !mouseWasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !GetMouseButton(0) && mouseWasHeld;

        // ---- the host's members ----
        /// <summary>Holds an axis (joystick Horizontal/Vertical, Mouse ScrollWheel …) at a value until changed.</summary>
        public static void SetAxis(string name, float value) => axes[name] = value;
        /// <summary>Puts finger id down at a screen position, or moves it there; seen from the next frame.</summary>
        public static void TouchDown(int fingerId, Vector2 position)
        {
            if (fingers.TryGetValue(fingerId, out var t) && t.phase != TouchPhase.Ended)
            {
                t.deltaPosition += position - t.position;
                t.position = position;
                fingers[fingerId] = t;
            }
            else fingers[fingerId] = new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began, tapCount = 1 };
        }
        /// <summary>Lifts finger id; the next frame sees it Ended.</summary>
        public static void TouchUp(int fingerId)
        {
            if (!fingers.TryGetValue(fingerId, out var t)) return;
            t.phase = TouchPhase.Ended;
            fingers[fingerId] = t;
        }
        public static void SetMouse(Vector3 position, bool held) { mouse = position; mouseHeld = held; }

        internal static void BeginFrame()
        {
            frameTouches = fingers.Values.OrderBy(t => t.fingerId).Select(t =>
            {
                if (t.phase != TouchPhase.Began && t.phase != TouchPhase.Ended)
                    t.phase = t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                t.deltaTime = Time.unscaledDeltaTime;
                return t;
            }).ToArray();
        }

        internal static void EndFrame()
        {
            mouseWasHeld = frameTouches.Length > 0 || mouseHeld;
            foreach (var t in frameTouches)
            {
                if (t.phase == TouchPhase.Ended) { fingers.Remove(t.fingerId); continue; }
                var f = fingers[t.fingerId];
                if (f.phase == TouchPhase.Ended) continue;
                f.phase = TouchPhase.Stationary;
                f.deltaPosition = Vector2.zero;
                fingers[t.fingerId] = f;
            }
        }

        internal static void Reset() { axes.Clear(); fingers.Clear(); frameTouches = new Touch[0]; mouse = Vector3.zero; mouseHeld = mouseWasHeld = false; }
    }
}
