/*
 * Confirms quitting the application: Exit quits, while Return or Back go to the state that was
 * active before this one.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStateExitGame : BackableGameState
{
    public GameObject ActiveObject;
    public Button ButtonReturn, ButtonExit;

    private AbstractMachineState _lastState;
    /// <summary>
    /// Holds the state this screen last handed off to, so when that state comes back here the
    /// original predecessor is kept.
    /// </summary>
    private AbstractMachineState _interruptedBy;

    private void Awake()
    {
        ButtonReturn.onClick.AddListener(ReturnBack);
        ButtonExit.onClick.AddListener(Quit);
        ActiveObject.SetActive(false);
    }
    
    protected override void Back()
    {
        ReturnBack();
    }

    private void Quit()
    {
        Application.Quit();
    }

    private void ReturnBack()
    {
        // Returns by type, letting GameLogic resolve the registered instance.
        GameLogic.Instance.ChangeState(_lastState.GetType());
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);
        if (lastState != _interruptedBy)
            _lastState = lastState;
        ActiveObject.SetActive(true);
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);
        _interruptedBy = nextState;
        ActiveObject.SetActive(false);
    }
}
