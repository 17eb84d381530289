/*
 * Damage receiver that reflects beams. A hit from a BeamBehaviour that is not owned by another
 * prism presses the prism's weapon trigger and does no damage, while any other carrier goes
 * through normal health handling. Reflection lasts as long as beam hits keep arriving within
 * NotDamagedTimer seconds of each other. Once killed, the prism is cracked and no longer starts a
 * reflection.
 */
using UnityEngine;
using UnityEngine.Events;

public class PrismController : EntityDamageReceiver
{
    public float NotDamagedTimer = 0.5f;

    public UnityEvent OnReflectionStarted = new UnityEvent();
    public UnityEvent OnReflectionStopped = new UnityEvent();
    public UnityEvent OnNonBeamDamageReceived = new UnityEvent();

    private float _notDamagedStopwatch = 0f;
    private bool _isShooting = false;
    private bool _isCracked = false;

    private EntityWeaponSystemManager _entityWeaponSystemManager;

    public override void OnSetup()
    {
        base.OnSetup();
        _isCracked = false;
        _isShooting = false;
        _notDamagedStopwatch = 0f;

        _entityWeaponSystemManager = GetComponentInChildren<EntityWeaponSystemManager>();

        OnKilled.AddListener(OnEntityKilledListener);
    }

    private void Update()
    {
        if (_isShooting)
        {
            _notDamagedStopwatch += Time.deltaTime;

            // With the default 0.5 s, the reflection ends about half a second after the last beam
            // hit, and OnReflectionStopped is fired.
            if(_notDamagedStopwatch >= NotDamagedTimer)
            {
                _notDamagedStopwatch = 0f;
                _isShooting = false;
                _entityWeaponSystemManager.ReleaseTrigger();
                OnReflectionStopped.Invoke();
            }
        }
    }

    private void OnEntityKilledListener(IDamageCarrier iDamageCarrier, IDamageReceiver iDamageReceiver)
    {
        _isCracked = true;
    }

    public override float ChangeHealth(IDamageCarrier carrier, float tryAmount)
    {
        var beam = carrier as BeamBehaviour;

        if(beam == null)
        {
            OnNonBeamDamageReceived.Invoke();
            return base.ChangeHealth(carrier, tryAmount);
        }

        if (!_isShooting && !_isCracked)
        {
            if(carrier.Owner == null)
            {
                Debug.Log("Carrier owner is null");
            }
            else if(carrier.Owner.GetComponent<PrismController>() != null)
            {
                // A beam from another prism cannot start a reflection, so two prisms do not set
                // each other off. A beam whose owner is null is logged and still starts one.
                return 0f;
            }

            _notDamagedStopwatch = 0f;

            _isShooting = true;
            _entityWeaponSystemManager.PressTrigger();

            OnReflectionStarted.Invoke();
        }
        else if (_isShooting && (carrier.Owner == null || carrier.Owner.GetComponent<PrismController>() == null))
        {
            // While reflecting, each beam hit not owned by a prism pushes the stop time back by a
            // full NotDamagedTimer.
            _notDamagedStopwatch = 0f;
        }

        return 0f;
    }
}
