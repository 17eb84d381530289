/*
 * Holds scene references for the boss area and is reached through a scene instance found on first
 * use. The first read of Instance searches the scene, caches the result and fills MyTransform;
 * ActivateBoss switches on the inactive boss object.
 */
using UnityEngine;

public class GalaxyBossAreaManager : MonoBehaviour
{
	private static GalaxyBossAreaManager _instance;
	/// <summary>
	/// RawInstance never searches, so it stays null until Instance has found a manager.
	/// </summary>
	public static GalaxyBossAreaManager RawInstance { get { return _instance; } }
	public static GalaxyBossAreaManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<GalaxyBossAreaManager>();

				if(_instance == null)
				{
					Debug.LogWarning("No GalaxyBossAreaManager found");
				}
				else
				{
					_instance.Initialize();
				}
			}

			return _instance;
		}
	}

	void OnDestroy()
	{
		if(_instance == this)
		{
			_instance = null;
		}

	}

	public void Initialize()
	{
		_instance.MyTransform = _instance.transform;
	}

	public void ActivateBoss()
	{
		if(InactiveBossInstance != null)
		{
			InactiveBossInstance.SetActive(true);
		}
	}


	public Transform MyTransform;
	public GameObject InactiveBossInstance;
	public EnemyEntity BossEnemyEntity;
	public PlayerArrivalPositionGroup ArrivalPositionGroup;
}
