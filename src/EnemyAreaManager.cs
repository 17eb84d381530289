/*
 * Forwards area enter and leave events to the enemy's behavior tree, but only for the collider
 * whose attached rigidbody is this enemy's own movement rigidbody. OnEnable subscribes to each
 * listed Area according to its monitor type and finds the EnemyInterface among the parents.
 * OnDisable removes the same listeners using the same type tests, so editing MonitoredAreas while
 * enabled can leave listeners attached.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyAreaManager : MonoBehaviour
{
    #region Events

    private const string AREA_ENTER_EVENT = "AreaEnter";
    private const string AREA_EXIT_EVENT = "AreaExit";

    #endregion Events

    #region Definitions

    public enum AreaMonitorType
    {
        Enter,
        Exit,
        Both
    }

    [System.Serializable]
    public struct AreaMonitorData
    {
        public Area Area;
        public AreaMonitorType Type;
    }

    #endregion Definitions

    private EnemyInterface _myEnemyInterface;

    public List<AreaMonitorData> MonitoredAreas = new List<AreaMonitorData>();

    private void OnEnable()
    {
        for (int i = 0; i < MonitoredAreas.Count; i++)
        {
            // Exit skips only the enter subscription, and Enter skips only the leave one, so Both
            // passes both tests and subscribes to enter and leave.
            if (MonitoredAreas[i].Type != AreaMonitorType.Exit)
                MonitoredAreas[i].Area.OnAreaEnter.AddListener(OnAreaEnterListener);
            if (MonitoredAreas[i].Type != AreaMonitorType.Enter)
                MonitoredAreas[i].Area.OnAreaLeave.AddListener(OnAreaExitListener);
        }

        // The listeners compare against this interface's movement rigidbody, so an EnemyInterface
        // must exist among this object's parents.
        _myEnemyInterface = GetComponentInParent<EnemyInterface>();
    }

    private void OnAreaEnterListener(Area area, Collider2D collider)
    {
        // Other bodies passing through the area are ignored; only a collider attached to this
        // enemy's rigidbody raises the event.
        if (collider.attachedRigidbody == _myEnemyInterface.MovementBase.Rigidbody)
            _myEnemyInterface.BehaviorTree.SendEvent(AREA_ENTER_EVENT);
    }

    private void OnAreaExitListener(Area area, Collider2D collider)
    {
        if (collider.attachedRigidbody == _myEnemyInterface.MovementBase.Rigidbody)
            _myEnemyInterface.BehaviorTree.SendEvent(AREA_EXIT_EVENT);
    }

    private void OnDisable()
    {
        for (int i = 0; i < MonitoredAreas.Count; i++)
        {
            if (MonitoredAreas[i].Type != AreaMonitorType.Exit)
                MonitoredAreas[i].Area.OnAreaEnter.RemoveListener(OnAreaEnterListener);
            if (MonitoredAreas[i].Type != AreaMonitorType.Enter)
                MonitoredAreas[i].Area.OnAreaLeave.RemoveListener(OnAreaExitListener);
        }
    }
}
