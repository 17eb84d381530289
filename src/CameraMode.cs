/// <summary>
/// Defines the behaviour the camera system has to operate in.
/// </summary>
public enum CameraMode
{
    /// <summary>
    /// Will mimic the same rotation and transition as the player.
    /// </summary>
    Follow,
    
    /// <summary>
    /// The camera will work off the tracking target and the direction setting.
    /// </summary>
    CustomPositioning,
}
