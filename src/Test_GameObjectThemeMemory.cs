/*
 * Editor-callable probes that read GameObjectThemeDataManager's list size and look up one object
 * by ID.
 */
using Belvaren.Data.GameObjectTheme;
using UnityEngine;

public class Test_GameObjectThemeMemory : MonoBehaviour {
  public void UseGameObjectThemeInstance() {
    Debug.Log(GameObjectThemeDataManager.Instance.GameObjectThemeDataList.Count);
  }
  public void GetGameObjectByID() {
    GameObject go = GameObjectThemeDataManager.Instance.GetGameObjectByID("Test");
    Debug.Log("Test found " + (go != null));
  }
}
