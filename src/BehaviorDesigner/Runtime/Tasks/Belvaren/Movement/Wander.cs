/*
 * Movement task that keeps an agent roaming between random points. OnAwake records the start
 * position. OnStart picks a first target and sends it unless time is paused. OnUpdate always
 * returns Running: it re-sends the current target, and on arrival it picks a new one, or stops
 * when wandering is off. A target is either drawn from a circle around the start position or set
 * wanderDistance ahead along a varied facing. Up to five candidates are tried, with the start
 * position as the fallback.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using System;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement {
    [TaskDescription("Wander using the A* Pathfinding Project.")]
    [TaskCategory("Belvaren/Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=9")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WanderIcon.png")]
    public class Wander : BaseMovementTask {
        /// <summary>
        /// When false, every target is the starting position, and arrival stops the agent instead
        /// of choosing a new point.
        /// </summary>
        public bool DO_WANDER;


        [Tooltip("How far ahead of the current position to look ahead for a wander")]
        public SharedFloat wanderDistance = 20;

        [Tooltip("The amount that the agent rotates direction")]
        public SharedFloat WanderNewDirectionScale = 2;
        [Tooltip("The choice between using wander rate and wander offset angle")]
        public SharedBool UseWanderRate = true;

        [Tooltip("The wander angle offset from the current angle for the next point")]
        public SharedVector2 WanderAngleOffset = new Vector2(0, 90);

        [Tooltip("Is the wander restricted to an implicit circle around the starting position; if yes, wanderDistance is radius, wanderRate isn't used")]
        public bool RestrictWander = true;

        public SharedBool DoRotateToDirection = false;

        private Vector2 _currentTarget;
        /// <summary>
        /// Captured once in OnAwake, so the restriction circle and the fallback point stay fixed
        /// while the agent moves.
        /// </summary>
        private Vector2 _startingPosition;

        public override void OnAwake() {
            base.OnAwake();

            _startingPosition = MyInterface.Value.Position;
        }

        public override void OnDrawGizmos() {
            base.OnDrawGizmos();

            if (RestrictWander) {
                GizmoUtilities.DrawCircle(_startingPosition, wanderDistance.Value, Color.blue);
            }
        }

        public override void OnStart() {
            base.OnStart();

            _currentTarget = GetWanderTargetDestination();
            // With timeScale at 0 the target is chosen but not sent; OnUpdate sends it once time
            // resumes and the agent has not arrived.
            if (Time.timeScale > 0) {
                SetDestination(_currentTarget);
            }
        }

        public override TaskStatus OnUpdate() {
            // While paused the task neither steers nor finishes.
            if (Time.timeScale <= 0)
                return TaskStatus.Running;

            if (HasArrived()) {
                if (DO_WANDER) {
                    _currentTarget = GetWanderTargetDestination();
                    SetDestination(_currentTarget);
                    if (DoRotateToDirection.Value) {
                        var diff = _currentTarget - (Vector2)MyInterface.Value.Position;
                        // A zero difference has no direction to normalize, so rotation is skipped
                        // when the agent already stands on the target.
                        if (diff != Vector2.zero) {
                            _movementBase.SetLookRotation(diff.normalized,false);
                        }
                    
                    }
                } else {
                    Stop();
                }
            } else {
                SetDestination(_currentTarget);
                if (DoRotateToDirection.Value) {
                    var diff = _currentTarget - (Vector2)MyInterface.Value.Position;
                    if (diff != Vector2.zero) {
                        _movementBase.SetLookRotation(diff.normalized, false);
                    }

                }
            }
            return TaskStatus.Running;
        }

        public override void OnEnd() {
            base.OnEnd();

            _movementBase.Stop();
        }

        /// <summary>
        /// Builds Vector2 points, and the implicit conversion to Vector3 sets z to 0.
        /// </summary>
        private Vector3 GetWanderTargetDestination() {
            if (!DO_WANDER) {
                return _startingPosition;
            }
            // Returns the first of at most five random candidates that SeesPoint accepts.
            for (int i = 0; i < 5; i++) {
                Vector2 dest;

                if (RestrictWander) {// use circle around starting position
                    // Uniform point in a disc; with wanderDistance 20 it lies up to 20 units from
                    // the start.
                    dest = (UnityEngine.Random.insideUnitCircle * wanderDistance.Value) + _startingPosition;
                } else {// use current position

                    // With wander rate on, a random vector of length up to WanderNewDirectionScale
                    // is added to the facing. Otherwise the facing angle turns left or right with
                    // equal odds by a random angle in the x..y range, 0..90 by default.
                    Vector3 dir = UseWanderRate.Value ? MyInterface.Value.Facing + (Vector3)UnityEngine.Random.insideUnitCircle * WanderNewDirectionScale.Value : (Vector3)Vector2Extension.AngleDegreesToNormalizedVector2(Vector2Extension.ToAngleDegrees(MyInterface.Value.Facing) + (UnityEngine.Random.value < 0.5f ? -1 : 1) * UnityEngine.Random.Range(WanderAngleOffset.Value.x, WanderAngleOffset.Value.y));

                    // dir is normalized, so the candidate lies exactly wanderDistance away, or at
                    // the current position if dir is zero.
                    dest = MyInterface.Value.Position + dir.normalized * wanderDistance.Value;
                }
                if (SeesPoint(dest)) {
                    return dest;
                }
            }
            return _startingPosition;
        }


        /// <summary>
        /// Restores four defaults; RestrictWander, DO_WANDER and DoRotateToDirection keep their
        /// values.
        /// </summary>
        public override void OnReset() {
            wanderDistance = 20;
            WanderNewDirectionScale = 2;
            UseWanderRate = true;
            WanderAngleOffset = new Vector2(0, 90);
        }
    }
}
