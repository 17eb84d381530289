/*
 * Shared variable types for entity and target interfaces and for lists of targets and positions.
 * Each prints "null" or its value's own text, and each converts implicitly from a plain value.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SharedEntityInterface : BehaviorDesigner.Runtime.SharedVariable<EntityInterface>
{
	public override string ToString()
	{
		return mValue == null ? "null" : mValue.ToString();
	}
	/// <summary>
	/// This conversion writes the backing field directly, while the others assign through Value.
	/// </summary>
	public static implicit operator SharedEntityInterface(EntityInterface value) { return new SharedEntityInterface { mValue = value }; }
}

[System.Serializable]
public class SharedTargetInterface : BehaviorDesigner.Runtime.SharedVariable<TargetInterface>
{
	public override string ToString()
	{
		return mValue == null ? "null" : mValue.ToString();
	}
	public static implicit operator SharedTargetInterface(TargetInterface value) { return new SharedTargetInterface { Value = value }; }
}

/// <summary>
/// ToString on a list gives the list's type name, not its items.
/// </summary>
public class SharedTargetInterfaceList : BehaviorDesigner.Runtime.SharedVariable<List<TargetInterface>>
{
	public override string ToString()
	{
		return mValue == null ? "null" : mValue.ToString();
	}
	public static implicit operator SharedTargetInterfaceList(List<TargetInterface> value) { return new SharedTargetInterfaceList { Value = value }; }
}

public class SharedVector3List : BehaviorDesigner.Runtime.SharedVariable<List<Vector3>>
{
    public override string ToString()
    {
        return mValue == null ? "null" : mValue.ToString();
    }
    public static implicit operator SharedVector3List(List<Vector3> value) { return new SharedVector3List { Value = value }; }
}
