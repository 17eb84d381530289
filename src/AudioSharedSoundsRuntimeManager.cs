/*
 * Plays shared controller sounds when a player reconnects or disconnects. It subscribes to those
 * player events only once the game is playing, either already at Start or after a transition out
 * of loading into playing.
 */
using UnityEngine;

public class AudioSharedSoundsRuntimeManager : MonoBehaviour
{
    private void Start()
    {
        if (GameLogic.Instance.CurrentState is GameStatePlaying)
        {
            SetSubscription();
        }

        GameLogic.Instance.OnStateChanged.AddListener(OnStateChanged);
    }

    private void OnStateChanged(AbstractMachineState oldState, AbstractMachineState newState)
    {
        if (GameStateLoading.CameFromOrIsLoading(oldState) && newState is GameStatePlaying)
        {
            SetSubscription();
        }
    }

    private void SetSubscription()
    {
        // Both player events map to fixed clips from the shared UI audio data, and the PlayerData
        // argument is not used.
        PlayerReferenceManager.Instance.OnPlayerReconnect.AddListener(OnPlayerConnect);
        PlayerReferenceManager.Instance.OnPlayerDisconnect.AddListener(OnPlayerDisconnect);
    }

    private void OnPlayerConnect(PlayerData data)
    {
        AudioUIDataManager.Instance.ControllerRegisteredPlayData.PlayClip();
    }

    private void OnPlayerDisconnect(PlayerData data)
    {
        AudioUIDataManager.Instance.ControllerDisconnectPlayData.PlayClip();
    }
}
