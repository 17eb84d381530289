/*
 * Holds the player's credit balance, saved through SaveLoadManager under one key and reported
 * through OnCreditsChanged whenever the clamped value actually changes. The death penalty reads a
 * loss percentage that starts at 0 until Load copies it from CreditsDataManager. SpawnCoinDrops
 * turns an amount into pooled coin pickups in four steps. It can scale the amount by galaxy
 * progress, then split it into decimal digits with one digit per coin prefab index. Next it breaks
 * higher coins into ten lower ones until the minimum coin count is reached. Finally it spawns each
 * coin with a random offset and impulse.
 */
using System.Collections.Generic;
using Belvaren.Systems;
using UnityEngine;

namespace Belvaren.Systems
{
    [System.Serializable]
    public class SharedPlayerCreditsManager
    {
        [SerializeField]
        int _currentCredits = 0;
        public int CurrentCredits
        {
            get
            {
                return _currentCredits;
            }
            set
            {
                // Negative assignments clamp to 0, and the event fires only when the stored value
                // changes, passing the old and new values; e.g. setting -5 while already at 0
                // raises nothing.
                int v = value > 0 ? value : 0;
                if (_currentCredits != v)
                {
                    int oldCreditsValue = _currentCredits;
                    _currentCredits = v;
                    OnCreditsChanged.Invoke(oldCreditsValue, v);
                }
            }
        }

        public bool DoLoseCreditsOnDeath
        {
            get
            {
                // Credits are never lost while the galaxy progress manager reports the tutorial
                // biome.
                return !(GalaxyProgressRuntimeManager.Instance.IsInTutorialBiome);
            }
        }

        public float CreditsLossPercentageOnDeath = 0;
        public int GetCreditsLostAmount(float percentage = 1)
        {
            if (!DoLoseCreditsOnDeath)
            {
                return 0;
            }

            // Example: 100 credits, loss percentage 0.5 and percentage 1 give floor(100 * 0.5) =
            // 50 credits lost.
            float scale = percentage * CreditsLossPercentageOnDeath;
            int result = Mathf.FloorToInt(CurrentCredits * scale);

            // When the loss would take the whole balance, one credit is kept: 3 credits at scale 1
            // gives 3, reduced to 2, and a balance of 1 loses nothing.
            if (result > 0 && CurrentCredits == result)
            {
                //Prevent 1-to-0 deduction
                result--;
            }

            return result;
        }

        public void LoseCreditsLostAmount(float percentage = 1)
        {
            // The setter's clamp keeps the balance at or above zero even if the computed loss
            // exceeds it.
            CurrentCredits -= GetCreditsLostAmount(percentage);
        }

        public SafeEvent<int, int> OnCreditsChanged = new SafeEvent<int, int>();

        public void Save()
        {
            SaveLoadManager.Save("SHARED_CREDITS_KEY", CurrentCredits);
        }

        public void Load()
        {
            int loadedCurrentCredits;
            if (!SaveLoadManager.Load("SHARED_CREDITS_KEY", out loadedCurrentCredits))
            {
                loadedCurrentCredits = 0;
            }

            // The loss percentage is refreshed from the data asset before the balance is assigned,
            // and assigning through the property raises OnCreditsChanged if the loaded value
            // differs from the current one.
            CreditsLossPercentageOnDeath = CreditsDataManager.Instance.DefaultCreditsLossPercentageOnDeath;
            CurrentCredits = loadedCurrentCredits;
        }

