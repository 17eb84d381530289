/*
 * Shows one portal socket as locked or unlocked by switching an optional object on or off; only a
 * change from locked to unlocked fires OnUnlocked and spawns the unlock effect.
 */
using UnityEngine;
using UnityEngine.Events;
using Utilities;

namespace Belvaren.Systems
{
	public class GalaxyPortalSocket : MonoBehaviour
	{
		public GameObject UnlockGO;

		[HideInInspector]
		public bool Locked = true;

		[Header("Effect")]
		public GameObject UnlockedEffectPrefab;

		public UnityEvent OnUnlocked = new UnityEvent();

		public void SetLocked(bool locked)
		{
			// Asking an already unlocked socket to unlock does nothing, so repeated calls fire the
			// event just once.
			if(Locked && !locked)
			{
				Locked = false;
				if(UnlockGO != null)
				{
					UnlockGO.SetActive(true);
				}
				OnUnlocked.Invoke();
				SpawnOnUnlocked();
			}
			else if(locked)
			{
				Locked = true;
				if(UnlockGO != null)
				{
					UnlockGO.SetActive(false);
				}
			}
		}

		public void SpawnOnUnlocked()
		{
			if(UnlockedEffectPrefab != null)
			{
				Pool.Instance.Spawn(UnlockedEffectPrefab.transform, this.transform.position, Quaternion.identity);
			}
		}
	}
}
