/// <summary>
/// Serializable setup for one player: joystick index plus ship and pilot data IDs.
/// </summary>
[System.Serializable]
public struct PlayerSetupData {
	public int JoystickIndex;
	public string ShipDataID;
	public string PilotDataID;
}
