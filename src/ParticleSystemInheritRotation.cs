using UnityEngine;

/// <summary>
/// Sets the start rotation of the particle system to be equal to the rotation of the transform.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemInheritRotation : MonoBehaviour
{
    private Transform _transform;
    private ParticleSystem _ps;
    /// <summary>
    /// MainModule is a struct wrapper, and writes through it still reach the particle system, so
    /// caching it once in Awake is enough.
    /// </summary>
    private ParticleSystem.MainModule _mainModule;

    // Use this for initialization
    void Awake()
    {
        _transform = transform;
        _ps = GetComponent<ParticleSystem>();
        _mainModule = _ps.main;
    }

    void LateUpdate()
    {
        // Negated and turned into radians because startRotation is set in radians. For example, a
        // 90 degree Z rotation gives about -1.571.
        _mainModule.startRotation = -_transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
    }
}
