using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemMaterialOverride : MonoBehaviour
{
	public ParticleSystemRenderer SystemRenderer;

	private Material m_material;

	/// <summary>
	/// Creates a per-instance copy of the material on first access, so texture changes do not touch
	/// the shared asset.
	/// </summary>
	private Material _material
	{
		get
		{
			if (m_material == null)
			{
				m_material = new Material(SystemRenderer.material);
				SystemRenderer.material = _material;
			}

			return m_material;
		}
	}

	private void Reset()
	{
		SystemRenderer = GetComponent<ParticleSystemRenderer>();
	}

	public void SetTexture(Texture2D texture)
	{
		_material.mainTexture = texture;
	}

	private void OnDestroy()
	{
		if (m_material != null)
		{
			Destroy(m_material);	// Do not use _material since its getter instantiates a material & we only want to avoid using methodcalls on destroy
			m_material = null;
		}
	}
}
