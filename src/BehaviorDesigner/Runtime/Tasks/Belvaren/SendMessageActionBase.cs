/*
 * Base for message-sending actions that caches the agent's EnemyInterface message client once on
 * awake, so subclasses can send MessageID with it.
 */
namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
	public abstract class SendMessageActionBase : BaseActionTask
	{
		public MessageTypeId MessageID;
		protected EnemyMessageClient _messageClient;

		public override void OnAwake()
		{
			base.OnAwake();
			_messageClient = (MyInterface.Value as EnemyInterface).MessageClient;
		}
	}
}
