/// <summary>
/// Waypoint set shapes: a chain or a loop.
/// </summary>
public enum WaypointSetType {Chain, Loop}
