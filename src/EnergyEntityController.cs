/*
 * Tracks whether an energy enemy is energized and drives its regeneration from the set of energy
 * zones it is standing in. Zones add and remove themselves through StartRegeneratingEnergy and
 * StopRegeneratingEnergy, and regeneration stays on while any zone remains. When energy fills, the
 * controller marks itself energized, switches the entity to draining and sets the animator bool;
 * when energy empties, all three are reversed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Assertions;
using System.Collections.Generic;
using System.Collections;

public class EnergyEntityController : MonoBehaviour
{
    [HeaderAttribute("Read-only")]
    [SerializeField]
    private EnergyEnemyEntity _energyEnemyEntity = null;

    [SerializeField]
    private bool _isEnergized = false;    
    public UnityEvent OnStartRegeneratingEnergy = new UnityEvent();
    public UnityEvent OnStopRegeneratingEnergy = new UnityEvent();
    public UnityEvent OnEnergyFull = new UnityEvent();
    public UnityEvent OnEnergyEmpty = new UnityEvent();

    /// <summary>
    /// Because this is a set, a zone reported twice counts once; for example, while inside zones A
    /// and B, leaving A keeps regeneration on and leaving B turns it off.
    /// </summary>
    private HashSet<EntityEnergyZone> _entityEnergyZones = new HashSet<EntityEnergyZone>();

    [SerializeField]
    private string _animatorBoolParameter = "IsEnergized";

    [SerializeField]
    private Animator _animator;

    bool _isInitialized;

    public bool IsEnergized {
        get { return _isEnergized; }
    }

    void Awake()
    {
        Initialize();
        StartCoroutine("PostInitializeAnimator");
    }

    /// <summary>
    /// Waits one frame at a time until the animator is initialized, then clears the bool so the
    /// visual starts in the non-energized state.
    /// </summary>
    private IEnumerator PostInitializeAnimator()
    {
        while (!_animator.isInitialized) {
            yield return true;
        }
        _animator.SetBool(_animatorBoolParameter, false);
    }

    /// <summary>
    /// Repeat calls return at once, so StartRegeneratingEnergy can call it without adding the
    /// listeners twice.
    /// </summary>
    private void Initialize()
    {
        if (_isInitialized) {
            return;
        }

        _isInitialized = true;

        _energyEnemyEntity = GetComponentInChildren<EnergyEnemyEntity>(true);
        _animator = GetComponentInChildren<Animator>(true);
        _energyEnemyEntity.OnEnergyFull.AddListener(OnEnergyFullListener);
        _energyEnemyEntity.OnEnergyEmpty.AddListener(OnEnergyEmptyListener);
        _energyEnemyEntity.OnDied.AddListener(OnDiedListener);

    }

    public void StartRegeneratingEnergy(EntityEnergyZone entityEnergyZone)
    {
        Initialize();
        if (_entityEnergyZones.Count == 0) {
            _energyEnemyEntity.ShouldRegenerateEnergy = true;
            OnStartRegeneratingEnergy.Invoke();
        }
        _entityEnergyZones.Add(entityEnergyZone);
    }

    public void StopRegeneratingEnergy(EntityEnergyZone entityEnergyZone)
    {
        _entityEnergyZones.Remove(entityEnergyZone);

        if (_entityEnergyZones.Count == 0) {
            _energyEnemyEntity.ShouldRegenerateEnergy = false;
            OnStopRegeneratingEnergy.Invoke();
        }
    }

    /// <summary>
    /// Guarded by _isEnergized so repeated full events act only once per energized period; the
    /// empty listener has no such guard and runs again on every empty event.
    /// </summary>
    private void OnEnergyFullListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        if (!_isEnergized) { 
            OnEnergyFull.Invoke(); 
            _isEnergized = true;
            _energyEnemyEntity.ShouldDrainEnergy = true;
            _animator.SetBool(_animatorBoolParameter, true);
        }
    }

    private void OnEnergyEmptyListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        OnEnergyEmpty.Invoke();
        _isEnergized = false;
        _energyEnemyEntity.ShouldDrainEnergy = false;
        _animator.SetBool(_animatorBoolParameter, false);
    }

    /// <summary>
    /// Each zone is told to drop this controller before the set is cleared, so neither side keeps a
    /// link to the dead entity.
    /// </summary>
    private void OnDiedListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        foreach (EntityEnergyZone entityEnergyZone in _entityEnergyZones) {
            entityEnergyZone.RemoveEnergyEntityController(this);
        }
        _energyEnemyEntity.ShouldRegenerateEnergy = false;
        OnStopRegeneratingEnergy.Invoke();


        _entityEnergyZones.Clear();
    }
}
