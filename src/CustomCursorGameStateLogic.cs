/*
 * Drives CustomCursorEffectsManager from game state and player events. On each state change it
 * picks the true cursor mode and whether cursor effects are on. Spawn, downed and revive events
 * for the keyboard player switch the gameplay cursor on or off. LateUpdate adds a temporary UI
 * cursor: outside loading and playing, while the true mode is None, moving the mouse sets the
 * auxiliary mode to UI until the mouse has stayed still for AuxilliaryCursorActiveTime real
 * seconds.
 */
using UnityEngine;
using Belvaren.Data.GameplaySettings;

public class CustomCursorGameStateLogic : MonoBehaviour
{
    private Vector3 _lastFrameCursorPosition;
    public bool HideCursorIfKBMPlayerDown = true;

	// Use this for initialization
	void Start ()
	{
	    GameLogic.Instance.OnStateChanged.AddListener(OnStateChangedListener);
        // Applies the current state at once, with a null old state, so the cursor is set before
        // the first change event.
        OnStateChangedListener(null, GameLogic.Instance.CurrentState);
		_lastFrameCursorPosition = Input.mousePosition;
        PlayerReferenceManager.Instance.OnPlayerEntitySpawned.AddListener(OnPlayerEntitySpawnedListener);

	    if (HideCursorIfKBMPlayerDown)
	    {
	        // These listeners are registered only if the flag is set at Start; changing it later
	        // neither adds nor removes them.
	        PlayerReferenceManager.Instance.OnPlayerDowned.AddListener(OnPlayerDownedListener);
	        PlayerReferenceManager.Instance.OnPlayerEntityRevived.AddListener(OnPlayerRevivedListener);
	    }
	}

    private void OnPlayerEntitySpawnedListener(PlayerData obj)
    {
        if (InputManager.HasKeyboardPlayer && obj.PlayerID == InputManager.KeyboardPlayerNumber)
        {
            CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.Gameplay);
        }
    }

    private void OnPlayerDownedListener(PlayerData pd)
    {
        // Hides the cursor only while at least one player is still alive and the mouse cursor is
        // not forced.
        if (InputManager.HasKeyboardPlayer && InputManager.KeyboardPlayerNumber == pd.PlayerID &&
            PlayerReferenceManager.Instance.AlivePlayerCount >= 1 && !GameplaySettings.Instance.ForceMouseCursorWithNoKeyboardPlayers)
        {
            CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.None);
        }
    }

    private void OnPlayerRevivedListener(System.Collections.Generic.List<PlayerData> revivingPlayer, PlayerData revivedPlayer)
    {
        if (InputManager.HasKeyboardPlayer && revivedPlayer.PlayerID == InputManager.KeyboardPlayerNumber)
        {
            CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.Gameplay);
        }
    }

    private void OnStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
        // Loading and cinematic states turn effects off and hide the cursor.
        if (newState is GameStateLoading || newState is GameStateCinematic)
        {
            CustomCursorEffectsManager.Instance.UseCursorEffects = false;
            CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.None);
        }
        else if (newState is GameStatePlaying || newState is GameStateLobby || newState is GameStateDialog)
        {
            CustomCursorEffectsManager.Instance.UseCursorEffects = false;

            
            // With no keyboard player, the cursor is hidden unless the gameplay setting forces it.
            if (!InputManager.HasKeyboardPlayer && !GameplaySettings.Instance.ForceMouseCursorWithNoKeyboardPlayers)
            {
                CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.None);
            }
            else if (HideCursorIfKBMPlayerDown)
            {
                // In the lobby the gameplay cursor always shows. In playing and dialog states it
                // shows only while the keyboard player's state is Dead or the cursor is forced,
                // and it is hidden otherwise.
                if (newState is GameStateLobby)
                {
                    CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.Gameplay);
                }
                else if (PlayerReferenceManager.Instance.GetPlayer(InputManager.KeyboardPlayerNumber).SessionData.State == PlayerData.PlayerState.Dead || GameplaySettings.Instance.ForceMouseCursorWithNoKeyboardPlayers)
                {
                    CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.Gameplay);
                }
                else
                {
                    CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.None);
                }
            }
            else
            {
                CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.Gameplay);
            }
        }
        else if (newState is GameStateSplashScreen)
        {
            CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.None);
        }
        else
        {
            // Any other state turns effects on and is cast to GameState to read
            // OnlyPlayerUIInputAllowed.
            CustomCursorEffectsManager.Instance.UseCursorEffects = true;

            GameState gs = (newState as GameState);
            // The UI cursor shows unless the state allows only player UI input and there is
            // neither a keyboard player nor a forced cursor.
            if (!gs.OnlyPlayerUIInputAllowed || InputManager.HasKeyboardPlayer || GameplaySettings.Instance.ForceMouseCursorWithNoKeyboardPlayers)
            {
                CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.UI);
            }
            else
            {
                CustomCursorEffectsManager.Instance.SetCursorMode(CustomCursorEffectsManager.CursorMode.None);
            }
            
        }
    }

    public float AuxilliaryCursorActiveTime = 3;
    /// <summary>
    /// -1 means no auxiliary timer is running.
    /// </summary>
    private float _lastTimeCursorMoved = -1;
    
	// Update is called once per frame
	void LateUpdate () {
	    // Only movement since the previous frame counts, and each movement restarts the timer.
	    if (!(GameLogic.Instance.CurrentState is GameStateLoading) &&
	        !(GameLogic.Instance.CurrentState is GameStatePlaying) &&
            CustomCursorEffectsManager.Instance.TrueCursorMode == CustomCursorEffectsManager.CursorMode.None &&
	        Input.mousePosition != _lastFrameCursorPosition)
	    {
	        CustomCursorEffectsManager.Instance.SetAuxilliaryCursorMode(CustomCursorEffectsManager.CursorMode.UI);
	        _lastTimeCursorMoved = Time.realtimeSinceStartup;
	    }
        // Real time ignores timeScale. Example: with 3 seconds and the last movement at 10.0, the
        // auxiliary mode returns to None on the first frame at or after 13.0, and the timer clears
        // to -1.
        if (_lastTimeCursorMoved > 0 && Time.realtimeSinceStartup - _lastTimeCursorMoved >= AuxilliaryCursorActiveTime)
	    {
	        CustomCursorEffectsManager.Instance.SetAuxilliaryCursorMode(CustomCursorEffectsManager.CursorMode.None);
            _lastTimeCursorMoved = -1;
        }
		// Recorded every frame, so the movement test compares consecutive frames.
		_lastFrameCursorPosition = Input.mousePosition;
	}
}
