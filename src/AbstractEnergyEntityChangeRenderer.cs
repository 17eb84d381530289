/*
 * Base for visuals that change look when a parent EnergyEntityController fills or empties its
 * energy. Initialize runs SpecificInitialize, which finds the controller, subscribes the two
 * abstract listeners and applies the current energized state once through SetupInitialEnergized.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class AbstractEnergyEntityChangeRenderer : MonoBehaviour,
                                                           ICustomInitializable
{
    [Header("Runtime")]
    public EnergyEntityController EnergyEntityController;
    #region SpecificInitialize

    public void Initialize()
    {
        SpecificInitialize();
    }
    /// <summary>
    /// Overrides must call base, or the controller lookup and the subscriptions are skipped; when
    /// no controller is found it logs an error and subscribes nothing.
    /// </summary>
    public virtual void SpecificInitialize()
    {
        EnergyEntityController = GetComponentInParent<EnergyEntityController>();

        if (EnergyEntityController == null) {
            Debug.LogError("No EnergyEntityController");
            return;
        }
        else {
            EnergyEntityController.OnEnergyEmpty.AddListener(OnEnergyEmptyListener);
            EnergyEntityController.OnEnergyFull.AddListener(OnEnergyFullListener);

            SetupInitialEnergized(EnergyEntityController.IsEnergized);
        }
    }
    protected abstract void SetupInitialEnergized(bool isEnergized);
    #endregion

    #region Event Listeners
    protected abstract void OnEnergyEmptyListener();
    protected abstract void OnEnergyFullListener();
    #endregion
}
