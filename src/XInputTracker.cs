/*
 * Polls the four XInput pad slots whenever ExternalUpdate is called and turns raw pad state into
 * per-slot edge sets for each GamepadInputType. Every poll stores the new GamePadState, then
 * compares each button, stick, D-pad and trigger against what was held before. It records fresh
 * presses in DownThisFrame and releases in UpThisFrame. Down, Up, IsPressed and the value getters
 * only read these sets and the stored state, so they reflect the most recent poll. OnEnable must
 * run before the first poll, because polling reads the report objects it creates.
 */
using UnityEngine;
using System.Collections.Generic;
using XInputDotNetPure;

public class XInputTracker : MonoBehaviour {
    /// <summary>
    /// Per-slot record. DownLastFrame holds inputs held since an earlier poll, DownThisFrame holds
    /// inputs first seen pressed in the latest poll, and UpThisFrame holds inputs released in it.
    /// </summary>
    private class GamepadAxisReport {
        private XInputDotNetPure.PlayerIndex _playerIndex;
        public HashSet<GamepadInputType> DownLastFrame = new HashSet<GamepadInputType>();
        public HashSet<GamepadInputType> DownThisFrame = new HashSet<GamepadInputType>();
        public HashSet<GamepadInputType> UpThisFrame = new HashSet<GamepadInputType>();

        public GamepadAxisReport(int i) {
            _playerIndex = ((XInputDotNetPure.PlayerIndex)i);
        }

        public XInputDotNetPure.GamePadState State {
            get;
            set;
        }
    }

    private GamepadAxisReport[] _reports = new GamepadAxisReport[4];

    public GamepadBindingDisplayTheme DisplayTheme;

    private static XInputTracker _instance;

    /// <summary>
    /// Looks the component up on the game object of AInput.Instance and caches it.
    /// </summary>
    public static XInputTracker Instance {
        get {
            if (_instance == null) {
                _instance = AInput.Instance.gameObject.GetComponent<XInputTracker>();
            }
            return _instance;
        }
    }

    public void ExternalUpdate() {
        InternalUpdate();
    }

    private XInputDotNetPure.ButtonState? GetButtonState(XInputDotNetPure.PlayerIndex pi, GamepadInputType type) {
        var state = _reports[(int)pi].State;
        return GetButtonState(state, type);
    }

    /// <summary>
    /// Maps button-like input types to XInput buttons. For example, D reads A and U reads Y. Any
    /// other type returns null, which never equals Pressed, so polling treats it as released.
    /// </summary>
    private XInputDotNetPure.ButtonState? GetButtonState(XInputDotNetPure.GamePadState state, GamepadInputType type) {
        XInputDotNetPure.GamePadButtons pb = state.Buttons;
        switch (type) {
        case (GamepadInputType.Back):
            return pb.Back;
        case (GamepadInputType.ConsoleButton):
            return pb.Guide;
        case (GamepadInputType.D):
            return pb.A;
        case (GamepadInputType.L):
            return pb.X;
        case (GamepadInputType.LB):
            return pb.LeftShoulder;
        case (GamepadInputType.LeftStickClick):
            return pb.LeftStick;
        case (GamepadInputType.R):
            return pb.B;
        case (GamepadInputType.RB):
            return pb.RightShoulder;
        case (GamepadInputType.RightStickClick):
            return pb.RightStick;
        case (GamepadInputType.Start):
            return pb.Start;
        case (GamepadInputType.U):
            return pb.Y;
        default:
            return null;
        }
    }

