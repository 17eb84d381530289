/// <summary>
/// Six hex sides listed counterclockwise from TopRight, so consecutive values, including the wrap
/// from BottomRight, are neighbours.
/// </summary>
public enum HexSide
{
    TopRight,
    Top,
    TopLeft,
    BottomLeft,
    Bottom,
    BottomRight
}
