/*
 * Action that empties a shared target-interface list and succeeds. It also empties the list on
 * task reset when ClearOnReset is set. A null list is skipped in both cases.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class ClearTargetInterfaceList : Action
{
	public SharedTargetInterfaceList ListToClear;
	public bool ClearOnReset = true;

	public override TaskStatus OnUpdate()
	{
		if (ListToClear.Value != null)
			ListToClear.Value.Clear();
		return TaskStatus.Success;
	}

	public override void OnReset()
	{
		if (ClearOnReset && ListToClear.Value != null)
			ListToClear.Value.Clear();
	}
}
