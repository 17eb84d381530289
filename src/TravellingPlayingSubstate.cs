/*
 * Holds the game during the portal transition itself: on start, time is frozen and input and the
 * custom cursor are disabled, and OnStateEnd restores them. When entered from
 * PreTravelPlayingSubstate, it waits out the portal screen fade in real time, then has that
 * substate restore the players' input, graphics and invulnerability. IsTravellingToOtherGalaxy is
 * reset on each start, and setting it to true through the setter raises
 * OnStart_IsTravellingToOtherGalaxy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

public class TravellingPlayingSubstate : BaseGameSubstate
{
    public bool IsTravellingToOtherGalaxy;

    public UnityEvent OnStart_IsTravellingToOtherGalaxy = new UnityEvent();

    public void SetIsTravellingToOtherGalaxy(bool value)
    {
        IsTravellingToOtherGalaxy = value;

        if (IsTravellingToOtherGalaxy)
        {
            OnStart_IsTravellingToOtherGalaxy.Invoke();
        }
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        // Don't preserve this
        IsTravellingToOtherGalaxy = false;

        base.OnStateStart(lastState);

        InputManager.IsEnabled = false;
        // The cursor manager may be absent, so it is checked before use here and in OnStateEnd.
        if (CustomCursorEffectsManager.Instance)
        {
            CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.None);
        }
        Time.timeScale = 0;

        // Turn on again on game screen
        if (lastState is PreTravelPlayingSubstate)
        {
            StartCoroutine("CRT");
        }
    }

    IEnumerator CRT()
    {
        // Wait screen fade
        yield return new WaitForSecondsRealtime(PortalTransitionManager.Instance.ScreenFadeTime);

        // The pre-travel substate instance is reached through the GameStatePlaying container that
        // holds it.
        PreTravelPlayingSubstate pt = (PreTravelPlayingSubstate)GameLogic.Instance.GetState<GameStatePlaying>().GetState(typeof(PreTravelPlayingSubstate));

        pt.RestoreGraphics();
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);

        if (CustomCursorEffectsManager.Instance)
        {
            CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.Gameplay);
        }
        Time.timeScale = 1;
        InputManager.IsEnabled = true;
    }

    public override void OnBack()
    {
        // No-op
    }
}
