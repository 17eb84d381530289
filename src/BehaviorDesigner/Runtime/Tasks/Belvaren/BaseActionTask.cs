namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
	/// <summary>
	/// Common base for Belvaren actions; MyInterface is the agent's own TargetInterface.
	/// </summary>
	public class BaseActionTask : Action
	{
		[Tooltip("The agent's TargetInterface, usually shared")]
		public SharedTargetInterface MyInterface;
	}
}
