using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

/// <summary>
/// Named input layer over UnityEngine.Input and the XInput pads. Tracked axes are sampled once per
/// Update and read like buttons, pressed past GlobalAxisDeadzone, which gives axes Down and Up edges
/// for taps and flicks. The same object carries the XInputTracker and drives its polling.
/// </summary>
public class AInput : MonoBehaviour
{
    /// <summary>
    /// Magnitude an axis, stick or trigger must pass to count as pressed.
    /// </summary>
    public static float GlobalAxisDeadzone = 0.2f;

    public static string ResourcePath = "AInput";

    private class TrackedAxis
    {
        public string Name;
        public int Users;
        public bool ZeroValueIsNegative;
        public bool StartingZeroIsFake;
        public bool SeenNonZero;
        public bool Pressed;
        public bool Down;
        public bool Up;
    }

    private static AInput _instance;

    /// <summary>
    /// Found in the scene, else made from the Resources prefab (which carries the tracker's display
    /// theme), else made bare; kept across scene loads.
    /// </summary>
    public static AInput Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AInput>();
                if (_instance == null)
                {
                    GameObject prefab = Resources.Load(ResourcePath) as GameObject;
                    GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("AInput");
                    _instance = go.GetComponent<AInput>();
                    if (_instance == null)
                    {
                        _instance = go.AddComponent<AInput>();
                    }
                    // The tracker must be on the object before XInputTracker.Instance looks for it.
                    _instance.GetTracker();
                }
            }
            return _instance;
        }
    }

    private Dictionary<string, TrackedAxis> _axes = new Dictionary<string, TrackedAxis>();
    private XInputTracker _tracker;
    /// <summary>
    /// Set by ResetInputAxes; every query reads nothing until the next Update.
    /// </summary>
    private bool _suppressed;

    /// <summary>
    /// The tracker on this object, added when the object was made without one.
    /// </summary>
    private XInputTracker GetTracker()
    {
        if (_tracker == null)
        {
            _tracker = GetComponent<XInputTracker>();
            if (_tracker == null)
            {
                _tracker = gameObject.AddComponent<XInputTracker>();
            }
        }
        return _tracker;
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        _suppressed = false;
        GetTracker().ExternalUpdate();
        foreach (TrackedAxis axis in _axes.Values)
        {
            Sample(axis, RawValue(axis.Name));
        }
    }

    #region Public API

    /// <summary>
    /// Starts sampling the named axis each update. zeroValueIsNegative reads the axis as resting at
    /// -1 (so -1..1 becomes 0..1); startingZeroIsFake ignores the 0 an axis reports before it first
    /// moves. A name tracked again keeps its first settings and needs one StopTrackingAxis per call.
    /// </summary>
    public static void TrackAxis(string name, bool zeroValueIsNegative, bool startingZeroIsFake)
    {
        TrackedAxis axis;
        if (!Instance._axes.TryGetValue(name, out axis))
        {
            axis = new TrackedAxis { Name = name, ZeroValueIsNegative = zeroValueIsNegative, StartingZeroIsFake = startingZeroIsFake };
            Instance._axes.Add(name, axis);
            // The first sample sets the resting state without an edge.
            Sample(axis, RawValue(name));
            axis.Down = axis.Up = false;
        }
        axis.Users++;
    }

    public static void StopTrackingAxis(string name)
    {
        TrackedAxis axis;
        if (Instance._axes.TryGetValue(name, out axis) && --axis.Users <= 0)
        {
            Instance._axes.Remove(name);
        }
    }

    /// <summary>
    /// Tracked axes read as buttons; any other name is a Unity key name ("space", "mouse 0",
    /// "joystick 1 button 0").
    /// </summary>
    public static bool Get(string name)
    {
        if (Instance._suppressed) return false;
        TrackedAxis axis = Find(name);
        return axis != null ? axis.Pressed : Input.GetKey(name);
    }

    public static bool GetDown(string name)
    {
        if (Instance._suppressed) return false;
        TrackedAxis axis = Find(name);
        return axis != null ? axis.Down : Input.GetKeyDown(name);
    }

    public static bool GetUp(string name)
    {
        if (Instance._suppressed) return false;
        TrackedAxis axis = Find(name);
        return axis != null ? axis.Up : Input.GetKeyUp(name);
    }

    /// <summary>
    /// True when any key or mouse button, tracked axis or XInput control went down.
    /// </summary>
    public static bool AnyDown()
    {
        AInput inst = Instance;
        if (inst._suppressed) return false;
        if (Input.anyKeyDown) return true;
        foreach (TrackedAxis axis in inst._axes.Values)
        {
            if (axis.Down) return true;
        }
        for (int p = 0; p < 4; ++p)
        {
            for (int i = 0; i < GamepadInputTypeHelper.AllInputTypes.Length; ++i)
            {
                GamepadInputType t = GamepadInputTypeHelper.AllInputTypes[i];
                if (t != GamepadInputType.None && inst.GetTracker().Down((PlayerIndex)p, t)) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears Unity's axes and drops this update's edges; everything reads released until the
    /// next update.
    /// </summary>
    public static void ResetInputAxes()
    {
        Input.ResetInputAxes();
        AInput inst = Instance;
        inst._suppressed = true;
        foreach (TrackedAxis axis in inst._axes.Values)
        {
            axis.Down = axis.Up = false;
        }
    }

    #endregion

    #region Implementation

    private static TrackedAxis Find(string name)
    {
        TrackedAxis axis;
        Instance._axes.TryGetValue(name, out axis);
        return axis;
    }

    private static void Sample(TrackedAxis axis, float raw)
    {
        if (raw != 0f) axis.SeenNonZero = true;
        bool pressed = false;
        if (!axis.StartingZeroIsFake || axis.SeenNonZero)
        {
            float value = axis.ZeroValueIsNegative ? (raw + 1f) * 0.5f : raw;
            pressed = Mathf.Abs(value) > GlobalAxisDeadzone;
        }
        axis.Down = pressed && !axis.Pressed;
        axis.Up = !pressed && axis.Pressed;
        axis.Pressed = pressed;
    }

    private static float RawValue(string name)
    {
        return Input.GetAxisRaw(name);
    }

    #endregion
}
