/*
 * Shows Text through the name display manager while any player is inside this 2D trigger. Players
 * are tracked by ID, so the text is added when the first one enters and removed when the last one
 * leaves or dies, or when the component is disabled. Player death events come from the player
 * reference manager, subscribed in Start and released in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class SituationTriggerDisplayText : MonoBehaviour
{
    public string Text = "Test Text";
    /// <summary>
    /// Set on quit so that OnDisable does not call into the manager while the application shuts
    /// down.
    /// </summary>
    private bool _isQuitting = false;
    List<int> _playerIDInside = new List<int>();

    void Start()
    {
        if (PlayerReferenceManager.RawInstance != null)
        {
            PlayerReferenceManager.Instance.OnPlayerDied.AddListener(OnPlayerDied);
        }
    }

    void OnEnable()
    {
        _playerIDInside.Clear();
    }

    void OnApplicationQuit()
    {
        _isQuitting = true;
    }

    void OnDisable()
    {
        if (_isQuitting)
        {
            return;
        }

        _playerIDInside.Clear();
        SituationPlacerNameDisplayUIManager.Instance.RemoveText(Text);
    }

    void OnDestroy()
    {
        if (PlayerReferenceManager.RawInstance != null)
        {
            PlayerReferenceManager.Instance.OnPlayerDied.RemoveListener(OnPlayerDied);
        }
    }
    public void UpdateText(string text)
    {
        string previousText = Text;
        Text = text;
        // Swaps the displayed entry only while it is currently shown; otherwise the new text is
        // used on the next entry.
        if (_playerIDInside.Count > 0)
        {
            SituationPlacerNameDisplayUIManager.Instance.RemoveText(previousText);
            SituationPlacerNameDisplayUIManager.Instance.AddText(Text);
        }
    }

    void OnPlayerDied(PlayerData data)
    {
        RemovePlayer(data.PlayerID);
    }

    void AddPlayer(int playerID)
    {
        if (!_playerIDInside.Contains(playerID))
        {
            _playerIDInside.Add(playerID);
        }

        // A repeated enter by the same player with nobody else inside keeps Count at 1 and calls
        // AddText again, which ignores the existing key.
        if (_playerIDInside.Count == 1)
        {
            SituationPlacerNameDisplayUIManager.Instance.AddText(Text);
        }
    }

    void RemovePlayer(int playerID)
    {
        if (_playerIDInside.Contains(playerID))
        {
            _playerIDInside.Remove(playerID);
        }

        if (_playerIDInside.Count == 0)
        {
            SituationPlacerNameDisplayUIManager.Instance.RemoveText(Text);
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        PlayerInterface playerInterface = collider.GetComponentInParent<PlayerInterface>();
        if (playerInterface != null)
        {
            AddPlayer(playerInterface.PlayerID);
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        PlayerInterface playerInterface = collider.GetComponentInParent<PlayerInterface>();
        if (playerInterface != null)
        {
            RemovePlayer(playerInterface.PlayerID);
        }
    }
}
