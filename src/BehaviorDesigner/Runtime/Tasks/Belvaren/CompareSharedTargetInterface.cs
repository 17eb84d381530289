/*
 * Condition comparing two shared target interfaces with Equals; Invert flips the result.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
	[TaskCategory("Belvaren/Conditional")]
	[TaskDescription("Returns success if the variable value is equal to the compareTo value.")]
	public class CompareSharedTargetInterface : Conditional
	{
		[Tooltip("The first variable to compare")]
		public SharedTargetInterface variable;
		[Tooltip("The variable to compare to")]
		public SharedTargetInterface compareTo;

		public bool Invert;

		public override TaskStatus OnUpdate()
		{
			// A null variable with a non-null compareTo counts as unequal, and both null counts as
			// equal. For example, both null with Invert set gives Failure.
			if (variable.Value == null && compareTo.Value != null) {
				return Invert ? TaskStatus.Success : TaskStatus.Failure;
			}

			if (variable.Value == null && compareTo.Value == null) {
				return Invert ? TaskStatus.Failure : TaskStatus.Success;
			}

			return (variable.Value.Equals(compareTo.Value) == !Invert ? TaskStatus.Success : TaskStatus.Failure);
		}
	}
}
