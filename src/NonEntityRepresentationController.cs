/*
 * Gives a pooled non-entity object one of several looks, each made of a sprite and a collider
 * prefab from Variants. On each spawn it can pick a random index, then it applies that variant.
 * The sprite is always applied; the collider is applied at play time, or in edit mode only when
 * EditTimeApplyColliderVariant is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class NonEntityRepresentationController : PoolSpawnedMonoBehaviour
{
	public int VariantIndex;
	public List<EntityData.RepresentationDefinition> Variants = new List<EntityData.RepresentationDefinition>();
	public Transform RepresentationParent;
	public SpriteRenderer Renderer;
	[SerializeField]
	protected GameObject _colliderInstance;

	[Header("Run Time")]
	public bool UseRandomVariant;

	[Header("Edit Time")]
	public bool EditTimeApplyColliderVariant;

	public GameObject ColliderInstance => _colliderInstance;

	protected override void OnSpawnEnable()
	{
		base.OnSpawnEnable();
		if (UseRandomVariant)
		{
			// Int Random.Range excludes the upper bound, so every valid index can come up; with an
			// empty list the index is 0 and the lookup in RefreshVariantMode throws.
			VariantIndex = Random.Range(0, Variants.Count);
		}
		RefreshVariant();
	}

	public void RefreshVariant()
	{
		RefreshVariantMode(isFromPlaytime: true);
	}

	public void RefreshVariantMode(bool isFromPlaytime)
	{
		EntityData.RepresentationDefinition representationDefinition = Variants[VariantIndex];
		SetSprite(representationDefinition.Sprite);
		if (isFromPlaytime || EditTimeApplyColliderVariant)
		{
			SetCollider(representationDefinition.ColliderPrefab);
		}
	}

	public void SetSprite(Sprite sprite)
	{
		if ((bool)Renderer)
		{
			Renderer.sprite = sprite;
		}
	}

	public void SetCollider(GameObject prefab)
	{
		// Without a RepresentationParent nothing changes and a warning is logged. Otherwise the
		// old collider is destroyed first, and a null prefab leaves no collider.
		if ((bool)RepresentationParent)
		{
			if ((bool)_colliderInstance)
			{
				UnityEngine.Object.Destroy(_colliderInstance);
			}
			if ((bool)prefab)
			{
				_colliderInstance = UnityEngine.Object.Instantiate(prefab);
				// Reset after parenting so the collider sits exactly on the parent's origin, with
				// its scale and rotation.
				_colliderInstance.transform.SetParent(RepresentationParent);
				_colliderInstance.transform.localPosition = Vector3.zero;
				_colliderInstance.transform.localScale = Vector3.one;
				_colliderInstance.transform.localRotation = Quaternion.identity;
			}
		}
		else
		{
			Debug.LogWarning("Instance has no representation parent!", base.gameObject);
		}
	}
}
