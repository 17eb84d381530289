/*
 * Plays a cinematic that can be set to lead into the all-players-dead state, or goes there
 * directly when no cinematic is set.
 */
using UnityEngine;

public class PlayCinematicEffect : MonoBehaviour
{
    public CinematicData Cinematic;
    public bool GoToAllPlayersDead;

    public void Trigger()
    {
        var allPlayersDeadState = GoToAllPlayersDead ? GameLogic.Instance.GetState<GameStateAllPlayersDead>() : null;

        if (Cinematic != null)
        {
            if (allPlayersDeadState != null)
            {
                allPlayersDeadState.SkipAnimationTime = true;
            }

            var cinematicState = GameLogic.Instance.GetState<GameStateCinematic>();
            // Assigned even when null, which clears any override left over from an earlier call.
            cinematicState.OverrideNextGameState = allPlayersDeadState;
            cinematicState.CallbackBeforeStateExit = null;

            Cinematic.Play();
        }
        else if (allPlayersDeadState != null)
        {
            GameLogic.Instance.GetState<GameStateLoading>().OnAllPlayersDied(true);
        }
    }
}
