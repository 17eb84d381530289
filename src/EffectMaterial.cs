/*
 * Asset that holds the visual effects and sounds for four bullet events: hit, damage, end, and end
 * without a hit. Each Execute method spawns its effect prefab through the shared pool at the given
 * position and rotation when one is assigned, and then plays audio. Hit and damage audio come from
 * shared clips on MaterialTypeDataManager and are gated by the two Play flags. The two end events
 * play their own optional clip data instead.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Effect Material", fileName ="NewEffectMaterial")]
public class EffectMaterial : ScriptableObject
{
    public Transform OnHitEffect;
    public Transform OnDamageEffect;
    public Transform OnEndEffect;

    public AudioClipPlayData SeparateAudioPlayDataOnEnd;

    public Transform OnEndWithoutHitEffect;
    public AudioClipPlayData SeparateAudioPlayDataOnEndWithoutHit;

    public bool PlayHitAudio = true;
    public bool PlayDamageAudio = true;

    public void ExecuteHit(Vector3 position, Quaternion rotation)
    {
        // Unity's bool conversion on the Transform skips spawning when no prefab is assigned.
        if(OnHitEffect)
        {
            Utilities.Pool.Instance.Spawn(OnHitEffect, position, rotation);
        }
        
        if(PlayHitAudio)
        {
            // Every material uses the same shared clip for hits; only PlayHitAudio decides whether
            // it sounds.
            MaterialTypeDataManager.Instance.AudioClipPlayData_Unbreakable.PlayClip(position);
        }
    }

    public void ExecuteDamage(Vector3 position, Quaternion rotation)
    {
        if(OnDamageEffect)
        {
            Utilities.Pool.Instance.Spawn(OnDamageEffect, position, rotation);
        }

        if(PlayDamageAudio)
        {
            // Damage uses the shared breakable clip rather than the one used for hits.
            MaterialTypeDataManager.Instance.AudioClipPlayData_Breakable.PlayClip(position);
        }
    }

    public void ExecuteEnd(Vector3 position, Quaternion rotation)
    {
        if(OnEndEffect)
        {
            Utilities.Pool.Instance.Spawn(OnEndEffect, position, rotation);
        }

        // End audio comes only from this asset, so leaving the field empty makes the end silent.
        if (SeparateAudioPlayDataOnEnd != null)
        {
            SeparateAudioPlayDataOnEnd.PlayClip(position);
        }
    }

    public void ExecuteEndWithoutHit(Vector3 position, Quaternion rotation)
    {
        if(OnEndWithoutHitEffect)
        {
            Utilities.Pool.Instance.Spawn(OnEndWithoutHitEffect, position, rotation);
        }

        if(SeparateAudioPlayDataOnEndWithoutHit != null)
        {
            SeparateAudioPlayDataOnEndWithoutHit.PlayClip(position);
        }
    }
}
