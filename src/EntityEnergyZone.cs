/*
 * Trigger area, owned by a parent enemy, that makes any energy entity inside it regenerate energy.
 * Colliders entering and leaving register and unregister their EnergyEntityController, and when
 * the owner dies, every controller still inside is told to stop.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityEnergyZone : MonoBehaviour
{
    private EnemyEntity _enemyEntity;

    private HashSet<EnergyEntityController> _energyEntityControllers = new HashSet<EnergyEntityController>();

    void Start()
    {

        _enemyEntity = GetComponentInParent<EnemyEntity>();
        _enemyEntity.OnDied.AddListener(OnDiedListener);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        var controller = other.GetComponentInParent<EnergyEntityController>();
        if (controller) {
            controller.StartRegeneratingEnergy(this);
            // The zone keeps its own set that mirrors each controller's set of zones, so either
            // side can unlink the other when it dies.
            _energyEntityControllers.Add(controller);
        }
    }
    void OnTriggerExit2D(Collider2D other)
    {
        var controller = other.GetComponentInParent<EnergyEntityController>();
        if (controller) {
            controller.StopRegeneratingEnergy(this);
            _energyEntityControllers.Remove(controller);
        }
    }

    public void RemoveEnergyEntityController(EnergyEntityController energyEntityController)
    {
        _energyEntityControllers.Remove(energyEntityController);
    }

    private void OnDiedListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        foreach (EnergyEntityController eec in _energyEntityControllers) {
            eec.StopRegeneratingEnergy(this);
        }

        _energyEntityControllers.Clear();
    }
}
