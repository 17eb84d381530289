using System;
using UnityEngine;

[Serializable]
public class SharedPlayerKillManager {
    #region Events
    public SafeEvent<int, int> OnCurrentKillCountChanged = new SafeEvent<int, int>();
    #endregion

    #region Serialized Fields
    /// <summary>
    /// The total number of kills for the player
    /// </summary>
    [SerializeField] private int _currentKillCount;
    #endregion

    #region Properties
    public int CurrentKillCount {
        get {
            return _currentKillCount;
        }
        set {
            var futureKillCount = value;
            if (futureKillCount != _currentKillCount) {
                var oldKillCount = _currentKillCount;
                _currentKillCount = futureKillCount;
                OnCurrentKillCountChanged.Invoke(oldKillCount, _currentKillCount);
            }
        }
    }

    #endregion

    #region LOGIC
    public void Load() {
        int save;
        // A missing save counts as zero.
        if (!SaveLoadManager.Load<int>("SHARED_KILL_MANAGER_KEY", out save, false)) {
            save = 0;
        }
        CurrentKillCount = save;
        // Raised explicitly so listeners always get (0, count), even when the setter raised
        // nothing because the value was unchanged.
        OnCurrentKillCountChanged.Invoke(0, this.CurrentKillCount);

        // Let this be called when an entity is killed
        EntityDamageReceiver.OnAnyEntityKilled.AddListener(OnAnyEntityKilledListener);
    }

    private void OnAnyEntityKilledListener(IDamageCarrier carrier, IDamageReceiver receiver) {
        // If it's an enemy that was killed, increase the global kill counter
        if (receiver.Owner is EnemyInterface) {
            // Goes through the setter, so each enemy kill raises OnCurrentKillCountChanged.
            CurrentKillCount++;
        }
    }

    public void Save() {
        SaveLoadManager.Save("SHARED_KILL_MANAGER_KEY", CurrentKillCount);
    }
    #endregion
}
