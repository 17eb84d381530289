/*
 * Copies the energized state of the EnergyEntityController on the same object into the
 * "IsEnergized" variable of a child behavior tree, setting it to true on full and false on empty.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnEnergizedChangeBehaviour : MonoBehaviour
{
    EntityBehaviorTree _entityBehaviorTree;
    EnergyEntityController _energyEntityController;
    string IsEnergizedVariableName = "IsEnergized";

    void Start()
    {
        // The true argument lets the lookup find a tree on an inactive child.
        _entityBehaviorTree = GetComponentInChildren<EntityBehaviorTree>(true);
        _energyEntityController = GetComponent<EnergyEntityController>();
        _energyEntityController.OnEnergyFull.AddListener(OnEnergyFullListener);
        _energyEntityController.OnEnergyEmpty.AddListener(OnEnergyEmptyListener);
    }

    private void OnEnergyFullListener()
    {
        _entityBehaviorTree.SetVariableValue(IsEnergizedVariableName, true);
    }

    private void OnEnergyEmptyListener()
    {
        _entityBehaviorTree.SetVariableValue(IsEnergizedVariableName, false);

    }
}
