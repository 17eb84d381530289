/*
 * Base for effects drawn between two points, started by Play and ended by Stop.
 */
using UnityEngine;

public abstract class FromToEffect : MonoBehaviour
{
    public abstract void Play(Vector2 from, Vector2 to, float time = -1);
    public abstract void Stop();
}
