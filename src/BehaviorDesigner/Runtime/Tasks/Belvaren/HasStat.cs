/*
 * Succeeds when the target entity's destroyable stat entity has a stat of type Stat; a missing
 * target or a non-entity target fails.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
	[TaskCategory("Belvaren/Conditional")]
	[TaskDescription("Returns success if the variable value is equal to the compareTo value.")]
	public class HasStat : Conditional
	{
		public StatType Stat;
		public SharedTargetInterface Target;


		public override TaskStatus OnUpdate() {
			if (Target == null || Target.Value == null || Target.Value.AsEntityInterface == null) {
				return TaskStatus.Failure;
			}
			return (Target.Value.AsEntityInterface.DestroyableStatEntity.HasStatType(this.Stat) ? TaskStatus.Success : TaskStatus.Failure);
		}
	}
}