        public void SpawnCoinDrops(Vector3 position, int amount, bool scaleAmountWithRuntimeProgress)
        {
            // Zero or negative amounts only log a message and spawn nothing.
            if (amount > 0)
            {
                if (scaleAmountWithRuntimeProgress)
                {
                    float scale = CreditsDataManager.Instance.GetCreditAmountScale(GalaxyProgressRuntimeManager.Instance.GetOverridenGalaxyIndex());
                    // The progress scale is looked up by the overridden galaxy index, and the
                    // scaled amount is rounded to the nearest whole credit.
                    amount = Mathf.RoundToInt(amount * scale);
                }

                int minimumDrops = CreditsDataManager.Instance.MinimumCoinDrops;

                List<int> coinValuesToSpawn = new List<int>();
                // Below the minimum, the whole amount becomes that many coins of the first prefab
                // index.
                if (amount < minimumDrops)
                {
                    coinValuesToSpawn.Add(amount);
                }
                else
                {
                    // totalDropped counts coins, not credits. Example with three prefabs and
                    // amount 253: the digits give [3, 5, 2], i.e. 3 coins of index 0, 5 of index 1
                    // and 2 of index 2, 10 coins in total.
                    int totalDropped = 0;

                    //Convert to different types from the start
                    while (amount > 0)
                    {
                        int lessValue = amount % 10;
                        totalDropped += lessValue;
                        coinValuesToSpawn.Add(lessValue);

                        amount /= 10;

                        // Once every prefab index has a digit, any remaining higher value is
                        // folded into the last index: amount 12345 with three prefabs gives [5, 4,
                        // 123].
                        if (amount > 0 && coinValuesToSpawn.Count >= CreditsDataManager.Instance.CreditPrefabsPerValue.Count)
                        {
                            //We reached the last possible "one individual block" higher value coin - stop converting and add all the remainder to it
                            totalDropped += amount * 10;
                            coinValuesToSpawn[coinValuesToSpawn.Count - 1] += amount * 10;
                            break;
                        }
                    }

                    // Each conversion trades one coin of the highest used index for ten of the
                    // next lower one, a net gain of nine coins; e.g. amount 20 with minimum 10
                    // goes from [0, 2] to [10, 1], 11 coins.
                    while (totalDropped < minimumDrops)
                    {
                        //Min amount not reached - convert higher to lesser until we reach enough
                        if (coinValuesToSpawn.Count > 1)
                        {
                            coinValuesToSpawn[coinValuesToSpawn.Count - 1]--;
                            coinValuesToSpawn[coinValuesToSpawn.Count - 2] += 10;

                            totalDropped += 9;

                            // A top index that drops to zero is removed so the next conversion
                            // borrows from the index below it.
                            if (coinValuesToSpawn[coinValuesToSpawn.Count - 1] == 0)
                            {
                                coinValuesToSpawn.RemoveAt(coinValuesToSpawn.Count - 1);
                            }
                        }
                        else
                        {
                            //No more conversions - stop
                            break;
                        }
                    }
                }

                // The list index selects the prefab, so entry i spawns that many copies of
                // CreditPrefabsPerValue[i].
                for (int i = 0; i < coinValuesToSpawn.Count; i++)
                {
                    int coinValueToSpawn = coinValuesToSpawn[i];
                    if (coinValueToSpawn > 0)
                    {
                        for (int j = 0; j < coinValueToSpawn; j++)
                        {
                            // Each coin lands at a random point within
                            // SafeSpawnRadiusAroundPosition of the given position.
                            Vector2 adjustedPosition = (UnityEngine.Random.insideUnitCircle * CreditsDataManager.Instance.SafeSpawnRadiusAroundPosition);

                            GameObject pickup = Utilities.Pool.Instance.Spawn(CreditsDataManager.Instance.CreditPrefabsPerValue[i], position + (Vector3)adjustedPosition, Quaternion.identity).gameObject;

                            if (CreditsDataManager.Instance.UseRigidbodyModifications)
                            {
                                var rigidBody2D = pickup.GetComponent<Rigidbody2D>();
                                if (rigidBody2D != null)
                                {
                                    var dropForce = Vector2.zero;

                                    // The impulse has a random magnitude from
                                    // RandomRadialForceRange in a random direction drawn in
                                    // degrees from ForceAngleRange.
                                    var randomRadialForce = Vector2Extension.Random(CreditsDataManager.Instance.RandomRadialForceRange);
                                    dropForce = Vector2Extension.Random(CreditsDataManager.Instance.ForceAngleRange).AngleDegreesToNormalizedVector2() * randomRadialForce;

                                    rigidBody2D.AddForce(dropForce, ForceMode2D.Impulse);
                                }
                                else
                                {
                                    Debug.LogError("Rigidbody not found on object " + pickup.name + " when spawned from " + CreditsDataManager.Instance.CreditPrefabsPerValue[i].gameObject.name, pickup);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.Log("Will not spawn " + amount + " credits!");
            }
        }
    }
}
