/// <summary>
/// Input subcontexts: a button, four directions, or a joystick.
/// </summary>
public enum SubcontextAction { Button, Left, Right, Up, Down, Joystick }
