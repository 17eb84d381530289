/*
 * Holds pool tuning values in an asset loaded from Resources at ResourcePath. Instance loads the
 * asset on first access. While no asset is found, Instance logs a warning and returns null, and
 * the next access tries the load again.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/PoolSettings", fileName = "PoolSettings")]
public class PoolSettings : ScriptableObject
{
    public static PoolSettings Instance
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
        _instance = (PoolSettings)Resources.Load(ResourcePath);
    }

    private static PoolSettings _instance;

    public static string ResourcePath = "PoolSettings";

    [Header("Flush Properties")]
    public bool ShouldTrackFlush = false;

    [Header("Spawn Over Frames Properties")]
    public int AllowedSpawnCountPerFrame = 1000;
    public int AllowedActivateCountPerFrame = 1000;
    /// <summary>
    /// Frame budget in seconds of real time, shared by the spawn group and activate group passes in
    /// Pool.Update.
    /// </summary>
    public float AllowedFrameTime = 0.0166f;
    public float FlushTimeoutSeconds = 5f;
    /// <summary>
    /// Seconds of real time each flush check may spend destroying. FlushTimeoutSeconds is how long
    /// a bucket must stay idle before its despawned copies are destroyed.
    /// </summary>
    public float FlushAllowedDestroyFrameTime = 0.008f;
}
