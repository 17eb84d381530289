/*
 * Rotation target that leads a moving target by aiming at where it will be after a look-ahead
 * time. When no target is set, it aims at the fixed look position instead.
 */
using BehaviorDesigner.Runtime.Tasks.Belvaren;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskCategory("Belvaren/Movement")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}RotateTowardsIcon.png")]
    public class AimAhead : RotateTowards
    {
        public float LookAheadTime = 0.5f;
        public bool UseDistanceDependingTime = true;
        public SharedFloat BaseDistance;

        private Vector3 _lookVector;

        protected override Vector2 Target()
        {
            // if the turret has a target then ignore the look position
            if (target.Value != null)
            {
                Vector3 targetPosition = target.Value.Position;
                Vector3 myPosition = MyInterface.Value.Position;

                Vector3 lookVector = targetPosition - myPosition;
                if (target.Value.MovementBase != null)
                {
                    float lookAheadTime = LookAheadTime;
                    if (UseDistanceDependingTime)
                        lookAheadTime *= lookVector.magnitude / BaseDistance.Value;

                    // Shifts the aim point by velocity times lead time, so a target moving at
                    // (2,0) with 1 s of lead is aimed 2 units ahead.
                    lookVector += target.Value.MovementBase.Velocity() * lookAheadTime;
                }

                _lookVector = lookVector;

                return _lookVector;
            }
            return targetLookPosition.Value - (Vector2)MyInterface.Value.Position;
        }
    }
}
