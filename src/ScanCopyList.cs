/*
 * Runs the owner's scanner at ScannerIndex and appends the results to AvailableTargets, optionally
 * clearing the list first.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Belvaren")]
public class ScanCopyList : Conditional{
	public SharedTargetInterface MyInterface;
	public SharedTargetInterfaceList AvailableTargets;
	public SharedInt ScannerIndex;
	public bool SelfClear = true;
	public float Minimal_Scan_Delay = 0.1f;
	private float _lastScanTime = 0;

	public override TaskStatus OnUpdate() {
		if (this.AvailableTargets.Value == null) {
			this.AvailableTargets.Value = new List<TargetInterface>();
		}

		if (MyInterface.Value.ScannerManager != null) {
			// Scans are rate-limited: within Minimal_Scan_Delay of the last scan, the task returns
			// Running. For example, with a delay of 0.1, a call 0.05 s after a scan waits.
			if ((Time.time - _lastScanTime) > Minimal_Scan_Delay) {
				if (SelfClear)
					this.AvailableTargets.Value.Clear();
				
				this._lastScanTime = Time.time;
				this.AvailableTargets.Value.AddRange(MyInterface.Value.ScannerManager.Scan(ScannerIndex.Value));
			} else {
				return TaskStatus.Running;
			}
		} else {
			// Fails when the owner has no scanner manager.
			return TaskStatus.Failure;
		}

		return TaskStatus.Success;
	}
	
	public override void OnReset() {
		base.OnReset();

		if (SelfClear)
			this.AvailableTargets.Value.Clear();
		
	}
}
