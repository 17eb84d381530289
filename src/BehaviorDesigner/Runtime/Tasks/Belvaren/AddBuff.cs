/*
 * Behavior-tree action that adds the configured buff to the target's stat entity and succeeds. It
 * fails instead when the buff or any step of the target chain is null.
 */
namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
	using StatSystem;

	[TaskCategoryAttribute("Belvaren")]
	public class AddBuff : Action
	{
		public SharedTargetInterface Target;
		public StatSystem.Buff ToApply;

		public override void OnStart()
		{

		}

		public override TaskStatus OnUpdate()
		{
			if (ToApply == null || Target.Value == null || Target.Value.AsEntityInterface == null || Target.Value.AsEntityInterface.DestroyableStatEntity == null)
				return TaskStatus.Failure;

			// The cause value tags the buff as added by a tree action.
			Target.Value.AsEntityInterface.DestroyableStatEntity.AddBuff(ToApply, StatEntity.AddBuffCause.BDTreeAction);
			return TaskStatus.Success;
		}
	}
}
