/*
 * Works like the empty receive condition, but also stores the message's first data item, as a
 * target interface, in SetData.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren {
	[TaskCategory("Belvaren/Communication")]
	[TaskDescription("Returns success if a message with the target id has been recieved and stores the data target interface.")]
	public class RecieveMessageTargetInterface : CommunicationMessageConditionalBase {
		public SharedTargetInterface SetSender;
		public SharedTargetInterface SetData;

		public override TaskStatus OnUpdate() {
			if (this._messageNotification && IsMessageForMe()) {
				Message message = this._messageClient.ReadMessage((string)this.MessageID);

				if (this.SetSender != null) {
					this.SetSender.Value = (TargetInterface)message.Sender;
				}

                if (this.SetData != null) {
                    // The as cast leaves SetData null when the first item is not a target
                    // interface.
                    this.SetData.Value = message.Data[0] as TargetInterface;
                }

				// Clearing the flag makes later updates fail until another message arrives, even
				// if more matching messages are queued.
				this._messageNotification = false;
				return TaskStatus.Success;
			} else {
				return TaskStatus.Failure;
			}
		}
	}
}
