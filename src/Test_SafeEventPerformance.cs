/*
 * Micro-benchmarks of simple condition checks. Keys 1 to 3 each run two loops of CheckCount
 * iterations and log the realtime of each loop. Every test repeats the same i != n loop as a
 * baseline before its second form.
 */
using UnityEngine;

public class Test_SafeEventPerformance : MonoBehaviour {
  public FiringPointBase b;
  public int CheckCount = 100000;
  /// <summary>
  /// Adds up across every run and is never reset.
  /// </summary>
  public int count = 0;
  /// <summary>
  /// Since i starts at 0, i != n and i &gt; n hold on every iteration, so each loop body runs every
  /// time.
  /// </summary>
  public int n = -1;
  public bool truth = true;

  void Start() {
    
  }

  void Update() {
    if (Input.GetKeyDown(KeyCode.Alpha1)) {
      TestNotEqualVsBool();
    }
    if (Input.GetKeyDown(KeyCode.Alpha2)) {
      TestEqualVsGreater();
    }
    if (Input.GetKeyDown(KeyCode.Alpha3)) {
      TestNullVsNotEqual();
    }
  }

  private void TestNotEqualVsBool() {
    float startTime = Time.realtimeSinceStartup;
    for (int i = 0; i < CheckCount; i++) {
      if (i != n) {
        count++;
      }
    }
    Debug.Log((Time.realtimeSinceStartup - startTime).ToString("0.000000"));

    startTime = Time.realtimeSinceStartup;
    for (int i = 0; i < CheckCount; i++) {
      if (truth) {
        count++;
      }
    }
     Debug.Log((Time.realtimeSinceStartup - startTime).ToString("0.000000"));
  }

  private void TestEqualVsGreater() {
    float startTime = Time.realtimeSinceStartup;
    for (int i = 0; i < CheckCount; i++) {
      if (i != n) {
        count++;
      }
    }
    Debug.Log((Time.realtimeSinceStartup - startTime).ToString("0.000000"));

    startTime = Time.realtimeSinceStartup;
    for (int i = 0; i < CheckCount; i++) {
      if (i > n) {
        count++;
      }
    }
    Debug.Log((Time.realtimeSinceStartup - startTime).ToString("0.000000"));
  }

  private void TestNullVsNotEqual() {
    float startTime = Time.realtimeSinceStartup;
    for (int i = 0; i < CheckCount; i++) {
      if (i != n) {
        count++;
      }
    }
     Debug.Log((Time.realtimeSinceStartup - startTime).ToString("0.000000"));

    startTime = Time.realtimeSinceStartup;
    for (int i = 0; i < CheckCount; i++) {
      // Compares the serialized field b with null on every iteration.
      if (b == null) {
        count++;
      }
    }
    Debug.Log((Time.realtimeSinceStartup - startTime).ToString("0.000000"));
  }
}
