/*
 * Base for every ability the controller can hold. It carries display data, effect prefabs and a
 * cooldown length, stores the owning entity when Initialize runs, and leaves Apply to subclasses.
 */
using UnityEngine;

public abstract class AbstractActiveAbility : MonoBehaviour
{
    public string ID = string.Empty;
    public string DisplayName;
    [Multiline]
    public string DisplayDescription;
    public Sprite Icon;
    public Texture2D IconTexture;

    public Transform ActiveAbilityApplyEffectPrefab;
    public Transform ActiveAbilityReadyEffectPrefab;
    
    [Header("Functionality")]
    public float CooldownTimeTotal;
    
    protected EntityInterface _ownerInterface;
    public EntityInterface OwnerInterface => _ownerInterface;

    public virtual void Initialize(EntityInterface ownerInterface)
    {
        _ownerInterface = ownerInterface;
    }

    public abstract void Apply();

    /// <summary>
    /// Empty hook; the controller calls it when the cooldown stat reaches zero.
    /// </summary>
    public virtual void CooldownReset()
    {
        
    }
}
