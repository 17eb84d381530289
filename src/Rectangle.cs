/*
 * Bundles a position, size and angle; the private setters leave them fixed by the constructor.
 */
using UnityEngine;

public struct Rectangle
{
    public Rectangle(float x, float y, float width, float height, float angle = 0.0f)
    {
        Position = new Vector2(x, y);
        Size = new Vector2(width, height);
        Angle = angle;
    }

    public Vector2 Position { get; private set; }
    public Vector2 Size     { get; private set; }
    public float Angle      { get; private set; }
}
