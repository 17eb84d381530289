/*
 * Trigger effect that plays its AudioClipPlayData, either through an assigned AudioSource or at
 * this object's position. First enable caches the transform and logs when the data is missing or
 * fails its mixer group check. Trigger caches the transform itself when it is still null, so it
 * also works before the first enable. StopAudioSource only acts on the assigned source.
 */
using Belvaren.Systems.TriggerEffect;
using UnityEngine;

public class AudioClipPlayDataEffect : AbstractEffect
{
    public AudioClipPlayData Data;
    private Transform _cachedTransform;

    [Header("Optional")]
    public AudioSource SpecificAudioSource;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        _cachedTransform = transform;

        if (Data == null)
        {
            Debug.LogError("Data is null on " + gameObject.name, gameObject);
        }
        else if (!Data.CheckAudioMixerGroupValidity())
        {
            Debug.LogError("Data " + Data.name + " has no valid audio mixer group on " + gameObject.name, gameObject);
        }
    }

    public void TriggerWithSelf()
    {
        // Trigger does not use the object passed to it.
        Trigger(gameObject);
    }

    public override void Trigger(GameObject gameObject)
    {
        if (Data != null)
        {
            // Covers calls that arrive before OnFirstEnable has cached the transform.
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }

            // An assigned source takes priority over playing at a position.
            if (SpecificAudioSource != null)
            {
                Data.PlayClip(SpecificAudioSource);
            }
            else
            {
                Data.PlayClip(_cachedTransform.position);
            }
        }
    }

    public void StopAudioSource()
    {
        // Unity's bool conversion also treats a destroyed source as missing.
        if (SpecificAudioSource)
        {
            SpecificAudioSource.Stop();
        }
        else
        {
            Debug.LogError("SpecificAudioSource is null on " + gameObject.name, gameObject);
        }
    }
}
