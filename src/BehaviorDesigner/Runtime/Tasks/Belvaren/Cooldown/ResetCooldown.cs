/*
 * Behavior tree action that, when started, calls Reset on each Cooldown task linked in its array,
 * in array order.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren.Cooldown
{
    [TaskDescription("Resets the linked cooldown.")]
    [TaskIcon("{SkinColor}WaitIcon.png")]
    public class ResetCooldown : Action {
        public Cooldown[] LinkedCooldownTasks;

        // Called when the task is started
        public override void OnStart() {
            // An unassigned array means there is nothing to reset, so the task starts with no
            // effect.
            if (LinkedCooldownTasks == null) {
                return;
            }
            for (int i =0; i<LinkedCooldownTasks.Length;i++) {
                LinkedCooldownTasks[i].Reset();
            }
        }
        
    }
}
