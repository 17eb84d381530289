using UnityEngine;

/// <summary>
/// Base class for anything that carries damage on behalf of an owner.
/// </summary>
public abstract class DamageCarrier : MonoBehaviour, IDamageCarrier
{
    [HideInInspector]
    public IDamageCarrier Parent;

    /// <summary>
    /// Cached only in Setup; reading Position before Setup has run fails.
    /// </summary>
    private Transform _transform;

    public SafeEvent OnSetupComplete = new SafeEvent();

    public virtual Vector2 Position { get { return _transform.position; } }

    [HideInInspector]
    public TargetInterface Owner { get; set; }

    public abstract void SetDamageModifier(float damageModifier);

    public virtual void Setup(TargetInterface owner, IDamageCarrier parent)
    {
        _transform = transform;
        Owner = owner;
        Parent = parent;
        // Listeners run after Owner and Parent have been set.
        OnSetupComplete.Invoke();
    }
}
