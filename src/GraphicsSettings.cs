/*
 * Stores the default gamma and its allowed range in a Resources-loaded asset that
 * RuntimeGraphicsSettings reads.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/GraphicsSettings", fileName = "GraphicsSettings")]
public class GraphicsSettings : ScriptableObject 
{ 
    private static GraphicsSettings _instance;

	public static string ResourcePath = "GraphicsSettings";

	public static GraphicsSettings Instance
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
		_instance = (GraphicsSettings) Resources.Load(ResourcePath);
	}

    [Header("Default Graphics Settings")]
    public float DefaultGamma;
    public Vector2 GammaRange = new Vector2(-1.2f, 2f);

    /// <summary>
    /// InverseLerp clamps to 0..1; with the default range -1.2..2, a DefaultGamma of 0 gives 1.2 /
    /// 3.2 = 0.375.
    /// </summary>
    public float DefaultGammaNormalized
    {
        get { return Mathf.InverseLerp(GammaRange.x, GammaRange.y, DefaultGamma); }
    }
}
