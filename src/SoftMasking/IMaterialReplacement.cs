using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Sprites;
using UnityEngine.Assertions;

namespace SoftMasking
{
	/// <summary>
	/// Material replacement source.
	/// </summary>
	public interface ISoftMask
	{
		/// <summary>
		/// Whether the source is still alive.
		/// </summary>
		bool isAlive { get; }

		/// <summary>
		/// Is replacement requested?
		/// </summary>
		bool isMaskingEnabled { get; }

		/// <summary>
		/// Returns the replacement for the given material.
		/// </summary>
		/// <returns>The replacement.</returns>
		/// <param name="original">Original.</param>
		Material GetReplacement(Material original);

		/// <summary>
		/// Release the material. Materials obtained from `GetReplacement` must be released with `ReleaseReplacement`.
		/// </summary>
		/// <param name="replacement">Replacement.</param>
		void ReleaseReplacement(Material replacement);

		/// <summary>
		/// Takes a Transform rather than a Material, unlike the other members of this interface;
		/// its children are the subject of the call.
		/// </summary>
		void UpdateTransformChildren (Transform transform);
	}

	/// <summary>
	/// Material replacer.
	/// </summary>
	public interface IMaterialReplacer {
		/// <summary>
		/// Order of the replacer.
		/// </summary>
		int order { get; }

		/// <summary>
		/// Replaces the material.
		/// </summary>
		/// <returns>The material.</returns>
		/// <param name="material">Material.</param>
		Material Replace(Material material);
	}
}
