/*
 * Provides the shared lifecycle for substates held by a substate container. On start it shows
 * ActiveObject and, one frame later, moves UI selection to a chosen Selectable or to the top of a
 * navigation group; on end it hides ActiveObject again. Initialize must run before use, since it
 * wires the global container and gathers every CommonUIPartData in the children. Subclasses supply
 * OnBack and may queue more deferred work in _afterFrameActions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class BaseGameSubstate : AbstractMachineState
{
    [Header("Base Game Substate Properties")]
    public bool DoSelectOnStart;
    public Selectable SelectOnStart;
    public UINavigationGroup MainNavigationGroup;
    public GameObject ActiveObject;
    [HideInInspector]
    public CommonUIPartData[] AbstractUIData = new CommonUIPartData[0];

    /// <summary>
    /// Actions queued here run once, in order, on the frame after a state start, and then the list
    /// is emptied. A subclass can still add to it after calling base.OnStateStart in the same
    /// frame.
    /// </summary>
    protected List<System.Action> _afterFrameActions = new List<System.Action>();

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, so ActiveObject
    /// defaults to this object.
    /// </summary>
    void Reset()
    {
        ActiveObject = gameObject;
    }

    public virtual void Initialize(AbstractGameStateSubstates container, AbstractStateContainer globalContainer)
    {
        Initialize(globalContainer);
        // Passing true includes inactive children, so UI parts under a still-hidden ActiveObject
        // are found too.
        AbstractUIData = GetComponentsInChildren<CommonUIPartData>(true);
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);
        if (ActiveObject)
        {
            ActiveObject.SetActive(true);
        }

        // Can only invoke this at next frame so that StateMenuStart's script execution order from Awake() does not interfere
        _afterFrameActions.Add(SelectStartSelected);
        // The coroutine is hosted by GameLogic, so it runs whether or not this component's own
        // object is active.
        GameLogic.Instance.StartCoroutine(AfterFrame());
    }

    private IEnumerator AfterFrame()
    {
        yield return null;
        for (int i = 0; i < _afterFrameActions.Count; i++)
        {
            _afterFrameActions[i]();
        }
        _afterFrameActions.Clear();
    }

    public void SelectStartSelected()
    {
        // A set SelectOnStart wins over the navigation group's UpMost. If neither is set, or
        // DoSelectOnStart is false, the current selection is left as it is.
        if (DoSelectOnStart)
        {
            if (SelectOnStart != null)
            {
                EventSystem.current.SetSelectedGameObject(SelectOnStart.gameObject);
                SelectOnStart.OnSelect(null);
                SelectOnStart.Select();
            }
            else if (MainNavigationGroup && MainNavigationGroup.UpMost)
            {
                EventSystem.current.SetSelectedGameObject(MainNavigationGroup.UpMost.gameObject);
                MainNavigationGroup.UpMost.OnSelect(null);
                MainNavigationGroup.UpMost.Select();
            }
        }
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);

        if (ActiveObject)
        {
            ActiveObject.SetActive(false);
        }
    }

    public abstract void OnBack();
}
