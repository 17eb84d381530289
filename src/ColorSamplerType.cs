/// <summary>
/// Selects the colour source: a colour list, a gradient, or start and end colours.
/// </summary>
public enum ColorSamplerType
{
    ColorList,
    ColorGradient,
    ColorStartEnd
}
