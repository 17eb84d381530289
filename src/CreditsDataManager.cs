/*
 * Holds the balancing, physics and display settings for credits as one asset loaded lazily from
 * Resources. It also provides a coroutine that fills the object pool ahead of use.
 * GetCreditAmountScale maps a progress index to a credit multiplier. PrePool spawns the effect
 * prefabs and every coin prefab into the pool's despawned set, one entry per frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using Belvaren.Systems;
using Utilities;

[CreateAssetMenu(menuName = "Manager/CreditsDataManager", fileName = "CreditsDataManager")]
public class CreditsDataManager : ScriptableObject
{
    static CreditsDataManager _instance;
    public static CreditsDataManager Instance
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

    public static string ResourcePath = "CreditsDataManager";
    private static void LoadInstance()
    {
        _instance = (CreditsDataManager)Resources.Load(ResourcePath);
    }

    [Header("Balancing")]
    public float DefaultCreditsLossPercentageOnDeath = 0.5f;
    public List<float> CreditAmountScaleWithProgress = new List<float>() { 1f, 1.5f, 2f, 2.5f, 3f };
    /// <summary>
    /// Out-of-range indices never fail: a negative index or an empty list gives 1, and an index
    /// past the end reuses the last entry; with the default list, index 7 gives 3.
    /// </summary>
    public float GetCreditAmountScale(int index)
    {
        if (index < 0)
        {
            Debug.LogError("Index < 0: " + index);
            return 1f;
        }

        if (CreditAmountScaleWithProgress.Count == 0)
        {
            Debug.LogError("CreditAmountScaleWithProgress list is empty! Returning 1f");
            return 1f;
        }

        if (index >= CreditAmountScaleWithProgress.Count)
        {
            return CreditAmountScaleWithProgress[CreditAmountScaleWithProgress.Count - 1];
        }

        return CreditAmountScaleWithProgress[index];
    }

    [Header("Prefab Pickup Rigidbody Physics")]
    public float SafeSpawnRadiusAroundPosition = 0.5f;
    public bool UseRigidbodyModifications = true;
    public Vector2 RandomRadialForceRange = new Vector2(8, 10);
    public Vector2 ForceAngleRange = new Vector2(0, 360);

    [Header("Display")]
    public string FloatingDisplayPrefix = "+";
    public string FloatingDisplaySuffixSingle = " coin";
    public string FloatingDisplaySuffixMultiple = " coins";
    public Color FloatingDisplayColor = Color.yellow;
    public int MinimumCoinDrops = 10;
    /// <summary>
    /// Each entry is the coin prefab for one decimal place of a drop, so the list length caps how
    /// many digits are split into separate coin types.
    /// </summary>
    public List<Transform> CreditPrefabsPerValue = new List<Transform>();

    [Header("PrePooling")]
    public bool UsePrepooling = true;
    public int PrepoolCountPerValue = 9;
    public List<PrepoolData> PrepoolEffects = new List<PrepoolData>();
    public IEnumerator PrePool()
    {
        for (int i = 0; i < PrepoolEffects.Count; i++)
        {
            PrepoolData fx = PrepoolEffects[i];
            Pool.Instance.SetFlushable(fx.Prefab, !fx.IsUnflushable);
            Pool.Instance.SpawnToDespawned(fx.Prefab, fx.PrePoolCount);
            // Yielding after each prefab spreads the pool work across frames.
            yield return null;
        }

        for (int i = 0; i < CreditPrefabsPerValue.Count; i++)
        {
            Transform cp = CreditPrefabsPerValue[i];
            // Coin prefabs are always marked flushable, while effects use the inverse of their
            // IsUnflushable flag.
            Pool.Instance.SetFlushable(cp, true);
            Pool.Instance.SpawnToDespawned(cp, PrepoolCountPerValue);
            yield return null;
        }
    }
}
