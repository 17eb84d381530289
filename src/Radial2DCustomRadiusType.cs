/// <summary>
/// Two ways to shape a custom radial radius: a sine or an AnimationCurve.
/// </summary>
public enum Radial2DCustomRadiusType { Sine, AnimationCurve }
