/*
 * Base class for generators that can run in edit mode or play mode. Generate stores the completion
 * callback and resets a wait counter. When a group of spawned instances is passed to
 * GroupGeneratedCallback, it can recenter them and then finds the generators inside them and
 * starts each one with its own callback. It reports completion to the stored callback only after
 * all of them have reported back, or at once if there are none. OnEnable triggers generation
 * automatically, subject to the once-only and has-children flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public abstract class GeneratorAbstract : MonoBehaviour
{
	[Header("Generation Settings")] 
	public bool GenerateOnEnable = true;

	public bool GenerateOnlyOnce = true;
	public bool GenerateOnEnableIfHasChildren;

	[Header("Parenting Settings")] 
	public bool ParentToMe = true;

	public bool RepositionToMyCenterWhenDone;

	/// <summary>
	/// A private field without SerializeField, so Unity does not save it; it only lasts while this
	/// instance is in memory.
	/// </summary>
	private bool _hasGeneratedOnce;
	protected Transform _myTransform;
	public Transform MyTransform
	{
		get
		{
			if (_myTransform == null)
			{
				_myTransform = transform;
			}

			return _myTransform;
		}
	}

	protected Action<GeneratorAbstract> _storedCallback;
	protected int _callbackWaitCount;

	public void ResetGeneratedOnce()
	{
		_hasGeneratedOnce = false;
	}

	public virtual void Generate(Action<GeneratorAbstract> callback = null)
	{
		_storedCallback = callback;
		// Resetting the counter keeps counts left over from an earlier run from delaying
		// completion.
		_callbackWaitCount = 0;
	}

	public virtual void OnEnable()
	{
		if (GenerateOnEnable)
		{
			if (GenerateOnlyOnce == false || _hasGeneratedOnce == false)
			{
				_hasGeneratedOnce = true;
				// By default generation is skipped when the object already has children.
				if (GenerateOnEnableIfHasChildren || MyTransform.childCount == 0)
				{
					Generate(null);
				}
			}
		}
	}
	
	protected virtual void GroupGeneratedCallback(PoolSpawnResultDataGroup resultGroup)
	{
		if (RepositionToMyCenterWhenDone)
		{
			// Moves the group so its average position lands on this transform: instances at x=0
			// and x=4 with this object at x=1 average 2, get an offset of 1, and move to -1 and 3.
			int childCount = resultGroup.Instances.Count;
			if (childCount > 0)
			{
				var totalPos = Vector3.zero;
				for (int i = 0; i < childCount; ++i)
				{
					totalPos += resultGroup.Instances[i].transform.position;
				}

				totalPos /= childCount;
				totalPos -= transform.position;
				for (int i = 0; i < childCount; ++i)
				{
					resultGroup.Instances[i].transform.position -= totalPos;
				}
			}
		}

		bool hasSubGenerators = false;
		var subGenerators = new List<GeneratorAbstract>();
		for (int i = 0; i < resultGroup.Instances.Count; ++i)
		{
			// This search covers each instance itself and its descendants.
			var childGeneratorArray = resultGroup.Instances[i].GetComponentsInChildren<GeneratorAbstract>();
			if (childGeneratorArray.Length > 0)
			{
				hasSubGenerators = true;
				// All sub-generators are counted before any of them starts, so one that calls back
				// straight away cannot bring the count to zero early.
				_callbackWaitCount += childGeneratorArray.Length;
				subGenerators.AddRange(childGeneratorArray);
			}
		}

		for (int i = 0; i < subGenerators.Count; ++i)
		{
			subGenerators[i].Generate(MySubgeneratorsCallback);
		}

		if (!hasSubGenerators)
		{
			if (_storedCallback != null)
			{
				_storedCallback(this);
			}
		}
	}

	private void MySubgeneratorsCallback(GeneratorAbstract subgenerator)
	{
		// The count drops even when there is no stored callback; completion is reported only when
		// it reaches exactly zero.
		_callbackWaitCount--;

		if (_storedCallback != null)
		{
			if (_callbackWaitCount == 0)
			{
				_storedCallback(this);
			}
			else if (_callbackWaitCount < 0)
			{
				Debug.LogError("Callback Wait Count < 0! on " + gameObject.name, gameObject);
			}
		}
	}

	public void DestroyChildObjects(bool shouldUndo = true, bool compareTag = false)
	{
		// Both parameters are ignored; children are always removed through the runtime path.
		DestroyChildObjectsRuntime();
	}

	public void DestroyChildObjectsRuntime()
	{
		var trans = transform;
		for (int i = trans.childCount - 1; i >= 0; i--)
		{
			var child = trans.GetChild(i);
			// Don't destroy objects that should stay, might be outlines for example
			if (!child.CompareTag("GeneratorDoNotDestroy"))

			{
				Destroy(child.gameObject);
			}
		}
	}
}
