/*
 * Tracks the keyboard as device 0 and gamepads as devices numbered from 1, binds player numbers to
 * single devices with per-player action mappings that are saved and loaded, and answers action
 * queries either across all devices or for one player. All state lives on one lazily resolved
 * instance, found in the scene or created on first static access. Each LateUpdate polls the four
 * XInput slots, raises connect and disconnect events and keeps the unmapped-device pool current.
 * Binding moves a device out of that pool into _playerDeviceMap, and unbinding returns it when it
 * is still present. Queries with no player use the default mappings on every device, while player
 * queries go through the bound mapping pair.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Provide the source of truth for all user input.
/// WHen buttons or axis are unhandled, no one will care!
/// </summary>
public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Raised with the joystick number after the device has been added to the connected maps, so
    /// handlers can already fetch it with GetGamepad.
    /// </summary>
    public static SafeEvent<int> OnJoystickConnected = new SafeEvent<int>();
    /// <summary>
    /// Raised with the joystick number after the device has left the connected maps and the
    /// unmapped pool.
    /// </summary>
    public static SafeEvent<int> OnJoystickDisconnected = new SafeEvent<int>();
    /// <summary>
    /// Raised with the player number, not the device number, and only when the lost device was
    /// bound to a player.
    /// </summary>
    public static SafeEvent<int> OnPlayerInputDisconnect = new SafeEvent<int>();

    /// <summary>
    /// Mouse movement since the previous LateUpdate. Unity runs LateUpdate after every Update, so
    /// scripts reading this in Update see the previous frame's motion.
    /// </summary>
    public Vector3 CursorDelta;
    private Vector3 _lastFrameCursorPosition;

    /// <summary>
    /// Scales every SetRumble request, so a request of 1.0 and 0.6 reaches the pad as 0.5 and 0.3.
    /// </summary>
    private const float GLOBAL_RUMBLE_MULTIPLIER = 0.5f;
    /// <summary>
    /// Backing field for the singleton. StopRumble reads it directly so that it never creates a
    /// manager just to silence pads.
    /// </summary>
    private static InputManager instance;
    /// <summary>
    /// Static access for internal functionality
    /// </summary>
    private static InputManager _instance
    {
        get
        {
            // Resolution happens only while the field is null, so a destroyed manager is looked up
            // or rebuilt again on the next access.
            if (instance == null)
            {
                // Attempt to find an existing instance
                instance = FindObjectOfType<InputManager>();
                if (instance == null)
                {
                    // If the instance still doesn't exist then create a new one.
                    instance = CreateInstance();
                }

                // Runs one poll right away so that connected pads and the cursor position are
                // known before the first query returns, not a frame later.
                instance.LateUpdate();
            }

            return instance;
        }
    }

    /// <summary>
    /// Instantiate the singleton instance
    /// </summary>
    /// <returns></returns>
    static InputManager CreateInstance()
    {
        // Create game object
        var go = new GameObject("InputManager");

        // Create script on game object
        var inst = go.AddComponent<InputManager>();
        return inst;
    }

    bool _firstEnable = true;

    /// <summary>
    /// When two managers exist, the one the singleton getter did not pick destroys its whole
    /// GameObject and skips loading.
    /// </summary>
    private void OnEnable()
    {
        if (_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        // Bindings are loaded only on the first enable. Disabling and re-enabling keeps the
        // in-memory mappings, including any changes not yet reloaded.
        if (_firstEnable)
        {
            _firstEnable = false;
            LoadBindings();
        }
    }

    /// <summary>
    /// Each dictionary is replaced only when its save key loads. Otherwise it stays as it is, and
    /// lookups fall back to the defaults.
    /// </summary>
    static void LoadBindings()
    {
        DictionaryExtension.SerializableKeyValuePair<int, GamepadInputActionMapping>[] gamepadDictKeyVals = null;
        if (SaveLoadManager.Load("GAMEPAD_BINDING_MAP_KEY", out gamepadDictKeyVals))
        {
            _instance._perPlayerGamepadMapping = gamepadDictKeyVals.ToDictionary();
        }
        DictionaryExtension.SerializableKeyValuePair<int, KeyboardInputActionMapping>[] keyboardDictKeyVals = null;
        if (SaveLoadManager.Load("KEYBOARD_BINDING_MAP_KEY", out keyboardDictKeyVals))
        {
            _instance._perPlayerKeyboardMapping = keyboardDictKeyVals.ToDictionary();
        }
    }

    /// <summary>
    /// Axis values must be strictly greater than this magnitude to count, so a value equal to the
    /// deadzone is treated as rest.
    /// </summary>
    public static float GlobalAxisDeadAmount { get { return AInput.GlobalAxisDeadzone; } }

    /// <summary>
    /// How many gamepads are connected to the system
    /// </summary>
    public static int GamepadCount { get { return _instance._connectedGamepads.Count + 1; } }

    /// <summary>
    /// A copy of the list of all currently unbound gamepads
    /// </summary>
    public static List<int> UnmappedDevices { get { return new List<int>(_instance._unmappedDevices); } }


    #region Public API

    // -----------------  CORE Values -----------------

    #region Gampad and Keyboard Mapping

    public static void SetGamepadPlayerMapping(int playerNumber, GamepadInputActionMapping mapping)
    {
        // Inserts or overwrites the player's mapping, then saves the whole dictionary, so every
        // player's gamepad mapping is rewritten on each call.
        if (!_instance._perPlayerGamepadMapping.ContainsKey(playerNumber))
        {
            _instance._perPlayerGamepadMapping.Add(playerNumber, mapping);
        }
        else
        {
            _instance._perPlayerGamepadMapping[playerNumber] = mapping;
        }
        SaveLoadManager.Save("GAMEPAD_BINDING_MAP_KEY", _instance._perPlayerGamepadMapping.ToArray());

        // If the player is already bound, the live pair is rebuilt with the new mapping and the
        // same gamepad, so the change applies without rebinding. A player bound to the keyboard
        // fails the cast and logs the error.
        if (_instance._playerDeviceMap.ContainsKey(playerNumber))
        {
            GamepadMappingPair mp = _instance._playerDeviceMap[playerNumber] as GamepadMappingPair;
            if (mp != null)
            {
                _instance._playerDeviceMap[playerNumber] = new GamepadMappingPair(mapping, mp.Gamepad);
            }
            else
            {
                Debug.LogError("Mapping pair is null!");
            }
        }
    }

    public static void SetKeyboardPlayerMapping(int playerNumber, KeyboardInputActionMapping mapping)
    {
        if (!_instance._perPlayerKeyboardMapping.ContainsKey(playerNumber))
        {
            _instance._perPlayerKeyboardMapping.Add(playerNumber, mapping);
        }
        else
        {
            _instance._perPlayerKeyboardMapping[playerNumber] = mapping;
        }
        SaveLoadManager.Save("KEYBOARD_BINDING_MAP_KEY", _instance._perPlayerKeyboardMapping.ToArray());

        // A player bound to a gamepad fails the cast here and is skipped silently. The new mapping
        // only reaches them through a later keyboard bind.
        if (_instance._playerDeviceMap.ContainsKey(playerNumber))
        {
            KeyboardMappingPair mp = _instance._playerDeviceMap[playerNumber] as KeyboardMappingPair;
            if (mp != null)
            {
                _instance._playerDeviceMap[playerNumber] = new KeyboardMappingPair(mapping);
            }
        }
    }

    public static GamepadInputActionMapping GetGamepadPlayerMapping(int playerNumber)
    {
        // A stored mapping is returned as is. The fallback comes from the default mapping's
        // DeepCopy and is not stored, so each call for an unmapped player builds a new one.
        if (_instance._perPlayerGamepadMapping.ContainsKey(playerNumber))
        {
            return _instance._perPlayerGamepadMapping[playerNumber];
        }
        else
        {
            return DefaultGamepadActionMapping.Instance.Mapping.DeepCopy();
        }
    }

    public static KeyboardInputActionMapping GetKeyboardPlayerMapping(int playerNumber)
    {
        if (_instance._perPlayerKeyboardMapping.ContainsKey(playerNumber))
        {
            return _instance._perPlayerKeyboardMapping[playerNumber];
        }
        else
        {
            return DefaultKeyboardActionMapping.Instance.Mapping.DeepCopy();
        }
    }

    #endregion
    #region Connected Device Calls

    /// <summary>
    /// Returns null for unknown numbers, including 0, because the keyboard never enters
    /// _connectedGamepads.
    /// </summary>
    public static AbstractGamepad GetGamepad(int joystickNumber)
    {
        if (_instance._connectedGamepads.ContainsKey(joystickNumber))
        {
            return _instance._connectedGamepads[joystickNumber];
        }
        return null;
    }
    public static Dictionary<int, AbstractGamepad> GetConnectedControllers()
    {
        // Builds a new dictionary, so callers can change the result without touching internal
        // state. Gamepad keys come from the connection handlers and start at 1, so a present mouse
        // is listed as key 0 with a null pad.
        Dictionary<int, AbstractGamepad> result = new Dictionary<int, AbstractGamepad>(_instance._connectedGamepads);
        if (Input.mousePresent)
        {
            result.Add(0, null);
        }
        return result;
    }

    #endregion
    #region Not used and Unbound Devices

    /// <summary>
    /// Only membership in the unmapped pool is checked, so a number that was never connected, such
    /// as 7, also reports as taken.
    /// </summary>
    public static bool IsDeviceTaken(int joystickNumber)
    {
        return !_instance._unmappedDevices.Contains(joystickNumber);
    }

    #endregion

    #endregion

    #region Implementation

    /// <summary>
    /// Connected pads by joystick number. The set below holds the same pads and is what the
    /// any-device queries iterate.
    /// </summary>
    Dictionary<int, AbstractGamepad> _connectedGamepads = new Dictionary<int, AbstractGamepad>();
    HashSet<AbstractGamepad> _connectedGamepadsValues = new HashSet<AbstractGamepad>();

    //Basic Mapping: Player <==> Device
    Dictionary<int, GamepadInputActionMapping> _perPlayerGamepadMapping = new Dictionary<int, GamepadInputActionMapping>();
    Dictionary<int, KeyboardInputActionMapping> _perPlayerKeyboardMapping = new Dictionary<int, KeyboardInputActionMapping>();

    /// <summary>
    /// Player number to bound device pair. _playerDeviceMapKeys mirrors its keys, and every add or
    /// remove here is paired with one there.
    /// </summary>
    Dictionary<int, IDeviceMappingPair> _playerDeviceMap = new Dictionary<int, IDeviceMappingPair>();
    HashSet<int> _playerDeviceMapKeys = new HashSet<int>();

    /// <summary>
    /// Devices that are present but bound to no player. Device 0 is added at startup on non-console
    /// platforms.
    /// </summary>
    List<int> _unmappedDevices = new List<int>();

    private void Awake()
    {
        // The manager persists across scene loads, so bindings and connection state survive scene
        // changes.
        DontDestroyOnLoad(gameObject);
        if (!Application.isConsolePlatform)
        {
            // no keyboard on console
            _unmappedDevices.Add(0);
        }
    }

    private void LateUpdate()
    {
        HandleXInputJoystickConnections();

        // On the very first call the previous position is still zero, so the first delta equals
        // the full mouse position.
        CursorDelta = Input.mousePosition - _lastFrameCursorPosition;
        _lastFrameCursorPosition = Input.mousePosition;
    }

    void HandleJoystickDisconnect(int joystickNumber)
    {
        // Callers check that the number is connected first, so the indexer lookup here does not
        // throw.
        AbstractGamepad gamepad = _connectedGamepads[joystickNumber];
        _connectedGamepads.Remove(joystickNumber);
        _connectedGamepadsValues.Remove(gamepad);
        // Remove returns false when the device was not in the unmapped pool. Here that means it
        // was bound, so removed is true exactly for bound devices, and only those are searched for
        // their player.
        bool removed = !_unmappedDevices.Remove(joystickNumber);
        OnJoystickDisconnected.Invoke(joystickNumber);
        Debug.LogWarning("JOYSTICK DISCONNECT DETECT -- " + joystickNumber + " disconnected");
        // ignore unmapped removals
        if (removed)
        {
            foreach (int player in _playerDeviceMapKeys)
            {
                // Only the first player found on this device is reported. The binding is kept, so
                // a reconnect finds it again.
                if (_playerDeviceMap[player].DeviceNumber == joystickNumber)
                {
                    Debug.LogWarning("PLAYER DISCONNECT DETECT -- " + player + " disconnected");
                    OnPlayerInputDisconnect.Invoke(player);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A device whose number still appears in a player's pair counts as a reconnect. It stays out
    /// of the unmapped pool, so that player keeps control of it.
    /// </summary>
    void HandleJoystickConnect(AbstractGamepad gamepad)
    {
        bool mapped = false;
        foreach (KeyValuePair<int, IDeviceMappingPair> kvp in _playerDeviceMap)
        {
            if (kvp.Value.DeviceNumber == gamepad.JoystickNumber)
            {
                mapped = true;
                break;
            }
        }
        if (!mapped)
        {
            _unmappedDevices.Add(gamepad.JoystickNumber);
            Debug.LogWarning("JOYSTICK CONNECT DETECT -- " + gamepad.JoystickNumber + " connected");
        }
        else {
            Debug.LogWarning("JOYSTICK RECONNECT DETECT -- " + gamepad.JoystickNumber + " reconnected");
        }
        // Add throws on a duplicate key. Both pollers call this only after confirming the number
        // is not yet connected.
        _connectedGamepads.Add(gamepad.JoystickNumber, gamepad);
        _connectedGamepadsValues.Add(gamepad);
        OnJoystickConnected.Invoke(gamepad.JoystickNumber);
    }

    void HandleXInputJoystickConnections()
    {
        // XInput slots 0 to 3 become joystick numbers 1 to 4, leaving 0 for the keyboard. For
        // example, slot 2 becomes joystick 3.
        for (int xinput = 0; xinput <= 3; ++xinput)
        {
            bool isAlreadyConnected = _connectedGamepads.ContainsKey(xinput + 1);
            // Polled once per slot per frame. A change in IsConnected relative to
            // _connectedGamepads is what triggers a connect or disconnect.
            bool isInputConnected = XInputDotNetPure.GamePad.GetState((XInputDotNetPure.PlayerIndex)xinput, XInputDotNetPure.GamePadDeadZone.Circular).IsConnected;
            if (!isInputConnected)
            {
                if (isAlreadyConnected)
                {
                    HandleJoystickDisconnect(xinput + 1);
                }
                continue;
            }
            if (!isAlreadyConnected)
            {
                HandleJoystickConnect(new XInputGamepad(xinput + 1));
            }
        }
    }

    void HandleAInputJoystickConnections()
    {
        // Uses Unity's joystick list instead of XInput. An empty name marks a vacated slot, and
        // index i maps to joystick i + 1.
        string[] joystickNames = Input.GetJoystickNames();
        for (int input = 0; input < joystickNames.Length; ++input)
        {
            string inputDevice = joystickNames[input];
            if (string.IsNullOrEmpty(inputDevice))
            {
                if (_connectedGamepads.ContainsKey(input + 1))
                {
                    HandleJoystickDisconnect(input + 1);
                }
                continue;
            }
            if (!_connectedGamepads.ContainsKey(input + 1))
            {
                // Devices whose name has no binding in the table are ignored and never become
                // connected pads.
                GamepadBinding bind = GamepadBindingTable.Instance.GetBinding(inputDevice);
                if (bind != null)
                {
                    HandleJoystickConnect(new AInputGamepad(input + 1, bind));
                }
            }
        }
    }


    #endregion

    /// <summary>
    /// When false, every query returns its neutral value: false, 0, Vector2.zero or -1.
    /// </summary>
    public static bool IsEnabled = true;

    #region Action -> Button(s) -> Bind

    public static bool GetButton(ContextAction action)
    {
        if (!IsEnabled) return false;
        // The keyboard is checked first with the default mapping. Then each connected pad is
        // checked against every input type bound to the action, and any single match returns true.
        if (DefaultKeyboardActionMapping.Instance.Mapping.Get(action).Pressed())
            return true;
        foreach (AbstractGamepad gamepad in _instance._connectedGamepadsValues)
        {
            GamepadInputType[] types = DefaultGamepadActionMapping.Instance.Mapping.Get(action);
            for (int i = 0; i < types.Length; ++i)
            {
                if (gamepad.IsPressed(types[i]))
                    return true;
            }
        }
        return false;
    }

    public static bool GetButtonDown(ContextAction action)
    {
        if (!IsEnabled) return false;
        if (DefaultKeyboardActionMapping.Instance.Mapping.Get(action).Down())
            return true;
        foreach (AbstractGamepad gamepad in _instance._connectedGamepadsValues)
        {
            GamepadInputType[] types = DefaultGamepadActionMapping.Instance.Mapping.Get(action);
            for (int i = 0; i < types.Length; ++i)
            {
                if (gamepad.Down(types[i]))
                    return true;
            }
        }
        return false;
    }

    public static bool GetButtonUp(ContextAction action)
    {
        if (!IsEnabled) return false;
        if (DefaultKeyboardActionMapping.Instance.Mapping.Get(action).Up())
            return true;
        foreach (AbstractGamepad gamepad in _instance._connectedGamepadsValues)
        {
            GamepadInputType[] types = DefaultGamepadActionMapping.Instance.Mapping.Get(action);
            for (int i = 0; i < types.Length; ++i)
            {
                if (gamepad.Up(types[i]))
                    return true;
            }
        }
        return false;
    }
    #endregion

    #region Action -> Axis -> Displacement

    public static float GetAxis(ContextAction action)
    {
        if (!IsEnabled) return 0f;
        float result = DefaultKeyboardActionMapping.Instance.Mapping.Get(action).Value();
        // The keyboard value wins once it is past the deadzone. Otherwise the first pad value past
        // it is returned. For example, with a deadzone of 0.2, a keyboard value of 0 and a pad
        // value of -0.5, the result is -0.5.
        if (Mathf.Abs(result) > GlobalAxisDeadAmount)
            return result;
        foreach (AbstractGamepad gamepad in _instance._connectedGamepadsValues)
        {
            GamepadInputType[] types = DefaultGamepadActionMapping.Instance.Mapping.Get(action);
            for (int i = 0; i < types.Length; ++i)
            {
                result = gamepad.Value(types[i]);
                if (Mathf.Abs(result) > GlobalAxisDeadAmount)
                    return result;
            }
        }
        return 0f;
    }

    public static Vector2 GetVector(ContextAction action)
    {
        if (!IsEnabled) return Vector2.zero;
        Vector2 result = DefaultKeyboardActionMapping.Instance.Mapping.Get(action).Direction();
        // Any non-zero direction counts here. Unlike GetAxis, no deadzone comparison is applied at
        // this level.
        if (result != Vector2.zero)
            return result;
        foreach (AbstractGamepad gamepad in _instance._connectedGamepadsValues)
        {
            GamepadInputType[] types = DefaultGamepadActionMapping.Instance.Mapping.Get(action);
            for (int i = 0; i < types.Length; ++i)
            {
                result = gamepad.Direction(types[i]);
                if (result != Vector2.zero)
                    return result;
            }
        }
        return Vector2.zero;
    }

    #endregion


    #region Player Mapping stuff

    /// <summary>
    /// Reports which device pressed the action this frame: 0 for the keyboard, the joystick number
    /// for a pad, or -1 for none. The keyboard takes priority when both pressed it.
    /// </summary>
    public static int GetDeviceButtonDown(ContextAction action)
    {
        if (!IsEnabled)
        {
            return -1;
        }
        if (DefaultKeyboardActionMapping.Instance.Mapping.Get(action).Down())
            return 0;
        foreach (int kvp in _instance._connectedGamepads.Keys)
        {
            GamepadInputType[] types = DefaultGamepadActionMapping.Instance.Mapping.Get(action);
            for (int i = 0; i < types.Length; ++i)
            {
                if (_instance._connectedGamepads[kvp].Down(types[i]))
                    return kvp;
            }
        }
        return -1;
    }

    /// <summary>
    /// -1 means no player is bound to the keyboard. BindPlayerToDevice with device 0 sets it, and
    /// both unbind calls clear it.
    /// </summary>
    static int _keyboardPlayerNumber = -1;
    public static int KeyboardPlayerNumber { get { return _keyboardPlayerNumber; } }
    public static bool HasKeyboardPlayer { get { return _keyboardPlayerNumber != -1; } }

    /// <summary>
    /// Get the currently mapped player AbstractGamepad objects.
    /// </summary>
    /// <returns></returns>
    public static Dictionary<int, AbstractGamepad> GetPlayerControllers()
    {
        Dictionary<int, AbstractGamepad> result = new Dictionary<int, AbstractGamepad>();
        // Keyed by device number, so a keyboard-bound player appears as key 0 with a null pad.
        foreach (KeyValuePair<int, IDeviceMappingPair> kvp in _instance._playerDeviceMap)
        {
            result.Add(kvp.Value.DeviceNumber, GetGamepad(kvp.Value.DeviceNumber));
        }
        return result;
    }


    public static int GetPlayerGamepadNumber(int playerNumber)
    {
        IDeviceMappingPair gamepad = null;
        // Returns the bound device number (0 for the keyboard) or -1 with a warning when the
        // player is unbound.
        if (!_instance._playerDeviceMap.TryGetValue(playerNumber, out gamepad))
        {
            Debug.LogWarning("InputManager -- GetPlayerGamepadNumber -- no gamepad registered for player " + playerNumber);
            return -1;
        }
        return gamepad.DeviceNumber;
    }

    public static void BindPlayerToDevice(int playerNumber, int joystickNumber)
    {
        // Device 0 skips the connection check because the keyboard is never held in
        // _connectedGamepads.
        if (joystickNumber != 0 && !_instance._connectedGamepads.ContainsKey(joystickNumber))
        {
            Debug.LogError("Trying to bind gamepad which is not connected!");
            return;
        }
        // If the device was not in the pool, it is treated as bound and taken from the first
        // player found holding it.
        if (!_instance._unmappedDevices.Remove(joystickNumber))
        {
            Debug.LogWarning("Trying to bind gampad " + joystickNumber + " which is already bound or nonexistant!");
            foreach (int kvp in _instance._playerDeviceMapKeys)
            {
                if (_instance._playerDeviceMap[kvp].DeviceNumber == joystickNumber)
                {
                    _instance._playerDeviceMap.Remove(kvp);
                    _instance._playerDeviceMapKeys.Remove(kvp);
                    // The loop must end right after the removal, because continuing to enumerate a
                    // HashSet after it has been modified throws.
                    break;//assume 1 map per joystick maximum
                }
            }
        }
        if (joystickNumber != 0)
        {
            // Uses the player's stored mapping or a default copy. Only a newly added entry is
            // mirrored into the key set, which keeps that set free of duplicates.
            bool newadd = _instance._playerDeviceMap.AddOrSet(playerNumber, new GamepadMappingPair(GetGamepadPlayerMapping(playerNumber), GetGamepad(joystickNumber)));
            if (newadd)
            {
                _instance._playerDeviceMapKeys.Add(playerNumber);
            }
        }
        else {
            _keyboardPlayerNumber = playerNumber;
            bool newAdd = _instance._playerDeviceMap.AddOrSet(playerNumber, new KeyboardMappingPair(GetKeyboardPlayerMapping(playerNumber)));
            if (newAdd)
            {
                _instance._playerDeviceMapKeys.Add(playerNumber);
            }
            KeyboardMappingPair map = _instance._playerDeviceMap[playerNumber] as KeyboardMappingPair;
            // Stamps the player number on the keyboard mapping and registers its axes after the
            // pair is stored, so the instance being set up is the one kept in the map.
            map.Mapping.PlayerNumber = playerNumber;
            map.Mapping.RegisterAllAxis();
        }
    }

    /// <summary>
    /// Unbinds a player.
    /// 
    /// WARNING -- this cannot be changed later!!! Must be unbound/bound again to
    /// device number - no up to date errors checking here...
    /// </summary>
    /// <returns></returns>
    public static int UnbindPlayer(int playerNumber)
    {
        // Clears the keyboard owner whenever this player held it, even when the player has no
        // entry in the map.
        if (playerNumber == _keyboardPlayerNumber)
        {
            _keyboardPlayerNumber = -1;
        }
        if (_instance._playerDeviceMap.ContainsKey(playerNumber))
        {
            // Returns the freed device number, or -1 when the player was not bound.
            int joystickNumber = _instance._playerDeviceMap[playerNumber].DeviceNumber;
            _instance._playerDeviceMap.Remove(playerNumber);
            _instance._playerDeviceMapKeys.Remove(playerNumber);
            // Only devices that are still connected, or the keyboard, go back into the unmapped pool.
            if (_instance._connectedGamepads.ContainsKey(joystickNumber) || joystickNumber == 0)
            {
                _instance._unmappedDevices.Add(joystickNumber);
            }
            return joystickNumber;
        }
        return -1;
    }

    public static void UnbindAllPlayers()
    {
        _keyboardPlayerNumber = -1;
        // Each still-present device, plus the keyboard, goes back into the pool before the map and
        // its key set are cleared together.
        foreach (IDeviceMappingPair gamepadMapPair in _instance._playerDeviceMap.Values)
        {
            if (_instance._connectedGamepads.ContainsKey(gamepadMapPair.DeviceNumber) ||
                gamepadMapPair.DeviceNumber == 0)
            {
                _instance._unmappedDevices.Add(gamepadMapPair.DeviceNumber);
            }
        }
        _instance._playerDeviceMap.Clear();
        _instance._playerDeviceMapKeys.Clear();
    }

    #endregion

    #region Vibration API

    /// <summary>
    /// I don't like the implementation of this static method!!!!!
    /// </summary>
    public static void StopRumble()
    {
        if (instance != null)
        {
            // Only gamepad pairs are stopped. Keyboard pairs fail the cast and are skipped.
            foreach (KeyValuePair<int, IDeviceMappingPair> kvp in _instance._playerDeviceMap)
            {
                GamepadMappingPair gkvp = kvp.Value as GamepadMappingPair;
                if (gkvp != null)
                {
                    gkvp.Gamepad.SetVibration(0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Both motor values are scaled before lookup. A player bound to the keyboard is skipped
    /// silently, while an unknown player logs a warning.
    /// </summary>
    public static void SetRumble(int playerNumber, float left, float right)
    {
        left *= GLOBAL_RUMBLE_MULTIPLIER;
        right *= GLOBAL_RUMBLE_MULTIPLIER;

        IDeviceMappingPair gamepad = null;
        if (_instance._playerDeviceMap.TryGetValue(playerNumber, out gamepad))
        {
            GamepadMappingPair gkvp = gamepad as GamepadMappingPair;
            if (gkvp != null)
            {
                gkvp.Gamepad.SetVibration(left, right);
            }
        }
        else
        {
            Debug.LogWarning("Someone's looking for player " + playerNumber + " which is not connected!");
        }
    }

    #endregion

    #region Player Input Interface

    public static bool GetPlayerButton(ContextAction action, int playerNumber = -1)
    {
        if (!IsEnabled) return false;
        // With -1, the method calls itself for each bound player and returns true on the first
        // hit. With a specific number, only that player's pair answers, and an unbound player
        // gives false.
        if (playerNumber == -1)
        {
            // check if any player pressed
            foreach (int kvp in _instance._playerDeviceMapKeys)
            {
                if (GetPlayerButton(action, kvp))
                {
                    return true;
                }
            }
        }
        else
        {
            if (_instance._playerDeviceMap.ContainsKey(playerNumber))
            {
                return _instance._playerDeviceMap[playerNumber].IsPressed(action);
            }
        }
        return false;
    }

    public static bool GetPlayerButtonDown(ContextAction action, int playerNumber = -1)
    {
        // Same any-player rule as GetPlayerButton, applied to presses that began this frame.
        if (!IsEnabled) return false;
        if (playerNumber == -1)
        {
            foreach (int kvp in _instance._playerDeviceMapKeys)
            {
                // check if any player pressed
                if (GetPlayerButtonDown(action, kvp))
                {
                    return true;
                }
            }
        }
        else
        {
            if (_instance._playerDeviceMap.ContainsKey(playerNumber))
            {
                return _instance._playerDeviceMap[playerNumber].Down(action);
            }
        }
        return false;
    }

    public static bool GetPlayerButtonUp(ContextAction action, int playerNumber = -1)
    {
        // Same any-player rule, applied to releases that happened this frame.
        if (!IsEnabled) return false;
        if (playerNumber == -1)
        {
            foreach (int kvp in _instance._playerDeviceMapKeys)
            {
                if (GetPlayerButtonUp(action, kvp))
                {
                    return true;
                }
            }
        }
        else
        {
            if (_instance._playerDeviceMap.ContainsKey(playerNumber))
            {
                return _instance._playerDeviceMap[playerNumber].Up(action);
            }
        }
        return false;
    }

    /// <summary>
    /// A single player's value comes from their pair's GetAxis, with no extra deadzone test added
    /// here.
    /// </summary>
    public static float GetPlayerAxis(ContextAction action, int playerNumber = -1)
    {
        if (!IsEnabled) return 0f;
        if (playerNumber == -1)
        {
            float result = 0f;
            foreach (int kvp in _instance._playerDeviceMapKeys)
            {
                result = GetPlayerAxis(action, kvp);
                // For the any-player query, the first non-zero value is returned.
                // Zero values are passed over, and the result is 0 when none is
                // non-zero.
                if (result != 0f)
                {
                    return result;
                }
            }
        }
        else
        {
            if (_instance._playerDeviceMap.ContainsKey(playerNumber))
            {
                return _instance._playerDeviceMap[playerNumber].GetAxis(action);
            }
        }
        return 0f;
    }

    /// <summary>
    /// With -1, the first bound player with a non-zero vector wins. This is decided by the key
    /// set's enumeration order, not by player number.
    /// </summary>
    public static Vector2 GetPlayerVector(ContextAction action, int playerNumber = -1)
    {
        if (!IsEnabled) return Vector2.zero;
        if (playerNumber == -1)
        {
            Vector2 result = Vector2.zero;
            foreach (int kvp in _instance._playerDeviceMapKeys)
            {
                result = GetPlayerVector(action, kvp);
                if (result != Vector2.zero)
                {
                    return result;
                }
            }
        }
        else
        {
            if (_instance._playerDeviceMap.ContainsKey(playerNumber))
            {
                return _instance._playerDeviceMap[playerNumber].GetVector(action);
            }
        }
        return Vector2.zero;
    }

    #endregion

}
