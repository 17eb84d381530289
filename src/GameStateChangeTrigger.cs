/*
 * Fires the trigger when the player's game state machine enters the state whose type name equals
 * EnteredGameStateName. It listens only between OnEachEnable and OnEachDisable.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using StatSystem;

public class GameStateChangeTrigger : Belvaren.Systems.TriggerEffect.AbstractTrigger
{
    public string EnteredGameStateName = "GameStateHub";

    protected override void OnEachEnable()
    {
        base.OnEachEnable();

        // Subscribing on each enable and unsubscribing on each disable means no state change
        // reaches a disabled instance.
        PlayerReferenceManager.Instance.OnGameStateChangedTunnelEvent.AddListener(OnGameStateChangedListener);
    }

    protected override void OnEachDisable()
    {
        base.OnEachDisable();

        PlayerReferenceManager.Instance.OnGameStateChangedTunnelEvent.RemoveListener(OnGameStateChangedListener);
    }

    private void OnGameStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
        // ToString on a Type gives the namespace-qualified name, so EnteredGameStateName must
        // include the namespace when the state type has one.
        string newStateString = newState.GetType().ToString();

        if (newStateString.Equals(EnteredGameStateName))
        {
            Trigger(gameObject);
        }
        else
        {
            // Every state change that does not match is logged as a warning.
            Debug.LogWarning("New state name " + newStateString);
        }
    }

    public override void Trigger(GameObject gameObject)
    {
        base.Trigger(gameObject);
    }
}
