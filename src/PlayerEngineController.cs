using UnityEngine;

/// <summary>
/// The idle engine effect of a player ship: its particle systems and sprites, started by Setup and
/// tinted with the ship's colour.
/// </summary>
public class PlayerEngineController : MonoBehaviour
{
	private ParticleSystem[] _particleSystems;
	private SpriteRenderer[] _spriteRenderers;

	public void Setup()
	{
		_particleSystems = GetComponentsInChildren<ParticleSystem>(true);
		_spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);

		for (int i = 0; i < _particleSystems.Length; i++)
		{
			_particleSystems[i].Play();
		}
	}

	/// <summary>
	/// The colour replaces the start colour of every particle system and the colour of every
	/// sprite; each keeps its own alpha. Needs Setup first.
	/// </summary>
	public void SetColor(Color color)
	{
		for (int i = 0; i < _particleSystems.Length; i++)
		{
			ParticleSystem.MainModule main = _particleSystems[i].main;
			Color startColor = color;
			startColor.a = main.startColor.color.a;
			main.startColor = startColor;
		}

		for (int i = 0; i < _spriteRenderers.Length; i++)
		{
			Color spriteColor = color;
			spriteColor.a = _spriteRenderers[i].color.a;
			_spriteRenderers[i].color = spriteColor;
		}
	}
}
