/*
 * Extension methods that read or set only the alpha of a SpriteRenderer's color, copying the
 * struct and writing it back.
 */
using UnityEngine;

public static class SpriteRendererUtility
{
    public static void SetAlpha(this SpriteRenderer r, float a)
    {
        Color c = r.color;
        c.a = a;
        r.color = c;
    }

    public static float GetAlpha(this SpriteRenderer r)
    {
        Color c = r.color;
        return c.a;
    }
}
