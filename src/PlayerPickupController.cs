/*
 * Scales the pickup trigger's radius by the owner's PickupRadius stat, on setup and on every later
 * change. Cache must run before OnSetup.
 */
using UnityEngine;
using StatSystem;


public class PlayerPickupController : MonoBehaviour, IInterfaceInitializable {
    DestroyableStatEntity _entity;

    public CircleCollider2D PickupTrigger;
    public float DefaultRadius = 3f;
    public void Cache( TargetInterface ownerInterface ) {
        _entity = ownerInterface.AsEntityInterface.DestroyableStatEntity;
    }

    public void OnReset() {

    }

    /// <summary>
    /// The radius is DefaultRadius times the stat value, so the default 3 and a value of 1.5 give
    /// 4.5.
    /// </summary>
    void OnPickupRadiusChangedListener( NonConsumableStat stat, float oldValue, float newValue ) {
        float newRadius = DefaultRadius * newValue;
        if ( newRadius != PickupTrigger.radius ) {
            PickupTrigger.radius = newRadius;
        }
    }

    public void OnSetup() {
        NonConsumableStat stat = _entity.GetStatOfType( StatType.PickupRadius );
        if ( stat != null ) {
            OnPickupRadiusChangedListener( stat, stat.FinalValue, stat.FinalValue );
            stat.OnFinalValueChanged.AddListener( OnPickupRadiusChangedListener );
        }
        else {
            // Without the stat, the trigger keeps its authored radius.
            Debug.LogError( "Player does not have PickupRadius stat!" );
        }
    }

    public void OnStart() {

    }

    public void OnStop() {

    }
}
