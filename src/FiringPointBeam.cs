/*
 * Keeps one pooled beam object alive while shooting, instead of firing discrete shots. OnUpdate
 * waits out the first-shot delay, then spawns the beam and starts SpendAmmo once ammo is
 * available. It despawns the beam when ammo runs out and brings it back when ammo returns.
 * SpendAmmo raises OnShotFired once per AmmoWastePeriodBase seconds while shooting, so ShotFired
 * listeners see one event per period. StopShooting and OnDisable return the beam to the pool and
 * stop the spending coroutine.
 */
using System.Collections;
using UnityEngine;
public class FiringPointBeam : FiringPointBase
{
    [Header("Firing Point Beam Properties")]
    public Transform BeamPrefab;

    [Tooltip("Interval in which 1 ammo will be used.")]
    public int AmmoWastePerPeriod;
    /// <summary>
    /// Seconds between OnShotFired events from SpendAmmo; read only when the WaitForSeconds is
    /// first cached, so later edits have no effect.
    /// </summary>
    public float _ammoWastePeriodBase = 0.25f;
    public float AmmoWastePeriodBase { get { return _ammoWastePeriodBase; } }

    Transform _beamInstanceTransform;
    Coroutine _ammoSpendingCoroutine;
    [HideInInspector] public bool IgnoreParentInterfacePosition;
    private WaitForSeconds _wfs;

    /// <summary>
    /// For a beam, one shot is one period's spend, so UpdateHasAmmo compares against
    /// AmmoWastePerPeriod.
    /// </summary>
    public override float AmmoSpentPerShot { get { return AmmoWastePerPeriod; } }

    void OnDisable()
    {
        if (IsShooting)
        {
            StopShooting();
        }
    }

    public override void StartShooting()
    {
        base.StartShooting();
    }

    void SpawnBeam()
    {
        _beamInstanceTransform = Utilities.Pool.Instance.Spawn(BeamPrefab, _myTransform.position, _myTransform.rotation);
        IDamageCarrier damageCarrier = _beamInstanceTransform.GetComponent<IDamageCarrier>();
        if (damageCarrier != null)
        {
            // When the owner is not assigned, it is looked up once in the hierarchy and kept for
            // later spawns.
            if (ParentInterface == null)
            {
                ParentInterface = GetComponentInParent<TargetInterface>();
            }

            // With no owner, or when told to ignore it, a Beam follows this firing point's
            // transform instead.
            if (ParentInterface == null || IgnoreParentInterfacePosition)
            {
                Beam beam = damageCarrier as Beam;
                if (beam != null)
                {
                    beam.OverrideOwnerTransform = transform;
                }
            }

            damageCarrier.Setup(ParentInterface, null);
            damageCarrier.SetDamageModifier(WeaponDamageModifier);
        }
        else
        {
            Debug.LogWarning("Damage carrier not found on " + _beamInstanceTransform.name, _beamInstanceTransform);
        }

        // Components on the beam receive AfterShotFired with this firing point;
        // DontRequireReceiver keeps the call silent when none handle it.
        _beamInstanceTransform.BroadcastMessage(SETUP_MESSAGE_NAME, this, SendMessageOptions.DontRequireReceiver);
    }

    public override void StopShooting()
    {
        // Setting IsShooting to false first also ends the SpendAmmo loop at its next resume.
        IsShooting = false;

        if (_beamInstanceTransform != null)
        {
            Utilities.Pool.Instance.Despawn(_beamInstanceTransform, true);
            _beamInstanceTransform = null;
        }

        if (_ammoSpendingCoroutine != null)
        {
            StopCoroutine(_ammoSpendingCoroutine);
        }
    }

    public override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);

        if (IsShooting)
        {
            // Nothing spawns until the delay is used up; the update that crosses zero still
            // returns, so the beam appears one update later.
            if (_delayBeforeFirstShotRemaining > 0)
            {
                _delayBeforeFirstShotRemaining -= deltaTime;
                return;
            }

            // Unity's bool check on the transform also treats a destroyed beam as missing.
            if (!_beamInstanceTransform && HasAmmo)
            {
                SpawnBeam();

                if (HasAmmo)
                {
                    _ammoSpendingCoroutine = StartCoroutine(SpendAmmo());
                }
            }

            // A zero or negative fire rate stops the beam outright.
            if (FireRateModifier <= 0f)
            {
                StopShooting();
                return;
            }

            if (!HasAmmo)
            {
                if (_beamInstanceTransform != null && _beamInstanceTransform.gameObject.activeSelf)
                {
                    // The handle is cleared, so the beam is spawned again once ammo returns.
                    Utilities.Pool.Instance.Despawn(_beamInstanceTransform, true);
                    _beamInstanceTransform = null;

                    if (_ammoSpendingCoroutine != null)
                    {
                        StopCoroutine(_ammoSpendingCoroutine);
                    }
                }
            }
            else
            {
                // A missing beam was already spawned above, so this mainly catches a beam object
                // that has been deactivated. StartShooting rearms the first-shot delay without
                // raising OnStartShooting again, since IsShooting is already true.
                if (_beamInstanceTransform == null || !_beamInstanceTransform.gameObject.activeSelf)
                {
                    StartShooting();
                }
            }
        }
    }

    IEnumerator SpendAmmo()
    {
        if (_wfs == null)
        {
            _wfs = new WaitForSeconds(AmmoWastePeriodBase);
        }

        // The first OnShotFired is raised at once, then once per period until IsShooting turns
        // false.
        while (IsShooting)
        {
            ShotFired();
            yield return _wfs;
        }
    }

    protected override void OnWeaponDamageModifierChanged()
    {
        base.OnWeaponDamageModifierChanged();

        // Keeps a live beam's damage in step with modifier changes made mid-fire.
        if (_beamInstanceTransform != null)
        {
            _beamInstanceTransform.GetComponent<IDamageCarrier>().SetDamageModifier(WeaponDamageModifier);
        }
    }
}
