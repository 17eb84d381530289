/*
 * Base for UI controls that hold one integer state and step it forward or back. OnEnable applies
 * StartState the first time, and again on every enable when ReapplyStateOnEnable is set. A
 * negative StartState skips this, so _state stays at its default of zero until set.
 */
using UnityEngine;

public abstract class UIStateDisplayBase : MonoBehaviour
{
    [Header("Use <0 to prevent setting state on start")]
    public int StartState;

    public bool ReapplyStateOnEnable;

    private bool _didSetup = false;

    protected int _state;

    public virtual int CurrentState { get { return _state; } }
    public abstract void NextState();
    public abstract void PreviousState();
    
    public SafeEvent<int> OnExternalStateChange = new SafeEvent<int>();

    protected virtual void OnEnable()
    {
        if (StartState >= 0)
        {
            if (!_didSetup || ReapplyStateOnEnable)
            {
                SetState(StartState);
            }

            _didSetup = true;
        }
    }

    /// <summary>
    /// Subclasses call this base method to record a state without running their own overridden side
    /// effects.
    /// </summary>
    public virtual void SetState(int state)
    {
        _state = state;
    }
}
