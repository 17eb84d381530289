/*
 * Moves the active weapon system index of a child manager with the energy state: up by one when
 * the sibling EnergyEntityController reports full, and down by one when it reports empty.
 */
using UnityEngine;

public class OnEnergizedChangeWD : MonoBehaviour
{
    EntityWeaponSystemManager _entityWeaponSystemManager;
    EnergyEntityController _energyEntityController;

    void Start()
    {
        _entityWeaponSystemManager = GetComponentInChildren<EntityWeaponSystemManager>(true);
        _energyEntityController = GetComponent<EnergyEntityController>();
        _energyEntityController.OnEnergyFull.AddListener(OnEnergyFullListener);
        _energyEntityController.OnEnergyEmpty.AddListener(OnEnergyEmptyListener);
    }

    private void OnEnergyFullListener()
    {
        _entityWeaponSystemManager.ActiveWeaponSystemIndex++;

    }

    private void OnEnergyEmptyListener()
    {
        _entityWeaponSystemManager.ActiveWeaponSystemIndex--;
    }
}
