/*
 * On awake, subscribes to the owner's enemy message client. Each received message sets
 * _messageNotification to whether an unread message of MessageID is waiting; subclasses read and
 * clear that flag. The listener is removed when the behavior completes.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren {
	public abstract class CommunicationMessageConditionalBase : BaseConditionalTask {
		public MessageTypeId MessageID;

		protected EnemyMessageClient _messageClient;
		protected bool _messageNotification;

		public override void OnAwake() {
			base.OnAwake();

			this._messageClient = (MyInterface.Value as EnemyInterface).MessageClient;
			this._messageClient.OnMessageRecieved.AddListener(MessageRecievedListener);
		}

		protected void MessageRecievedListener() {
			this._messageNotification = IsMessageForMe();
		}

		protected bool IsMessageForMe() {
			return this._messageClient.ContainsUnreadMessageOfType((string)this.MessageID);
		}

		public override void OnBehaviorComplete() {
			base.OnBehaviorComplete();

			this._messageClient.OnMessageRecieved.RemoveListener(MessageRecievedListener);
		}
	}
}
