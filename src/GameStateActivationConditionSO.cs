using UnityEngine;

/*
 * Base class for game state changes listener, which shares the game state listener registration code.
 */
public abstract class GameStateActivationConditionSO : AbstractActivationConditionSO
{
    /// <summary>
    /// Subclasses that override CustomSetup must call base.CustomSetup, or the state listener is
    /// never registered.
    /// </summary>
    protected GameStateActivationConditionSO()
    {
    }

    public override void CustomSetup()
    {
        GameLogic.Instance.OnStateChanged.AddListener(OnGameStateChangedListener);
    }

    /// <summary>
    /// This does nothing by default. Subclasses override it and call the base first.
    /// </summary>
    protected virtual void OnGameStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
    }

    public override void CustomUnsetup()
    {
        GameLogic.Instance.OnStateChanged.RemoveListener(OnGameStateChangedListener);
    }
}
