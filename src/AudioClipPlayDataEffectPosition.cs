/*
 * Plays its AudioClipPlayData at a given 2D position and drops triggers that come less than
 * Timeout seconds after the last accepted one.
 */
using UnityEngine;

public class AudioClipPlayDataEffectPosition : PoolSpawnedMonoBehaviour
{
    public float Timeout = 0.1f;
    public AudioClipPlayData Data;
    private float _lastTime;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        _lastTime = 0f;
    }

    public void Trigger(Vector3 position)
    {
        // The z component is discarded.
        Trigger((Vector2) position);
    }
    
    public void Trigger(Vector2 position)
    {
        if (Data != null)
        {
            float realtimeSinceStartup = Time.realtimeSinceStartup;
            // Uses unscaled real time, and Timeout <= 0 turns the limit off. Example: with Timeout
            // 0.1 and the last play at 5.00, a trigger at 5.06 is dropped and one at 5.10 plays.
            if (Timeout <= 0f || realtimeSinceStartup - _lastTime >= Timeout)
            {
                _lastTime = realtimeSinceStartup;
                Data.PlayClip(position);
            }
        }
    }
}
