/*
 * TriggerMethod logs the given object's name, or "null" when it has none.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class Test_Trigger2DTrigger : MonoBehaviour {
  public void TriggerMethod(GameObject o) {
    Debug.Log("O " + (o == null ? "null" : o.name));
  }

  private void Start() {
    
  }

  private void Update() {
    
  }
}
