/*
 * Lazily loads the DefaultGamepadActionMapping asset from Resources at ResourcePath, caches it in
 * a static field, and exposes its GamepadInputActionMapping through Instance.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Input/DefaultGamepadActionMapping", fileName = "DefaultGamepadActionMapping")]
public class DefaultGamepadActionMapping : ScriptableObject
{
    private static DefaultGamepadActionMapping _instance;
    public static string ResourcePath = "DefaultGamepadActionMapping";
    public static DefaultGamepadActionMapping Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load(ResourcePath) as DefaultGamepadActionMapping;
            }
            // A failed load is only logged. The caller receives null, and the load is retried on
            // the next access.
            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }
            return _instance;
        }
    }

    public GamepadInputActionMapping Mapping;
}
