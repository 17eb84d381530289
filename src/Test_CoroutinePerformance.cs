/*
 * Times the start of CheckCount trivial coroutines. Key 1 starts them from an IEnumerator and key
 * 2 by method name, and Update logs the elapsed realtime once count reaches CheckCount.
 */
using UnityEngine;
using System.Collections;

public class Test_CoroutinePerformance : MonoBehaviour {
  public int CheckCount = 100;
  public int count;
  private float startTime;

  private IEnumerator C() {
    count++;
    yield break;
  }

  private void Update() {
    if (Input.GetKeyDown(KeyCode.Alpha1)) {
      TestCoroutine1();
    }
    if (Input.GetKeyDown(KeyCode.Alpha2)) {
      TestCoroutine2();
    }

    // Checked after the key handling in the same Update. Each C increments count as soon as it is
    // started, so the time logged covers only the start loop.
    if (count == CheckCount) {
      Debug.Log((Time.realtimeSinceStartup - startTime).ToString("0.000000"));
      count = 0;
    }
  }

  private void TestCoroutine1() {
    startTime = Time.realtimeSinceStartup;
    for (int i = 0; i < CheckCount; i++) {
      StartCoroutine(C());
    }
  }

  private void TestCoroutine2() {
    startTime = Time.realtimeSinceStartup;
    for (int i = 0; i < CheckCount; i++) {
      StartCoroutine("C");
    }
  }
}
