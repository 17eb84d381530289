/*
 * Lazily loads the DefaultKeyboardActionMapping asset from Resources at ResourcePath, caches it
 * statically, and exposes its KeyboardInputActionMapping. The mapping's axes are registered as
 * part of the first successful load.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Input/DefaultKeyboardActionMapping", fileName = "DefaultKeyboardActionMapping")]
public class DefaultKeyboardActionMapping : ScriptableObject
{
    private static DefaultKeyboardActionMapping _instance;
    public static string ResourcePath = "DefaultKeyboardActionMapping";
    public static DefaultKeyboardActionMapping Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load(ResourcePath) as DefaultKeyboardActionMapping;
                // RegisterAllAxis runs only when a fresh load succeeds, so a cached instance is
                // not registered again on later accesses.
                if (_instance != null)
                {
                    _instance.Mapping.RegisterAllAxis();
                }
            }
            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }
            return _instance;
        }
    }

    public KeyboardInputActionMapping Mapping;
}
