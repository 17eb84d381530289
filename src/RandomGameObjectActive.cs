/*
 * Toggles ObjectToActivate on and off in a loop while this component is enabled, waiting a time
 * from the active or inactive range before each switch. Disabling stops the coroutine by name, and
 * enabling restarts it from IsStartingActive.
 */
using UnityEngine;
using System.Collections;

public class RandomGameObjectActive : MonoBehaviour 
{
	public GameObject ObjectToActivate;

	public Vector2 RandomObjectActiveTime = new Vector2(1f, 1f);
	public Vector2 RandomObjectInactiveTime = new Vector2(0.5f, 0.5f);

	public bool IsStartingActive = true;

	void OnEnable()
	{
		StartCoroutine("ToggleCRT");
	}

	void OnDisable()
	{
		StopCoroutine("ToggleCRT");
	}

	System.Collections.IEnumerator ToggleCRT()
	{
		if(IsStartingActive != ObjectToActivate.activeSelf)
		{
			ObjectToActivate.SetActive(IsStartingActive);
		}

		bool nextActive = !IsStartingActive;
		while(true)
		{
			if(nextActive)
			{
				yield return new WaitForSeconds(RandomObjectInactiveTime.Random());
			}
			else
			{
				yield return new WaitForSeconds(RandomObjectActiveTime.Random());
			}

			ObjectToActivate.SetActive(nextActive);
			nextActive = !nextActive;
		}
	}
}
