/*
 * Action that, on start, writes SetTo into one boolean override on a target's stat entity, with
 * StateType choosing the flag. It does nothing if the target, its entity interface or its stat
 * entity is missing. Hidden and Ambushed are written only when the stat entity implements the
 * matching interface, and are skipped otherwise.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskCategory("Belvaren")]
    public class StateOverride : Action
    {

        public SharedTargetInterface Target;
        public StateType Type;
        /// <summary>
        /// Each value maps to one case of the switch in OnStart.
        /// </summary>
        public enum StateType { Invulnerable, Hidden, Ambushed};
        public bool SetTo;

        public override void OnStart() {
            if (Target.Value == null || Target.Value.AsEntityInterface == null || Target.Value.AsEntityInterface.DestroyableStatEntity == null) {
                return;
            }
            switch (Type) {
                case StateType.Invulnerable:

                    Target.Value.AsEntityInterface.DestroyableStatEntity.IsInvulnerableOverride = SetTo;
                    break;
                case StateType.Hidden:
                    if (Target.Value.AsEntityInterface.DestroyableStatEntity is IHiddenableEntity) {
                        (Target.Value.AsEntityInterface.DestroyableStatEntity as IHiddenableEntity).IsHiddenOverride = SetTo;
                    }
                    break;
                case StateType.Ambushed:
                    if (Target.Value.AsEntityInterface.DestroyableStatEntity is IAmbushableEntity) {
                        (Target.Value.AsEntityInterface.DestroyableStatEntity as IAmbushableEntity).IsAmbushed = SetTo;
                    }
                    break;
            }
        }
    }
}
