/*
 * Keeps a 2D rigidbody following the camera's translation transform and mixes the ambience zones
 * that the rigidbody's triggers report. Entering a trigger registers its zone and starts it.
 * Leaving a trigger goes through an exit component that names its zone, which then stops that zone
 * and drops it from the list. Whenever the body moves or a zone is added, each entered zone's
 * volume factor at the body position is divided by the sum of all factors, so the nonzero targets
 * add up to one. On a scene change the camera is cached again and destroyed zones are pruned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class AudioAmbienceManager : MonoBehaviour
{
   [Header("Edit Time")] public Rigidbody2D MyRigidbody;
   [Header("Run Time")] public Transform FollowTransform;

   public List<AudioAmbienceZone> EnteredAmbienceZoneList = new List<AudioAmbienceZone>();

   private void Start()
   {
      // Subscribes through the loading state so the follow target and zone list are refreshed
      // after each scene change.
      GameStateLoading loadingState = GameLogic.Instance.GetState<GameStateLoading>();
      loadingState.OnSceneChangedEvent.AddListener(OnSceneChangedListener);
      CacheFollowTransform();
   }

   private void CacheFollowTransform()
   {
      if (CameraManager.Instance != null)
      {
         FollowTransform = CameraManager.Instance.TranslationTransform;
         this.enabled = true;
      }
      else
      {
         Debug.LogWarning("CameraManager is null, turning off AudioAmbienceManager!");
         // Disabling the component stops FixedUpdate, so the body stops following anything.
         this.enabled = false;
      }
   }

   private void OnSceneChangedListener(Scene oldScene, Scene newScene)
   {
      CacheFollowTransform();
      // Iterates backwards so RemoveAt does not shift entries not yet visited; zones destroyed by
      // Unity compare equal to null here.
      for (int i = EnteredAmbienceZoneList.Count - 1; i >= 0; i--)
      {
         if (EnteredAmbienceZoneList[i] == null)
            EnteredAmbienceZoneList.RemoveAt(i);
      }
   }

   private void FixedUpdate()
   {
      if (Time.timeScale > 0f && FollowTransform != null)
      {
         Vector2 pos = FollowTransform.position;
         // Volumes are recomputed only when the position actually changes, not on every physics
         // step.
         if (pos != MyRigidbody.position)
         {
		    MyRigidbody.MovePosition(pos);
            UpdateVolumes();
         }
      }
   }


   private void UpdateVolumes()
   {
      List<float> factors = new List<float>();
      float sumFactors = 0f;
      Vector2 curPos = MyRigidbody.position;
      for (int i = 0; i < EnteredAmbienceZoneList.Count; i++)
      {
         float f = EnteredAmbienceZoneList[i].GetVolumeFactor(curPos);

         factors.Add(f);
         sumFactors += f;
      }

      for (int i = 0; i < EnteredAmbienceZoneList.Count; i++)
      {
         // Factors 0, 1 and 3 give targets 0, 0.25 and 0.75; a zero factor is set directly, which
         // also avoids dividing by a zero sum.
         if (factors[i] == 0f)
         {
            EnteredAmbienceZoneList[i].SetTargetVolume(0f);
         }
         else
         {
            EnteredAmbienceZoneList[i].SetTargetVolume(factors[i] / sumFactors);
         }
      }
   }

   private void OnTriggerEnter2D(Collider2D collider)
   {
      AudioAmbienceZone ambienceZone = collider.GetComponent<AudioAmbienceZone>();
      if (ambienceZone != null && !EnteredAmbienceZoneList.Contains(ambienceZone))
      {
         EnteredAmbienceZoneList.Add(ambienceZone);
         ambienceZone.StartPlaying();

         UpdateVolumes();
      }
   }

   private void OnTriggerExit2D(Collider2D collider)
   {
      AudioAmbienceZoneExit ambienceZone = collider.GetComponent<AudioAmbienceZoneExit>();
      if (ambienceZone != null)
      {
         ambienceZone.Zone.StopPlaying();
         EnteredAmbienceZoneList.Remove(ambienceZone.Zone);
      }
   }
}
