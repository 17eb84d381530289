/*
 * Like BackableGameState, but it reads player buttons through GetPlayerButtonDown with -1,
 * defaults to Cancel only, and calls Back(action) for the first pressed action each frame.
 */
using UnityEngine;

public abstract class PlayerBackableGameState : GameState {

    public ContextAction[] BackContextActions = new ContextAction[] { ContextAction.Cancel };


    public override void StateUpdate() {
        base.StateUpdate();
        for(int i = 0; i < BackContextActions.Length; i++) {
            if(InputManager.GetPlayerButtonDown(BackContextActions[i], -1)) {
                Back(BackContextActions[i]);
                break;
            }
        }
    }

    protected virtual void Back(ContextAction action) {
        Back();
    }

    protected abstract void Back();
}