    private Vector2 GetVectorValue(XInputDotNetPure.GamePadState state, GamepadInputType t) {
        if (t == GamepadInputType.DPad) {
            var v = new Vector2();
            // Opposite directions cancel out. For example, Right and Up give (1,1), while Right
            // and Left together give x = 0.
            v.x += (state.DPad.Right == XInputDotNetPure.ButtonState.Pressed ? 1 : 0);
            v.x -= (state.DPad.Left == XInputDotNetPure.ButtonState.Pressed ? 1 : 0);

            v.y += (state.DPad.Up == XInputDotNetPure.ButtonState.Pressed ? 1 : 0);
            v.y -= (state.DPad.Down == XInputDotNetPure.ButtonState.Pressed ? 1 : 0);
            return v;
        } else if (t == GamepadInputType.LeftStick) {
            var stick = state.ThumbSticks.Left;
            return new Vector2(stick.X, stick.Y);
        } else if (t == GamepadInputType.RightStick) {
            var stick = state.ThumbSticks.Right;
            return new Vector2(stick.X, stick.Y);
        }
        return Vector2.zero;
    }

    private float GetAxisValue(XInputDotNetPure.GamePadState state, GamepadInputType t) {
        if (t == GamepadInputType.LT) {
            return state.Triggers.Left;
        } else if (t == GamepadInputType.RT) {
            return state.Triggers.Right;
        }
        return 0f;
    }

    /// <summary>
    /// Compares the magnitude against AInput.GlobalAxisDeadzone, so negative stick values count as
    /// down too.
    /// </summary>
    private bool IsAxisDown(float value) {
        return Mathf.Abs(value) > AInput.GlobalAxisDeadzone;
    }

    private bool IsVectorDown(Vector2 value) {
        return IsAxisDown(value.x) || IsAxisDown(value.y);
    }

    private void OnEnable() {
        for (int i = 0; i < _reports.Length; ++i) {
            if (_reports[i] == null) {
                _reports[i] = new GamepadAxisReport(i);
            }
        }
    }

    /// <summary>
    /// A slot that is not connected only has its State stored. Its edge sets keep whatever they
    /// held after its last connected poll.
    /// </summary>
    private void InternalUpdate() {
        for (int i = 0; i < 4; ++i) {
            PlayerIndex pi = ((PlayerIndex)i);
            GamePadState state = GamePad.GetState(pi, GamePadDeadZone.Circular);
            _reports[i].State = state;
            if (state.IsConnected) {
                GamepadAxisReport report = _reports[i];
                // Inputs that were new on the previous poll become held before the sets are
                // rebuilt. This is why a button that stays pressed is reported as Down for only
                // one poll.
                if (report.DownThisFrame.Count > 0) {
                    foreach (var b in report.DownThisFrame) {
                        report.DownLastFrame.Add(b);
                    }
                }
                report.DownThisFrame.Clear();
                report.UpThisFrame.Clear();
                for (int j = 0; j < GamepadInputTypeHelper.InputTypeIsAxis.Length; ++j) {
                    if (!GamepadInputTypeHelper.InputTypeIsAxis[j]) {
                        // The table index is cast to the enum, which relies on the enum values
                        // matching the table positions 0 to 15.
                        GamepadInputType t = ((GamepadInputType)j);
                        ButtonState? st = GetButtonState(state, t);
                        bool eitherFrame = _reports[i].DownLastFrame.Contains(t);
                        if (st == ButtonState.Pressed) {
                            if (!eitherFrame) {
                                _reports[i].DownThisFrame.Add(t);
                            }
                        } else {
                            // Remove succeeds only for an input that was held. A release is
                            // reported once, and types that were never pressed produce nothing.
                            if (_reports[i].DownLastFrame.Remove(t)) {
                                _reports[i].UpThisFrame.Add(t);
                            }
                        }
                    }
                }
                // The D-pad and both sticks count as down when either component passes the
                // deadzone. After that they follow the same new-press and release rules as
                // buttons.
                GamepadInputType sType = GamepadInputType.DPad;
                var dVal = GetVectorValue(state, sType);
                if (IsVectorDown(dVal)) {
                    if (!_reports[i].DownLastFrame.Contains(sType)) {
                        _reports[i].DownThisFrame.Add(sType);
                    }
                } else {
                    if (_reports[i].DownLastFrame.Remove(sType)) {
                        _reports[i].UpThisFrame.Add(sType);
                    }
                }
                sType = GamepadInputType.LeftStick;
                dVal = GetVectorValue(state, sType);
                if (IsVectorDown(dVal)) {
                    if (!_reports[i].DownLastFrame.Contains(sType)) {
                        _reports[i].DownThisFrame.Add(sType);
                    }
                } else {
                    if (_reports[i].DownLastFrame.Remove(sType)) {
                        _reports[i].UpThisFrame.Add(sType);
                    }
                }
                sType = GamepadInputType.RightStick;
                dVal = GetVectorValue(state, sType);
                if (IsVectorDown(dVal)) {
                    if (!_reports[i].DownLastFrame.Contains(sType)) {
                        _reports[i].DownThisFrame.Add(sType);
                    }
                } else {
                    if (_reports[i].DownLastFrame.Remove(sType)) {
                        _reports[i].UpThisFrame.Add(sType);
                    }
                }
                // Triggers are read as raw floats and use the same deadzone test.
                GamepadInputType aType = GamepadInputType.LT;
                float fVal = state.Triggers.Left;
                if (IsAxisDown(fVal)) {
                    if (!_reports[i].DownLastFrame.Contains(aType)) {
                        _reports[i].DownThisFrame.Add(aType);
                    }
                } else {
                    if (_reports[i].DownLastFrame.Remove(aType)) {
                        _reports[i].UpThisFrame.Add(aType);
                    }
                }
                aType = GamepadInputType.RT;
                fVal = state.Triggers.Right;
                if (IsAxisDown(fVal)) {
                    if (!_reports[i].DownLastFrame.Contains(aType)) {
                        _reports[i].DownThisFrame.Add(aType);
                    }
                } else {
                    if (_reports[i].DownLastFrame.Remove(aType)) {
                        _reports[i].UpThisFrame.Add(aType);
                    }
                }
            }
        }
    }

