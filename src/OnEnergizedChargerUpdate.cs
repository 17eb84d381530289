/*
 * While the entity is energized, the special collision trigger also fires the entity's own death
 * trigger. The link is added on full and removed on empty and on death.
 */
using UnityEngine;
using UnityEngine.Events;
using Belvaren.Systems.TriggerEffect;

public class OnEnergizedChargerUpdate : MonoBehaviour
{
	public OnCollision2DTrigger SpecialOnCollision2DTrigger;
	public OnDieTrigger EntityOnDieTrigger;
	EnergyEntityController _energyEntityController;
    EnergyEnemyEntity _energyEnemyEntity;

    void Start()
    {
        _energyEntityController = GetComponent<EnergyEntityController>();
        _energyEntityController.OnEnergyFull.AddListener(OnEnergyFullListener);
        _energyEntityController.OnEnergyEmpty.AddListener(OnEnergyEmptyListener);

        _energyEnemyEntity = GetComponentInChildren<EnergyEnemyEntity>();
        _energyEnemyEntity.OnDied.AddListener(OnDiedListener);
    }

    private void OnEnergyFullListener()
    {
		// The controller raises full only when it is not already energized, so this listener is
		// added once per energized period.
		SpecialOnCollision2DTrigger.OnTrigger.AddListener(EntityOnDieTrigger.Trigger);
    }

	private void OnEnergyEmptyListener()
	{
		SpecialOnCollision2DTrigger.OnTrigger.RemoveListener(EntityOnDieTrigger.Trigger);
	}
    
    private void OnDiedListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        OnEnergyEmptyListener();
    }
}
