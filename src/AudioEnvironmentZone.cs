/*
 * Tracks which players are inside this trigger area and drives one shared zone sound in
 * AudioEnvironmentZoneManager. The first player to enter starts the sound with a volume based on
 * their distance. The last player to leave stops it, whether they exit, go down, die, lose their
 * active collider, or this zone is disabled. Down and die listeners are added on entry and removed
 * when the player is removed. Each Update reports 1 minus the smallest clamped distance among
 * players inside, and the manager applies the loudest report in LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioEnvironmentZone : PoolSpawnedMonoBehaviour
{
    [Header("EditTime")]
    public AudioEnvironmentZoneManager.ZoneType ZoneType;
    
    [Header("Optional")]
    public AbstractShapeDistanceProvider ShapeDistanceProvider;

    public string CustomZoneID = string.Empty;

    [Header("RunTime")]
    public List<PlayerInterface> PlayersInsideList = new List<PlayerInterface>();

    /// <summary>
    /// ComparePlayerTags accepts only exact matches against these strings.
    /// </summary>
    private static string[] PlayerTags = new string[]
    { "Player 1", "Player 2", "Player 3", "Player 4" };

    /// <summary>
    /// Set on quit so that OnEachDisable skips player removal and the manager's StopPlaying call
    /// during shutdown.
    /// </summary>
    private bool _isApplicationQuitting;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
    }

    private void FixedUpdate()
    {
        if (Time.timeScale > 0f)
        {
            // Iterates backward because RemovePlayer removes by index.
            for (int i = PlayersInsideList.Count-1; i >= 0; i--)
            {
                var player = PlayersInsideList[i];
                // A player whose collider is gone or inactive is removed even though no exit
                // callback fires.
                var go = player.EntityRepresentationController.ColliderInstance;
                if (go == null || !go.gameObject.activeInHierarchy)
                {
                    RemovePlayer(i);
                }
            }
        }
    }

    private void RemovePlayer(PlayerInterface player)
    {
        int i = PlayersInsideList.IndexOf(player);
        // IndexOf returns -1 for an untracked player, and the index overload ignores -1, so
        // removing a player twice does nothing.
        RemovePlayer(i);
    }

    private void RemovePlayer(int index)
    {
        if (index != -1)
        {
            var player = PlayersInsideList[index];
            player.OnPlayerDown.RemoveListener(OnPlayerDownListener);
            player.OnPlayerDie.RemoveListener(OnPlayerDieListener);

            PlayersInsideList.RemoveAt(index);

            // Only the removal of the last player stops the zone sound.
            if (PlayersInsideList.Count == 0)
            {
                AudioEnvironmentZoneManager.Instance.StopPlaying(ZoneType, CustomZoneID);
            }
        }
    }

    private void OnPlayerDownListener(PlayerInterface player)
    {
        RemovePlayer(player);
    }

    private void OnPlayerDieListener(PlayerInterface player, DestroyPlayerEntityReasonType reason)
    {
        RemovePlayer(player);
    }

    public static bool ComparePlayerTags(string tag)
    {
        for (int n = 0; n < PlayerTags.Length; n++)
        {
            if (PlayerTags[n].Equals(tag))
            {
                return true;
            }
        }

        return false;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (ComparePlayerTags(collider.tag))
        {
            var player = collider.GetComponentInParent<PlayerInterface>();
            player.OnPlayerDown.AddListener(OnPlayerDownListener);
            player.OnPlayerDie.AddListener(OnPlayerDieListener);

            PlayersInsideList.Add(player);

            // Only the first player starts the sound, at volume 1 - distance; a distance of 0.25
            // gives 0.75.
            if (PlayersInsideList.Count == 1)
            {
                AudioEnvironmentZoneManager.Instance.StartPlaying(
                    ZoneType,
                    CustomZoneID,
                    1f - GetPlayerDistance(player)
                    );
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (ComparePlayerTags(collider.tag))
        {
            var player = collider.GetComponentInParent<PlayerInterface>();
            RemovePlayer(player);
        }
    }

    public float GetPlayerDistance(PlayerInterface p)
    {
        if (p != null)
        {
            if (ShapeDistanceProvider != null)
            {
                // Distance from the shape provider is clamped to 0..1. Without a provider the
                // distance is 0, which means full volume.
                return Mathf.Clamp01(ShapeDistanceProvider.GetDistanceTo(p.Position));
            }
        }
        else
        {
            // A null player prunes every null entry from the list.
            PlayersInsideList.RemoveAll(pi => pi == null);
        }

        return 0f;
    }

    private void Update()
    {
        if (PlayersInsideList.Count > 0)
        {
            // Despite its name, this tracks the smallest distance, so the closest player sets the
            // volume. Distances 0.6 and 0.2 report 0.8.
            var maxC = float.MaxValue;
            for (int i = 0; i < PlayersInsideList.Count; i++)
            {
                float c = GetPlayerDistance(PlayersInsideList[i]);
                if (c < maxC)
                {
                    maxC = c;
                }
            }
            AudioEnvironmentZoneManager.Instance.UpdateZoneMaxVolume(ZoneType, CustomZoneID, 1f - maxC);
        }
    }

    private void OnApplicationQuit()
    {
        _isApplicationQuitting = true;
    }

    protected override void OnEachDisable()
    {
        if (!_isApplicationQuitting)
        {
            if (PlayersInsideList.Count > 0)
            {
                for (int i = PlayersInsideList.Count - 1; i >= 0; i--)
                {
                    // Removing players one at a time means the last removal calls StopPlaying
                    // exactly once.
                    RemovePlayer(i);
                }
            }
        }
    }
}
