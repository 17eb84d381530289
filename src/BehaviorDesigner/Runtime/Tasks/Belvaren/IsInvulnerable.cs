/*
 * Succeeds only when the target is an entity whose destroyable stat entity reports invulnerable;
 * any missing link in that chain fails.
 */
namespace BehaviorDesigner.Runtime.Tasks.Belvaren {
	public class IsInvulnerable : Conditional {
		public SharedTargetInterface TargetInterface;

		public override TaskStatus OnUpdate() {
			if (this.TargetInterface.Value != null && this.TargetInterface.Value.AsEntityInterface != null && this.TargetInterface.Value.AsEntityInterface.DestroyableStatEntity != null) {
				return (this.TargetInterface.Value.AsEntityInterface.DestroyableStatEntity.IsInvulnerable ? TaskStatus.Success : TaskStatus.Failure);
			}

			return TaskStatus.Failure;
		}
	}
}
