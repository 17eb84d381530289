/*
 * Mirrors the beam's collision state onto two triggers. Hitting something damageable enables only
 * the damageable trigger, and hitting something non-damageable enables only the other one. Every
 * other state disables both, so this listener never leaves both enabled.
 */
using Belvaren.Systems.TriggerEffect;

public class BeamCollisionAudioEffect : PoolSpawnedMonoBehaviour
{
    public Beam Beam;

    public AbstractTrigger TriggerDamageable;
    public AbstractTrigger TriggerNonDamageable;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        Beam.OnCollisionStateChanged.AddListener(OnCollisionStateChangedListener);
    }

    /// <summary>
    /// Only the new state matters and the previous state is not used.
    /// </summary>
    private void OnCollisionStateChangedListener(Beam.BeamCollisionState oldState, Beam.BeamCollisionState newState)
    {
        if (newState == Beam.BeamCollisionState.CollidingWithDamageable)
        {
            TriggerDamageable.enabled = true;
            TriggerNonDamageable.enabled = false;
        } 
        else if (newState == Beam.BeamCollisionState.CollidingWithNonDamageable)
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
