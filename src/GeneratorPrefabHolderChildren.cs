/*
 * Builds one pool spawn request from the PrefabHolder components found under a parent transform
 * and passes it to Utilities.Pool.SpawnGGenGroup. CachePrefabHolderList fills
 * CachedPrefabHolderList. Generate reuses that list between calls unless RecacheAlways is set, or
 * the list is empty and RecacheIfEmpty is on. Each cached holder adds one PoolSpawnObjectData, so
 * the group holds as many entries as there are holders.
 */
using System.Collections.Generic;
using UnityEngine;

public class GeneratorPrefabHolderChildren : GeneratorAbstract
{
	[Header("Data - Re-caching prefab holders from children")]
	public bool RecacheAlways;
	[Header("Caching Parent - if null, will use self")]
	public Transform CachingParent;
	public bool DeactivatePrefabHolderGameObjectsAfterCaching;
	[Header("Callback Options")]
	public bool UseCallbackInEditTime = true;

	public bool RecacheIfEmpty = true;
	public List<PrefabHolder> CachedPrefabHolderList = new List<PrefabHolder>();

	public bool ParentInstancesToPrefabHolderParents = true;

	public void CachePrefabHolderList()
	{
		CachedPrefabHolderList.Clear();
		Transform parent = CachingParent == null ? MyTransform : CachingParent;
		// Passing true includes holders on inactive objects, so a recache still finds holders that
		// an earlier cache deactivated.
		CachedPrefabHolderList.AddRange(parent.GetComponentsInChildren<PrefabHolder>(true));

		if (DeactivatePrefabHolderGameObjectsAfterCaching)
		{
			SetPrefabHolderGameObjectsActive(false);
		}
	}

	public void SetPrefabHolderGameObjectsActive(bool active)
	{
		Transform parent = CachingParent == null ? MyTransform : CachingParent;
		PrefabHolder[] prefabHolders = parent.GetComponentsInChildren<PrefabHolder>(true);
		for (int i = 0; i < prefabHolders.Length; i++)
		{
			prefabHolders[i].gameObject.SetActive(active);
		}
	}

	public override void Generate(System.Action<GeneratorAbstract> callback = null)
	{
		base.Generate(callback);
		PoolSpawnObjectDataGroup dataGroup = new PoolSpawnObjectDataGroup();

		// With both flags off, an empty list is never refilled here, and generation stops at the
		// check below.
		if (RecacheAlways || (RecacheIfEmpty && CachedPrefabHolderList.Count == 0))
		{
			CachePrefabHolderList();
		}

		if (CachedPrefabHolderList.Count == 0)
		{
			Debug.LogWarning("No PrefabHolders, aborting generation");
			return;
		}

		// The capacity matches the holder count because the loop below adds exactly one entry per
		// holder.
		dataGroup.SpawnData = new List<PoolSpawnObjectData>(CachedPrefabHolderList.Count);

		for (int i = 0; i < CachedPrefabHolderList.Count; i++)
		{
			dataGroup.SpawnData.Add(CachedPrefabHolderList[i].CreateSpawnObjectData(ParentInstancesToPrefabHolderParents));
		}

		dataGroup.ParentTransform = ParentToMe ? MyTransform : null;
		if (UseCallbackInEditTime || Application.isPlaying)
		{
			// Without this assignment the group has no callback, so in edit mode with
			// UseCallbackInEditTime off, GroupGeneratedCallback is not reached.
			dataGroup.Callback = GroupGeneratedCallback;
		}
		Utilities.Pool.SpawnGGenGroup(dataGroup);
	}
}
