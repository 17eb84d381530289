/*
 * Keeps two triggers in step with the lightning controller's collision state. Only the damageable
 * trigger is enabled while hitting something damageable, and only the non-damageable one while
 * hitting something non-damageable. Both are disabled in any other state.
 */
using Belvaren.Systems.TriggerEffect;

public class LightningCollisionAudioEffects : PoolSpawnedMonoBehaviour
{
    public LightningLineRendererController LightningController;

    public AbstractTrigger TriggerDamageable;
    public AbstractTrigger TriggerNonDamageable;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        // The listener is added once on first enable, and the triggers keep whatever enabled state
        // they had until the first collision state change arrives.
        LightningController.OnCollisionStateChanged.AddListener(OnCollisionStateChangedListener);
    }

    private void OnCollisionStateChangedListener(LightningLineRendererController.LightningCollisionState oldState, LightningLineRendererController.LightningCollisionState newState)
    {
        if (newState == LightningLineRendererController.LightningCollisionState.CollidingWithDamageable)
        {
            TriggerDamageable.enabled = true;
            TriggerNonDamageable.enabled = false;
        } 
        else if (newState == LightningLineRendererController.LightningCollisionState.CollidingWithNonDamageable)
        {
            TriggerDamageable.enabled = false;
            TriggerNonDamageable.enabled = true;
        }
        else
        {
            TriggerDamageable.enabled = false;
            TriggerNonDamageable.enabled = false;
        }
    }
}
