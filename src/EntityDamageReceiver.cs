/*
 * Routes health changes for one entity through its stat entity and announces the results. Cache
 * stores the owning interface and arms a one-time rebinding in OnSetup, which takes the stat
 * entity from that owner. ChangeHealth applies an amount through the stat entity and raises
 * per-instance and static damage events. It raises kill events only when the entity goes from
 * alive to dead. MarkInHealingZone separately shows or hides a pooled marker parented to this
 * transform, and disabling the component hides it.
 */
using UnityEngine;

public class EntityDamageReceiver : MonoBehaviour, IInterfaceInitializable, IDamageReceiver
{
    [SerializeField] protected StatSystem.DestroyableStatEntity _destroyableEntity;
    /// <summary>
    /// Set by Cache and cleared by the next OnSetup, so the stat entity is rebound from the owner
    /// once per Cache call.
    /// </summary>
    bool _isCacheEnable;

    public GameObject HealingObjectInstance;
    public bool IsInHealingZone;

    public TargetInterface Owner { get; protected set; }
    public void Cache(TargetInterface ownerInterface)
    {
        Owner = ownerInterface;
        _isCacheEnable = true;
    }

    public IDamageCarrier LastDamageDealer { get; protected set; }

    public SafeEvent<IDamageCarrier, IDamageReceiver> OnKilled = new SafeEvent<IDamageCarrier, IDamageReceiver>();
    public SafeEvent<IDamageReceiver, IDamageCarrier, float> OnChangeHealthAttempt = new SafeEvent<IDamageReceiver, IDamageCarrier, float>();
    /// <summary>
    /// The static events fire for every receiver, so one listener sees every entity's damage and
    /// kills; OnDestroy does not clear them.
    /// </summary>
    public static SafeEvent<IDamageCarrier, IDamageReceiver, float> OnAnyEntityDamaged = new SafeEvent<IDamageCarrier, IDamageReceiver, float>();
    public static SafeEvent<IDamageCarrier, IDamageReceiver> OnAnyEntityKilled = new SafeEvent<IDamageCarrier, IDamageReceiver>();

    /// <summary>
    /// The lightning controller passes a negative amount to deal damage. The value the stat entity
    /// returns is given unchanged to both damage events and to the caller.
    /// </summary>
    public virtual float ChangeHealth(IDamageCarrier carrier, float tryAmount)
    {
        LastDamageDealer = carrier;
        // Alive state is read before the change so kill events fire only on the transition:
        // hitting an already dead entity raises the damage events but no kill events.
        bool wasAlive = _destroyableEntity.IsAlive;
        float result = _destroyableEntity.ChangeHealth(tryAmount, true);

        OnAnyEntityDamaged.Invoke(carrier, this, result);
        OnChangeHealthAttempt.Invoke(this, carrier, result);
        if (wasAlive && !_destroyableEntity.IsAlive)
        {
            // The killing carrier is stored on the owner before OnKilled is raised, so kill
            // listeners can read it.
            if (Owner is EntityInterface)
            {
                EntityInterface entityInterface = Owner as EntityInterface;
                entityInterface.MyKillDamageCarrier = carrier;
            }

            OnKilled.Invoke(carrier, this);
            OnAnyEntityKilled.Invoke(carrier, this);
        }
        return result;
    }

    public void OnReset()
    {
    }

    /// <summary>
    /// Rebinds _destroyableEntity from the owner only after a Cache call; without one, the
    /// serialized reference stays in place.
    /// </summary>
    public virtual void OnSetup()
    {
        if (_isCacheEnable)
        {
            _isCacheEnable = false;
            EntityInterface ei = Owner.AsEntityInterface;
            if (ei == null)
            {
                Debug.LogError("EntityDamageReciever -- owner interface isn't entity!", this);
            }

            _destroyableEntity = ei.DestroyableStatEntity;
        }
    }

    public void OnStart()
    {

    }

    public void OnStop()
    {

    }

    public void MarkInHealingZone(bool value)
    {
        // A call with the current value does nothing, so repeated enter or exit notices are
        // harmless.
        if (value != IsInHealingZone)
        {
            IsInHealingZone = value;
            if (IsInHealingZone)
            {
                // The marker is spawned from the pool once, then reused by toggling it active;
                // zeroing localPosition keeps it centred on this entity.
                if(HealingObjectInstance == null)
                {
                    HealingObjectInstance = 
                        Utilities.Pool.Instance.Spawn(Belvaren.Data.UIDisplayDataManager.Instance.EntityInHealingZonePrefab.transform, transform.position, Quaternion.identity, transform).gameObject;
                    HealingObjectInstance.transform.localPosition = Vector3.zero;
                }

                if (!HealingObjectInstance.activeSelf)
                {
                    HealingObjectInstance.SetActive(true);
                }
            }
            else if (HealingObjectInstance != null)
            {
                HealingObjectInstance.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides the marker and resets IsInHealingZone, so a re-enabled entity shows no stale healing
    /// marker.
    /// </summary>
    private void OnDisable()
    {
        MarkInHealingZone(false);
    }

    /// <summary>
    /// Removes listeners from the per-instance events so they stop firing for a destroyed receiver;
    /// the static events keep theirs.
    /// </summary>
    private void OnDestroy()
    {
        OnKilled.ClearDelegate();
        OnKilled = null;
        OnChangeHealthAttempt.ClearDelegate();
        OnChangeHealthAttempt = null;
    }
}
