/*
 * Moves the agent at once to a free spot a fixed distance from a target when the task starts, with
 * effects at the departure and arrival points. It tries up to MAX_CHECKS random directions, and
 * the first spot with no OverlapMask collider inside OverlapRadius is used. If every try is
 * blocked or no target is set, the agent stays where it is. OnUpdate reports Success on the first
 * tick.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Utilities;
using SharedInt = BehaviorDesigner.Runtime.SharedInt;
using SharedFloat = BehaviorDesigner.Runtime.SharedFloat;
using SharedBool = BehaviorDesigner.Runtime.SharedBool;
using SharedGameObject = BehaviorDesigner.Runtime.SharedGameObject;
using SharedGameObjectList = BehaviorDesigner.Runtime.SharedGameObjectList;
using SharedVector2 = BehaviorDesigner.Runtime.SharedVector2;
using SharedVector3 = BehaviorDesigner.Runtime.SharedVector3;
using SharedRotation = BehaviorDesigner.Runtime.SharedRotation;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Movement
{
    [TaskDescription("Dash at the current target position")]
    [TaskCategory("Belvaren/Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class TeleportNear : BaseMovementTask
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedTargetInterface target;

        public Transform BlinkFromEffect;
        public Transform BlinkToEffect;

        public LayerMask OverlapMask;
        public float Distance=5;
        public float OverlapRadius=1.5f;
        private const int MAX_CHECKS = 5;

        public override void OnStart()
        {
            base.OnStart();
            if (target.Value != null)
            {
                Vector2 pos=target.Value.Position;
                for (int i = 0; i < MAX_CHECKS; i++)
                {
                    // Normalizing the random vector puts the candidate on the circle of radius
                    // Distance instead of inside it, so with Distance 5 the agent lands exactly 5
                    // units from the target.
                    pos = (Vector2)target.Value.Position + UnityEngine.Random.insideUnitCircle.normalized*Distance;
                    if (Physics2D.OverlapCircle(pos, OverlapRadius, OverlapMask) == null)
                    {
                        // The departure effect is spawned before the move so it appears at the old
                        // position; the arrival effect, spawned after, appears at the new one.
                        Pool.Instance.Spawn(BlinkFromEffect, MyInterface.Value.Position,
                            MyInterface.Value.ObjectTransform.rotation, null);
                        MyInterface.Value.Position = pos;
                        Pool.Instance.Spawn(BlinkToEffect, MyInterface.Value.Position,
                            MyInterface.Value.ObjectTransform.rotation, null);

                        DebugUtilities.DrawCircle(pos, OverlapRadius, Color.red, 3);
                        break;
                    }
                }
            }
        }

        public override TaskStatus OnUpdate()
        {
            // Do the task immediately
            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
