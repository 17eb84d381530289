/*
 * Each frame, while the game is not paused and at least one player is active, waits until no
 * player is alive and then picks a player to revive. It keeps driving that player's revival
 * interaction until the player is alive again. IsReviving and _currentPlayer carry that choice
 * between frames, and _pri holds the revival component found under the chosen player's interface.
 */
using UnityEngine;

public class AutoReviveLevelManager : MonoBehaviour
{
    public bool IsReviving = false;
    private PlayerRevivalInteractable _pri = null;
    private int _currentPlayer = -1;

    private void Update()
    {
        if (Time.timeScale > 0)
        {
            if (PlayerReferenceManager.Instance.ActivePlayerCount > 0)
            {
                if (!IsReviving)
                {
                    if (PlayerReferenceManager.Instance.AlivePlayerCount == 0)
                    {
                        IsReviving = true;
                        _currentPlayer = -1;
                        // The lambda overwrites _currentPlayer for each active player, so the last
                        // one visited is kept; it stays -1 if there are none.
                        PlayerReferenceManager.Instance.ForeachActivePlayerInterface(pi =>
                        {
                            _currentPlayer = pi.PlayerID;
                        });

                        if (_currentPlayer < 0)
                        {
                            Debug.LogError("AutoReviveLevelManager cannot access any player interface!", this);
                        }
                        else
                        {
                            var ps = PlayerReferenceManager.Instance.GetPlayer(_currentPlayer).SessionData;
                            // Passing true lets the search include inactive children.
                            _pri = ps.Interface.GetComponentInChildren<PlayerRevivalInteractable>(true);
                        }
                    }
                }
                else
                {
                    // While reviving, the chosen player's state is read every frame, and reviving
                    // ends only once that player is Alive.
                    if (_currentPlayer != -1)
                    {
                        var ps = PlayerReferenceManager.Instance.GetPlayer(_currentPlayer).SessionData;
                        if (ps.State == PlayerData.PlayerState.Alive)
                        {
                            IsReviving = false;
                        }
                        else
                        {
                            // Called every frame the player is still not alive, so the interaction
                            // advances continuously rather than once.
                            _pri.OnInteractContinuous(null);
                        }
                    }
                }
            }
        }
    }
}
