/*
 * Base game state that, on start, sets whether any input is accepted, caches its child
 * CommonUIPartData components on the first start and hands them to CommonUIManager. It then runs
 * the base start and fires OnStartTrigger last.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public abstract class GameState : AbstractMachineState {

    [Header("Game State Properties")]
    public bool OnlyPlayerUIInputAllowed = false;

    public ExternalCallTrigger OnStartTrigger = new ExternalCallTrigger();

    protected CommonUIPartData[] _abstractData;

    public override void OnStateStart(AbstractMachineState lastState) {
        CustomInputModule.AcceptAnyInput = !OnlyPlayerUIInputAllowed;
        if(_abstractData == null) {
            _abstractData = GetComponentsInChildren<CommonUIPartData>();
        }
        CommonUIManager.Instance.Setup(_abstractData);
        base.OnStateStart(lastState);

        OnStartTrigger.Trigger(gameObject);
    }
}
