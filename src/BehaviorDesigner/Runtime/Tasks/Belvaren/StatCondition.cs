/*
 * Reads one field of the target's stat of type Stat and succeeds when it lies within MinValue to
 * MaxValue inclusive. When Invert is set, it succeeds when the value lies outside that range.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
	[TaskCategory("Belvaren/Conditional")]
	[TaskDescription("Returns success if the variable value is equal to the compareTo value.")]
	public class StatCondition : Conditional
	{
		public enum StatField {
			Base,
			Final,
			Current
		};
		public StatType Stat;
		public StatField TargetField;
		public bool Percentile;
		public float MaxValue;
		public float MinValue;
		
		public SharedTargetInterface Target;
		
		public bool Invert;

		private StatSystem.NonConsumableStat _stat;
		
		public bool Evaluate(float value) {
			// Percentile mode divides Base and Final by the stat's MaxValue and Current by its
			// FinalValue. For example, current 30 of final 60 becomes 0.5, which passes a range of
			// 0.25 to 0.75.
			if (Percentile) {
				switch (TargetField) {
					case StatField.Base:
					value /= _stat.MaxValue;
					break;
					case StatField.Final:
					value /= _stat.MaxValue;
					break;
					case StatField.Current:
					value /= _stat.FinalValue;
					break;
				}
			}

			return (!Invert == (MaxValue >= value && MinValue <= value));
		}
		
		public override void OnStart() {
			base.OnStart();
		}

		public override TaskStatus OnUpdate() {
			if (Target.Value == null || Target.Value.AsEntityInterface == null) {
				return TaskStatus.Failure;
			}

			// _stat is refreshed on each update and must be set before Evaluate, which reads it in
			// percentile mode.
			_stat = Target.Value.AsEntityInterface.DestroyableStatEntity.GetStatOfType(this.Stat);

			switch (TargetField) {
				case StatField.Base:
				return (Evaluate(_stat.BaseValue) ? TaskStatus.Success : TaskStatus.Failure);
				case StatField.Final:
				return (Evaluate(_stat.FinalValue) ? TaskStatus.Success : TaskStatus.Failure);
				case StatField.Current:
				return (Evaluate(((StatSystem.ConsumableStat)_stat).CurrentValue) ? TaskStatus.Success : TaskStatus.Failure);
			}

			return TaskStatus.Failure;
		}
	}
}
