/*
 * Test component that records the occlusion flag passed by the data component. Each time it is
 * enabled, it logs that flag and then clears it.
 */
using UnityEngine;

public class TestIOcclusionActivatable : MonoBehaviour, IOcclusionActivatable
{
   public bool IsOcclusionActivated = false;
   
   public void SetOcclusionActivated(bool value)
   {
        IsOcclusionActivated = value;
   }
   
    public GameObject GetMyGameObject()
    {
        return gameObject;
    }

    void OnEnable()
    {
        if (IsOcclusionActivated)
        {
            Debug.Log(gameObject.name + " is occlusion activated", gameObject);
        }
        else
        {
            Debug.Log(gameObject.name + " is not occlusion activated", gameObject);
        }
        // The data component sets this flag before SetActive(true), so the log above shows it as
        // true for occlusion reactivation.
        IsOcclusionActivated = false;
    }
}
