/*
 * Keeps a skip count that is saved and loaded under a fixed key. Setting CurrentSkipCount raises
 * OnSkipCountChanged with the old and new values only when the value changes.
 */
using System;
using UnityEngine;

[Serializable]
public class SharedPlayerProgressManager {
    #region Events
    public SafeEvent<int, int> OnSkipCountChanged = new SafeEvent<int, int>();
    #endregion

    #region Serialized Fields
    [SerializeField] private int _currentSkipCount;
    #endregion

    #region Properties
    public int CurrentSkipCount {
        get {
            return _currentSkipCount;
        }
        set {
            var futureSkipCount = value;
            if (futureSkipCount != _currentSkipCount) {
                var oldSkipCount = _currentSkipCount;
                _currentSkipCount = futureSkipCount;
                OnSkipCountChanged.Invoke(oldSkipCount, _currentSkipCount);
            }
        }
    }

    #endregion

    #region LOGIC
    public void Load() {
        int save;
        // A failed or missing load starts the count at 0.
        if (!SaveLoadManager.Load<int>("SHARED_PROGRESS_MANAGER_KEY", out save, false)) {
            save = 0;
        }
        CurrentSkipCount = save;
        // Raised again with 0 as the old value, so listeners receive the loaded count even when it
        // equals the current value.
        OnSkipCountChanged.Invoke(0, this.CurrentSkipCount);
    }

    /// <summary>
    /// Adds one skip for each killed entity whose owner is an enemy.
    /// </summary>
    private void OnAnyEntityKilledListener(IDamageCarrier carrier, IDamageReceiver receiver) {
        // If it's an enemy that was killed, increase the skip counter
        if (receiver.Owner is EnemyInterface) {
            CurrentSkipCount++;
        }
    }

    public void Save() {
        SaveLoadManager.Save("SHARED_PROGRESS_MANAGER_KEY", CurrentSkipCount);
    }
    #endregion
}
