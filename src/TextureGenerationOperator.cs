/// <summary>
/// How generated texture values combine: multiply them or take the maximum.
/// </summary>
public enum TextureGenerationOperator {Multiply, Max}
