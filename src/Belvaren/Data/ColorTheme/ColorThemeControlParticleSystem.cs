/*
 * Applies theme colors to a ParticleSystem by setting the main module's start color.
 */
using UnityEngine;

namespace Belvaren.Data.ColorTheme
{
	[RequireComponent(typeof(ParticleSystem))]
	public class ColorThemeControlParticleSystem : ColorThemeControlBase
	{
		[SerializeField]
		private ParticleSystem _myParticleSystem;

		public ParticleSystem MyParticleSystem
		{
			get
			{
				if (_myParticleSystem == null)
				{
					_myParticleSystem = GetComponent<ParticleSystem>();
				}
				return _myParticleSystem;
			}
		}

		private void Reset()
		{
			_myParticleSystem = GetComponent<ParticleSystem>();
		}

		public override void ApplyExplicitColor(Color color)
		{
			// MainModule is a struct, yet assigning through this copy changes the system. The
			// start color affects newly emitted particles, not ones already alive.
			ParticleSystem.MainModule pm = MyParticleSystem.main;
			pm.startColor = color;
		}
	}
}
