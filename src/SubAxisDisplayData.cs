/// <summary>
/// Serializable pair of an int axis and its gamepad display data.
/// </summary>
[System.Serializable]
public struct SubAxisDisplayData {
	public int Axis;
	public GamepadInputTypeDisplayData Data;
}
