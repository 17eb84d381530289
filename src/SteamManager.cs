using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam API for the game and runs its callbacks every frame. It is created on first
/// use and lives for the whole run; Initialized stays false when Steam could not be started.
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	private static SteamManager _instance;
	private bool _initialized;

	public static bool HasRawInstance
	{
		get { return _instance != null; }
	}

	public static bool Initialized
	{
		get { return Instance._initialized; }
	}

	private static SteamManager Instance
	{
		get
		{
			if (_instance == null)
			{
				new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			return _instance;
		}
	}

	private void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);

		_initialized = SteamAPI.Init();
		if (!_initialized)
		{
			Debug.LogError("SteamAPI.Init() failed. Steam must be running to use its features.");
		}
	}

	private void Update()
	{
		if (_initialized)
		{
			SteamAPI.RunCallbacks();
		}
	}

	private void OnDestroy()
	{
		if (_instance != this)
		{
			return;
		}
		_instance = null;
		if (_initialized)
		{
			SteamAPI.Shutdown();
		}
	}
}
