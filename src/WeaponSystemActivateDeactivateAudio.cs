using Belvaren.Systems.TriggerEffect;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
public class WeaponSystemActivateDeactivateAudio : PoolSpawnedMonoBehaviour
{
    [Header("Edit or run-time")]
    public WeaponSystem WeaponSystem;

    public AudioClipPlayData AudioLoopWhileActive;
    public AudioSource AudioSourceLoopWhileActive;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        if (WeaponSystem == null)
        {
            Debug.LogWarning("Weapon system not assigned on " + gameObject.name + ". Assign it in edit time to improve runtime performance.", gameObject);
            WeaponSystem = GetComponentInParent<WeaponSystem>();
            if (WeaponSystem == null)
            {
                Debug.LogError("Weapon system not found as a parent of " + gameObject.name, gameObject);
                enabled = false;
            }
        }

        if (WeaponSystem != null)
        {
            WeaponSystem.OnBecameActiveEvent.AddListener(OnBecameActiveListener);
            WeaponSystem.OnBecameInactiveEvent.AddListener(OnBecameInactiveListener);
        }
    }

    private void OnBecameActiveListener(BaseWeaponSystem ws)
    {
        AudioLoopWhileActive.PlayClip(AudioSourceLoopWhileActive);
    }

    private void OnBecameInactiveListener(BaseWeaponSystem ws)
    {
        AudioSourceLoopWhileActive.Stop();
    }
}