    public bool Down(XInputDotNetPure.PlayerIndex pi, GamepadInputType t) {
        return _reports[((int)pi)].DownThisFrame.Contains(t);
    }
    public bool Up(XInputDotNetPure.PlayerIndex pi, GamepadInputType t) {
        return _reports[((int)pi)].UpThisFrame.Contains(t);
    }
    /// <summary>
    /// True both on the poll the input went down and on every later poll while it stays held.
    /// </summary>
    public bool IsPressed(XInputDotNetPure.PlayerIndex pi, GamepadInputType t) {
        return _reports[((int)pi)].DownLastFrame.Contains(t) || _reports[((int)pi)].DownThisFrame.Contains(t);
    }

    /// <summary>
    /// Non-directional types come back as (axis value, 0). This delegation ends because every
    /// directional entry in the tables is also an axis entry, so the two getters cannot call each
    /// other forever.
    /// </summary>
    public Vector2 GetVectorValue(XInputDotNetPure.PlayerIndex pi, GamepadInputType t) {
        if (!GamepadInputTypeHelper.InputTypeIsDirectional[((int)t)]) {
            return Vector2.right * GetAxisValue(pi, t);
        }
        var r = GetVectorValue(_reports[((int)pi)].State, t);
        return r;
    }

    /// <summary>
    /// For a non-axis type this gives 1 only on the poll where it went down, not while it is held.
    /// The trigger types read their trigger value, and other non-directional axis types give 0.
    /// </summary>
    public float GetAxisValue(XInputDotNetPure.PlayerIndex pi, GamepadInputType t) {
        if (!GamepadInputTypeHelper.InputTypeIsAxis[((int)t)]) {
            return Down(pi, t) ? 1f : 0f;
        } else {
            if (GamepadInputTypeHelper.InputTypeIsDirectional[((int)t)]) {
                var v = GetVectorValue(pi, t);
                // Reduces a 2D value to its larger component. For example, a stick at (-0.8, 0.3)
                // gives 0.3, and one at (-0.8, -0.3) gives -0.3.
                return Mathf.Max(v.x, v.y);
            }
            return GetAxisValue(_reports[((int)pi)].State, t);
        }
    }
}
