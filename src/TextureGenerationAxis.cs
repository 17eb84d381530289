/// <summary>
/// Axis used for texture generation: along X, along Y, or radial.
/// </summary>
public enum TextureGenerationAxis {XAxis, YAxis, Radial}
