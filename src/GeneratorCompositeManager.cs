using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class GeneratorCompositeManager : MonoBehaviour
{
	[Header("Callback - Do Not Edit")] 
	public int CallbackWaitCount;
	public RendererSortingOrderByZ RendererSortingOrder;
	private Action _masterCallback;

	[Header("Callback")] 
	public bool UseCallback = true;
	public bool UseCallbackInEditTime = true;
	[Header("Sorting Layer")]
	public bool SetSortingAfterCallback = true;
	
	[Header("Seed")]
	public bool UseCustomSeed;
	public int CustomSeed;
	
	[Header("Seed-Do Not Edit!")]
	[SerializeField]
	private Random.State _storedSeedState;

	public List<GeneratorAbstract> GeneratorList = new List<GeneratorAbstract>();

	public void CacheGenerators()
	{
		GeneratorList = new List<GeneratorAbstract>(GetComponentsInChildren<GeneratorAbstract>());
	}

	public void Generate(Action masterCallback = null)
	{
		_masterCallback = masterCallback;

		if (GeneratorList.Count == 0)
		{
			Debug.LogWarning("Generator List is empty!");
			if(_masterCallback != null)
			{
				_masterCallback();
			}

			return;
		}

		GeneratorPrepare();
		
		Action<GeneratorAbstract> generationCallback = null;
		if (UseCallback)
		{
			if (Application.isPlaying || UseCallbackInEditTime)
			{
				generationCallback = GenerationCallback;
			}
		}

		CallbackWaitCount = GeneratorList.Count;
		for (int i = 0; i < GeneratorList.Count; ++i)
		{
			GeneratorList[i].Generate(generationCallback);
		}
	}

	private void GeneratorPrepare()
	{
		if (UseCustomSeed)
		{
			_storedSeedState = Random.state;
			Random.InitState(CustomSeed);
		}
		else
		{
			_storedSeedState = Random.state;
			bool isGalaxy = true;
			if (isGalaxy)
			{
				Random.InitState(GalaxyProgressRuntimeManager.Instance.CurrentGalaxySeed);
			}
		}
	}

	private void GeneratorDone()
	{
		if (UseCustomSeed)
		{
			Random.state = _storedSeedState;
		}
		else
		{
			bool isGalaxy = true;
			if (isGalaxy)
			{
				Random.InitState(GalaxyProgressRuntimeManager.Instance.CurrentGalaxySeed);
			}
		}
	}

	private void GenerationCallback(GeneratorAbstract generator)
	{
		CallbackWaitCount--;

		if (CallbackWaitCount <= 0)
		{
			if (SetSortingAfterCallback)
			{
				RendererSortingOrder.ApplySortingLayerOffset(null);
				Debug.Log("Generator Done after sorting order");
			}
			else
			{
				Debug.Log("Generator Done");
			}
			GeneratorDone();
			if (_masterCallback != null)
			{
				_masterCallback();
			}
		}
	}

	public void DestroyChildObjects()
	{
		for (int i = 0; i < GeneratorList.Count; ++i)
		{
			GeneratorList[i].DestroyChildObjects(shouldUndo:false, compareTag:false);
		}
	}
}
