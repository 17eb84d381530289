/*
 * Settings asset loaded lazily from Resources at ResourcePath. Instance retries the load on every
 * access while it fails, logging a warning and returning null.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/PPFXDataManager", fileName = "PPFXDataManager")]
public class PPFXDataManager : ScriptableObject 
{
	public static string ResourcePath = "PPFXDataManager";

	public PPFXData LobbyData;
	public float DefaultGammaValue;
	
	private static PPFXDataManager _instance;
	public static PPFXDataManager Instance
	{
		get
		{
			if (_instance == null)
			{
				LoadInstance();
			}
			
			if (_instance == null)
			{
				Debug.LogWarning("Instance is null");
			}
			
			return _instance;
		}
	}
	
	private static void LoadInstance()
	{
		_instance = Resources.Load<PPFXDataManager>(ResourcePath);
	}
}
