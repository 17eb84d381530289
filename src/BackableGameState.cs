/// <summary>
/// Game state base that, after the base per-frame update, tests BackContextActions in order and
/// calls Back(action) for the first one pressed, so at most one back fires per frame. OnValidate
/// restores the Cancel/Menu default if the array is null, and subclasses implement Back().
/// </summary>
public abstract class BackableGameState : GameState {

    public ContextAction[] BackContextActions = new ContextAction[] { ContextAction.Cancel, ContextAction.Menu };

    void OnValidate() {
        if(BackContextActions == null) {
            BackContextActions = new ContextAction[] { ContextAction.Cancel, ContextAction.Menu };
        }
    }

    public override void StateUpdate() {
        base.StateUpdate();
        if(BackContextActions != null) {
            for(int i = 0; i < BackContextActions.Length; i++) {
                if(InputManager.GetButtonDown(BackContextActions[i])) {
                    Back(BackContextActions[i]);
                    break;
                }
            }
        }
    }

    protected virtual void Back(ContextAction action) {
        Back();
    }

    protected abstract void Back();
}
