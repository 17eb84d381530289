/*
 * Sends the game to the next galaxy again and again, alternating biome IDs. Setup resets
 * SwitchData to a default list, subscribes to GameLogic state changes and runs Routine once. After
 * that, each switch into GameStatePlaying runs Routine again. Routine records galaxy progress with
 * the next biome ID and a random value, then starts the travel. The cycle ends once each
 * BiomeSwitchData entry has reached its Count. StartTesting and StopTesting create, enable or
 * disable the single persistent instance.
 */
using System.Collections;
using System.Collections.Generic;
using Belvaren;
using UnityEngine;

public class GameplayDevopsCycleTester : MonoBehaviour {
  public static GameplayDevopsCycleTester Instance;

  public List<BiomeSwitchData> SwitchData = new List<BiomeSwitchData>();
  /// <summary>
  /// Index into SwitchData of the entry in use; once it reaches SwitchData.Count, Routine ends at
  /// once.
  /// </summary>
  public int CurrentIndex;
  public float WaitDelay = 0.5f;

  #region Singleton

  private void OnDestroy() {
    if (Instance == this) {
      GameLogic.Instance.OnStateChanged.RemoveListener(OnStateChanged);
      Instance = null;
    }
  }

  private void Awake() {
    if (Instance == null) {
      Instance = this;
      DontDestroyOnLoad(gameObject);
    } else {
      Destroy(gameObject);
    }
  }

  #endregion

  private void OnStateChanged(AbstractMachineState oldState, AbstractMachineState newState) {
    if (newState is GameStatePlaying) {
      StartCoroutine("Routine");
    }
  }

  /// <summary>
  /// StartTesting enables the component again, and Setup adds the listener back.
  /// </summary>
  private void OnDisable() {
    GameLogic.Instance.OnStateChanged.RemoveListener(OnStateChanged);
  }

  public static void StopTesting() {
    if (Instance != null) {
      Instance.enabled = false;
    }
  }

  public static void StartTesting() {
    if (Instance == null) {
      Instance = new GameObject("GameplayDevopsCycleTester").AddComponent<GameplayDevopsCycleTester>();
    } else {
      Instance.enabled = true;
    }
    Instance.Setup();
  }

  public void Setup() {
    SetupDefaults();
    if (!GameLogic.Instance.OnStateChanged.HasListener(OnStateChanged)) {
      GameLogic.Instance.OnStateChanged.AddListener(OnStateChanged);
    }
    // Starts the first step at once instead of waiting for a state change.
    StartCoroutine("Routine");
  }

  /// <summary>
  /// A single entry that alternates two biomes over 50 travels.
  /// </summary>
  private void SetupDefaults() {
    CurrentIndex = 0;
    SwitchData.Clear();
    SwitchData.Add(new BiomeSwitchData() {
      BiomeIDs = new List<string>() {"Purple", "Green"},
      Count = 50,
      CurrentCount = 0,
      CurrentIndex = 0
    });
  }

  private IEnumerator Routine() {
    if (CurrentIndex >= SwitchData.Count) {
      yield break; // done
    }

    yield return new WaitForSeconds(WaitDelay);
    string biomeID = string.Empty;
    BiomeSwitchData bsd = SwitchData[CurrentIndex];
    // With {"Purple", "Green"}, entry indices 0, 1, 2 give Purple, Green, Purple.
    biomeID = bsd.BiomeIDs[bsd.CurrentIndex % bsd.BiomeIDs.Count];
    bsd.CurrentIndex++;
    bsd.CurrentCount++;
    // After the 50th travel CurrentIndex becomes 1, past the one default entry, so the next
    // Routine ends the cycle.
    if (bsd.CurrentCount >= bsd.Count) {
      CurrentIndex++;
    }
    // Unity's int Random.Range excludes the upper bound, so int.MaxValue itself is never passed.
    GalaxyProgressRuntimeManager.Instance.AddGalaxyProgressData(biomeID, Random.Range(int.MinValue, int.MaxValue));
    PortalTransitionManager.Instance.TravelToNextGalaxy();
  }

  [System.Serializable]
  public class BiomeSwitchData {
    public List<string> BiomeIDs = new List<string>();
    public int Count;
    public int CurrentIndex;
    public int CurrentCount;
  }
}
