using UnityEngine;

/// <summary>
/// Represents a keyboard and its input action mapping. This serves as a proxy
/// and allows this particular keyboard mapping to act as if it were a gamepad
/// </summary>
public class KeyboardMappingPair : IDeviceMappingPair
{
    public KeyboardInputActionMapping Mapping;

    public KeyboardMappingPair(KeyboardInputActionMapping mapping)
    {
        Mapping = mapping;
    }

    /// <summary>
    /// Always 0, which marks this keyboard slot so gamepad scans can skip it.
    /// </summary>
    public int DeviceNumber
    {
        get { return 0; }
    }

    public KeyCode AnyDown()
    {
        // Scans in AllowedKeycodes order and returns the first key down this frame, or KeyCode.None
        // if none.
        for (int i = 0; i < KeycodeInputUtility.AllowedKeycodes.Length; i++)
        {
            if (Input.GetKeyDown(KeycodeInputUtility.AllowedKeycodes[i]))
            {
                return KeycodeInputUtility.AllowedKeycodes[i];
            }
        }
        return KeyCode.None;
    }
    public bool Down(ContextAction action)
    {
        // Mapping.Get must return a definition for every action queried, as no null check is made
        // in these accessors.
        return Mapping.Get(action).Down();
    }

    public float GetAxis(ContextAction action)
    {
        return Mapping.Get(action).Value();
    }

    public Vector2 GetVector(ContextAction action)
    {
        return Mapping.Get(action).Direction();
    }

    public bool IsPressed(ContextAction action)
    {
        return Mapping.Get(action).Pressed();
    }

    public bool Up(ContextAction action)
    {
        return Mapping.Get(action).Up();
    }
}
