/*
 * Pressing R flips IsInvulnerableOverride on the assigned Entity.
 */
using UnityEngine;
using StatSystem;

public class Test_ToggleInvulnerableOverride : MonoBehaviour {
  public DestroyableStatEntity Entity;

  private void Update() {
    if (Input.GetKeyDown(KeyCode.R)) {
      Entity.IsInvulnerableOverride = !Entity.IsInvulnerableOverride ;
    }
  }
}
