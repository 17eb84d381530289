/*
 * Shared base for movement tasks that forwards movement calls to the agent's MovementBase, which
 * OnAwake caches from MyInterface. For agents with an entity interface, OnStart caps the movement
 * speed scale with MovementSpeedRestrictionFactor and OnEnd puts it back to 1. SetDestination also
 * honours the shared PreventFurtherMovement flag.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.Belvaren;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    public class BaseMovementTask : BaseActionTask, IMovement
    {
        protected MovementBase _movementBase;
        [Tooltip("Restrict the movement speed for the current task")] [Range(0f, 1f)]
        public float MovementSpeedRestrictionFactor = 1f;
        public SharedBool PreventFurtherMovement = false;

        public override void OnAwake()
        {
            base.OnAwake();

            // When no interface is set at awake, _movementBase stays null; Circle and Circle2
            // check for this before moving.
            if (MyInterface.Value != null)
                _movementBase = MyInterface.Value.MovementBase;
        }

        protected bool SeesPoint(Vector2 point)
        {
            return PathfindingGridManager.Instance.SeesPoint(MyInterface.Value.Position, point, 0.5f);
        }

        public override void OnStart()
        {
            base.OnStart();
            if (MyInterface.Value.AsEntityInterface != null)
            {
                // Clamp01 keeps the scale within 0..1, so a factor of 1.5 acts as 1 and -0.2 acts
                // as 0.
                _movementBase.MaxInternalSpeedScale = Mathf.Clamp01(MovementSpeedRestrictionFactor);
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();
            if (MyInterface.Value.AsEntityInterface != null)
            {
                // Restores full speed so the cap does not outlive the task that set it.
                _movementBase.MaxInternalSpeedScale = 1f;
            }
        }

        public bool HasArrived() { return _movementBase.HasArrived(); }
        public bool HasPath() { return _movementBase.HasPath(); }
        public bool SetDestination(Vector3 destination)
        {
            // A blocked request stops the agent but still returns true, so callers see it as
            // accepted.
            if (PreventFurtherMovement != null && PreventFurtherMovement.Value)
            {
                Stop();
                return true;
            }
            return _movementBase.SetDestination(destination);
        }
        public void Stop() { _movementBase.Stop(); }
        public void UpdateRotation(bool update) { _movementBase.UpdateRotation(update); }
        public Vector3 Velocity() { return _movementBase.Velocity(); }

        public bool StartTween(int index) { return _movementBase.StartTween(index); }
        public bool StopTween(int index) { return _movementBase.StopTween(index); }
        public bool IsTweenRunning(int index) { return _movementBase.IsTweenRunning(index); }
    }
}
