/*
 * Draws an aiming line from the muzzle along its right axis. The line ends at the first
 * non-trigger collider within the pool prefab's projected travel distance, or at that full
 * distance. It is hidden while the weapon reloads. Setup shows the line, subscribes to state
 * changes and replays the current state, and Unsetup hides it and unsubscribes.
 */
using System;
using UnityEngine;

public class ComponentWeaponSystemMuzzleLine : ComponentWeaponSystemMuzzleBase
{
    public LineRenderer Line;

    Transform _transform;
    Boolean _isLineShown;
    LayerMask _mask;

    ComponentWeaponSystem _ws;
    Single _distance;
    public override void Setup(ComponentWeaponSystem ws)
    {
        base.Setup(ws);
        _ws = ws;
        _transform = transform;
        Line.SetPosition(0, Vector3.zero);
        Line.SetPosition(1, Vector3.zero);
        ws.OnStateChanged.AddListener(WeaponSystemStateChangeListener);
        _isLineShown = true;
        Line.gameObject.SetActive(true);
        // Clipping is passed as the old state, so only the "entering Reloading" branch can act,
        // and the line hides at once if the weapon is already reloading.
        WeaponSystemStateChangeListener(ComponentWeaponSystem.WeaponSystemState.Clipping, ws.CurrentSystemState);
    }

    void FixedUpdate()
    {
        if (_isLineShown)
        {
            // Mask and distance are reread every step, so a pool or prefab swap takes effect on
            // the next step.
            _mask = _ws.Pool.Prefab.Data.CollisionMask;
            _distance = _ws.Pool.Prefab.ProjectedBulletTravelDistance;
            bool b = Physics2D.queriesHitTriggers;
            // Trigger hits are switched off only for this raycast and the previous global setting
            // is restored afterwards.
            Physics2D.queriesHitTriggers = false;
            RaycastHit2D raycastHit2 = Physics2D.Raycast(_transform.position, _transform.right, _distance, _mask);
            Physics2D.queriesHitTriggers = b;
            if (raycastHit2.collider != null)
            {
                // Point 1 lies along local x at the hit distance. For example, a hit 3.2 units
                // away gives (3.2, 0).
                Line.SetPosition(1, Vector2.right * raycastHit2.distance);
            }
            else
            {
                Line.SetPosition(1, Vector2.right * _distance);
            }

        }
    }

    void WeaponSystemStateChangeListener(ComponentWeaponSystem.WeaponSystemState arg1, ComponentWeaponSystem.WeaponSystemState arg2)
    {
        if (arg2 == ComponentWeaponSystem.WeaponSystemState.Reloading)
        {
            _isLineShown = false;
            Line.gameObject.SetActive(false);
        }

        // Leaving Reloading shows the line again, and the next FixedUpdate re-measures it.
        if (arg1 == ComponentWeaponSystem.WeaponSystemState.Reloading)
        {
            _isLineShown = true;
            Line.gameObject.SetActive(true);
        }
    }

    public override void Unsetup(ComponentWeaponSystem ws)
    {
        base.Unsetup(ws);
        _isLineShown = false;
        Line.gameObject.SetActive(false);
        ws.OnStateChanged.RemoveListener(WeaponSystemStateChangeListener);
    }
}
