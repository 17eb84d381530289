/*
 * Logs how many transforms lie under this object, itself and inactive children included.
 */
using UnityEngine;

public class Test_GameObjectCounter : MonoBehaviour
{
  [ContextMenu("Count Game Objects")]
  public void Count()
  {
    Transform[] transforms = GetComponentsInChildren<Transform>(true);
    Debug.Log("GameObject \"" + gameObject.name + "\" has " + transforms.Length + " subobjects including himself", gameObject);
  }
}
