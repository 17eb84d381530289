/*
 * Action that sends MessageID once on start and then succeeds on its first update. The payload is
 * the Data target interface, or an empty object array when Data is unset.
 */
namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
	[TaskCategory("Belvaren/Communication")]
	[TaskDescription("Sends a message with a target interface data and returns success")]
	public class SendTargetInterfaceMessage : SendMessageActionBase
	{
		public SharedTargetInterface Data;

		public override void OnStart()
		{
			base.OnStart();

			if (Data == null || Data.Value == null)
			{
				_messageClient.Send(MessageID, new object[0]);
				return;
			}

			_messageClient.Send(MessageID, Data.Value);
		}

		public override TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}
	}
}
