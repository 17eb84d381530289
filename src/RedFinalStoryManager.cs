/*
 * Shows story dialogs around boss fights. On a return to normal play in a boss cell not yet
 * fought, it shows the enter-arena dialog indexed by the bosses killed so far. Each boss death
 * raises the count and shows the matching death dialog. If the game is not in the playing state at
 * that moment, the check waits for one state change.
 */
using System.Collections.Generic;
using UnityEngine;

public class RedFinalStoryManager : MonoBehaviour
{
    public int BossesDiedCount = 0;
    public string OnStartStoryTag = "DidSeeVoid";

    public List<StoryDialogTriggerData> BossEnterArenaList = new List<StoryDialogTriggerData>();
    public List<StoryDialogTriggerData> BossDeathTriggerList = new List<StoryDialogTriggerData>();

    /// <summary>
    /// Cells where a boss fight substate has begun; TryShowDialog skips these cells.
    /// </summary>
    HashSet<GalaxyHexCell> _triggeredBossCells = new HashSet<GalaxyHexCell>();
    /// <summary>
    /// Add returns false for a boss that is already subscribed, so each boss's death is counted
    /// once.
    /// </summary>
    HashSet<BossStateController> _bossListeners = new HashSet<BossStateController>();
    bool _isApplicationQuit = false;

    void Start()
    {
        GameLogic.Instance.GetState<GameStatePlaying>().OnSubstateChanged.AddListener(OnSubstateChangedListener);
        BossesDiedCount = 0;
    }

    void OnSubstateChangedListener(BaseGameSubstate arg1, BaseGameSubstate arg2)
    {
        if (arg2 is BossFightPlayingSubstate)
        {
            var centralSituation = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
            _triggeredBossCells.Add(centralSituation);
            return;
        }
        else if (!(arg2 is NormalPlayingSubstate))
            return;

        if (GameLogic.Instance.CurrentState is GameStatePlaying)
        {
            TryShowDialog();
            return;
        }

        // The handler removes itself whatever state is entered, so only that one change is
        // checked.
        GameLogic.Instance.OnStateChanged.AddListener(OnStateChangedListener); //Delay if necessary
    }

    void OnStateChangedListener(AbstractMachineState arg1, AbstractMachineState arg2)
    {
        if (arg2 is GameStatePlaying)
            TryShowDialog();
        GameLogic.Instance.OnStateChanged.RemoveListener(OnStateChangedListener);
    }

    void TryShowDialog()
    {
        // Stops once every enter-arena entry has been used, which also keeps the index below in
        // range.
        if (BossesDiedCount >= BossEnterArenaList.Count)
            return;

        var centralSituation = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
        if (centralSituation.ContentType != SituationGameplayContentType.Boss)
            return;
        if (_triggeredBossCells.Contains(centralSituation))
            return;

        var boss = centralSituation.CentralSituation.GetComponentInChildren<BossStateController>(true);
        if (boss != null && _bossListeners.Add(boss))
            boss.BossEnemyEntity.OnDied.AddListener(OnBossDiedListener);

        // Shows only while fought cells do not outnumber kills. With 1 kill and 1 fought cell, 0 <
        // 1 holds and entry 1 is shown; a second fought cell with 1 kill gives 1 < 1, which fails.
        if (_triggeredBossCells.Count - 1 < BossesDiedCount && BossEnterArenaList[BossesDiedCount] != null)
        {
            var data = BossEnterArenaList[BossesDiedCount].GetStoryDialogData;
            Debug.Log($"Showing dialog {data}", data);
            GameLogic.Instance.GetState<GameStateStoryDialog>().ShowDialog(data);
        }
    }

    void OnBossDiedListener(StatSystem.DestroyableStatEntity obj)
    {
        BossesDiedCount++;

        // The nth death uses entry n-1; deaths past the end of the list show nothing but still
        // count.
        if (BossesDiedCount > 0 && BossesDiedCount <= BossDeathTriggerList.Count && BossDeathTriggerList[BossesDiedCount-1] != null)
        {
            var data = BossDeathTriggerList[BossesDiedCount-1].GetStoryDialogData;
            Debug.Log($"Showing dialog {data}", data);
            GameLogic.Instance.GetState<GameStateStoryDialog>().ShowDialog(data, obj.transform.position);
        }
        obj.OnDied.RemoveListener(OnBossDiedListener);
    }

    void OnApplicationQuit()
    {
        _isApplicationQuit = true;
    }

    void OnDestroy()
    {
        // Both listeners are removed in case the one-shot state listener is still pending.
        if (!_isApplicationQuit)
        {
            GameLogic.Instance.GetState<GameStatePlaying>().OnSubstateChanged.RemoveListener(OnSubstateChangedListener);
            GameLogic.Instance.OnStateChanged.RemoveListener(OnStateChangedListener);
        }
    }
}
