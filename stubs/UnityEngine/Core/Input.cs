// Stand-in for Unity's Input: the stand-in keyboard and mouse, fed each frame by the Host's key
// script or a test (StandIn.SetKey). Buttons and axes follow Unity's default Input settings
// (Horizontal, Vertical, Fire1-3, Jump, Submit, Cancel, Mouse X/Y, Mouse ScrollWheel).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Input
    {
        private class Axis
        {
            public KeyCode[] Negative = new KeyCode[0], Positive = new KeyCode[0];
            public float Value;
        }

        private static readonly Dictionary<string, KeyCode[]> Buttons = new Dictionary<string, KeyCode[]>
        {
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0, KeyCode.JoystickButton0 } },
            { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1, KeyCode.JoystickButton1 } },
            { "Fire3", new[] { KeyCode.LeftShift, KeyCode.LeftCommand, KeyCode.Mouse2, KeyCode.JoystickButton2 } },
            { "Jump", new[] { KeyCode.Space, KeyCode.JoystickButton3 } },
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 } },
            { "Cancel", new[] { KeyCode.Escape, KeyCode.JoystickButton1 } },
        };
        private static Dictionary<string, Axis> _axes;

        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _now = new HashSet<KeyCode>(), _before = new HashSet<KeyCode>();
        private static bool _suppressed;
        internal static Vector3 MousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        private static Vector3 _lastMouse, _frameMouse;
        internal static Vector2 Scroll;

        public static Vector3 mousePosition { get { return MousePosition; } }
        /// <summary>
        /// Always true in this stub, whereas Unity reports whether a mouse device is actually
        /// detected.
        /// </summary>
        public static bool mousePresent { get { return true; } }
        public static string inputString { get; private set; } = "";
        public static bool anyKeyDown { get { return !_suppressed && _now.Any(k => !_before.Contains(k)); } }

        internal static void Reset()
        {
            Held.Clear();
            _now = new HashSet<KeyCode>();
            _before = new HashSet<KeyCode>();
            _axes = null;
            _suppressed = false;
            MousePosition = _lastMouse = _frameMouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Scroll = Vector2.zero;
            inputString = "";
        }

        private static Dictionary<string, Axis> Axes
        {
            get
            {
                if (_axes == null)
                    _axes = new Dictionary<string, Axis>
                    {
                        { "Horizontal", new Axis { Negative = new[] { KeyCode.LeftArrow, KeyCode.A }, Positive = new[] { KeyCode.RightArrow, KeyCode.D } } },
                        { "Vertical", new Axis { Negative = new[] { KeyCode.DownArrow, KeyCode.S }, Positive = new[] { KeyCode.UpArrow, KeyCode.W } } },
                    };
                return _axes;
            }
        }

        internal static void BeginFrame()
        {
            _before = _now;
            _now = new HashSet<KeyCode>(Held);
            _suppressed = false;
            _lastMouse = _frameMouse;
            _frameMouse = MousePosition;
            StringBuilder typed = new StringBuilder();
            bool shift = _now.Contains(KeyCode.LeftShift) || _now.Contains(KeyCode.RightShift);
            // Typed text is built from newly pressed key codes, sorted by key-code value, and
            // Shift only uppercases letters, so Shift+1 still yields '1'. Unity instead fills
            // inputString with the characters the operating system delivers, which follow the
            // keyboard layout and the order of typing.
            foreach (KeyCode k in _now.Where(k => !_before.Contains(k)).OrderBy(k => (int)k))
            {
                if (k >= KeyCode.A && k <= KeyCode.Z) typed.Append(shift ? char.ToUpperInvariant((char)k) : (char)k);
                else if ((k >= KeyCode.Space && k <= KeyCode.At) || k == KeyCode.Backspace || k == KeyCode.Return) typed.Append(k == KeyCode.Return ? '\n' : (char)k);
            }
            inputString = typed.ToString();
            // Keyboard axes move toward their target at 3 units per second and snap through zero,
            // as Unity's default sensitivity, gravity and snap settings do.
            foreach (Axis a in Axes.Values)
            {
                float target = Raw(a);
                float step = 3f * Time.unscaledDeltaTime;
                if (target != 0f && Mathf.Sign(target) != Mathf.Sign(a.Value) && a.Value != 0f) a.Value = 0f;
                a.Value = Mathf.MoveTowards(a.Value, target, step);
            }
        }

        private static float Raw(Axis a)
        {
            float v = 0f;
            if (a.Positive.Any(k => _now.Contains(k))) v += 1f;
            if (a.Negative.Any(k => _now.Contains(k))) v -= 1f;
            return v;
        }

        public static bool GetKey(KeyCode key) { return !_suppressed && _now.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return !_suppressed && _now.Contains(key) && !_before.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !_suppressed && !_now.Contains(key) && _before.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        private static KeyCode[] ButtonKeys(string buttonName)
        {
            KeyCode[] keys;
            if (Buttons.TryGetValue(buttonName, out keys)) return keys;
            Axis a;
            if (Axes.TryGetValue(buttonName, out a)) return a.Positive.Concat(a.Negative).ToArray();
            throw new ArgumentException("Input Button " + buttonName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
        }
        public static bool GetButton(string buttonName) { return ButtonKeys(buttonName).Any(GetKey); }
        public static bool GetButtonDown(string buttonName) { return ButtonKeys(buttonName).Any(GetKeyDown); }
        public static bool GetButtonUp(string buttonName) { return ButtonKeys(buttonName).Any(GetKeyUp); }

        public static float GetAxis(string axisName)
        {
            if (_suppressed) return 0f;
            Axis a;
            if (Axes.TryGetValue(axisName, out a)) return a.Value;
            return GetAxisRaw(axisName);
        }
        public static float GetAxisRaw(string axisName)
        {
            if (_suppressed) return 0f;
            Axis a;
            if (Axes.TryGetValue(axisName, out a)) return Raw(a);
            switch (axisName)
            {
                case "Mouse X": return (_frameMouse.x - _lastMouse.x) * 0.1f;
                case "Mouse Y": return (_frameMouse.y - _lastMouse.y) * 0.1f;
                case "Mouse ScrollWheel": return Scroll.y * 0.1f;
            }
            if (Buttons.ContainsKey(axisName)) return GetButton(axisName) ? 1f : 0f;
            throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
        }

        public static void ResetInputAxes()
        {
            _suppressed = true;
            foreach (Axis a in Axes.Values) a.Value = 0f;
        }

        /// <summary>
        /// Always empty here, whereas Unity returns one name per connected joystick.
        /// </summary>
        public static string[] GetJoystickNames() { return new string[0]; }

        /// <summary>Unity's key names ("a", "left shift", "mouse 0", "joystick button 1", "[1]").</summary>
        internal static KeyCode KeyFromName(string name)
        {
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return (KeyCode)n[0];
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.StartsWith("mouse ")) return KeyCode.Mouse0 + int.Parse(n.Substring(6));
            if (n.StartsWith("joystick button ")) return KeyCode.JoystickButton0 + int.Parse(n.Substring(16));
            if (n.StartsWith("joystick ") && n.Contains(" button "))
            {
                string[] p = n.Split(' ');
                return KeyCode.Joystick1Button0 + (int.Parse(p[1]) - 1) * 20 + int.Parse(p[3]);
            }
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            switch (n)
            {
                case "space": return KeyCode.Space;
                case "return": return KeyCode.Return;
                case "enter": return KeyCode.KeypadEnter;
                case "escape": return KeyCode.Escape;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
                case "delete": return KeyCode.Delete;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
                case "left cmd": return KeyCode.LeftCommand;
                case "right cmd": return KeyCode.RightCommand;
            }
            if (n.Length >= 2 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f)) return KeyCode.F1 + (f - 1);
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        /// <summary>
        /// Empty body, so the cursor image never changes here; Unity replaces the cursor with the
        /// given texture and hotspot.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }
}
