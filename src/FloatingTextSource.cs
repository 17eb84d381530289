/// <summary>
/// Origin of a floating text, with Unknown as the first value and Credits as the other.
/// </summary>
public enum FloatingTextSource
{
    Unknown,
    Credits
}
