using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemMatchTime : MonoBehaviour {
   public ParticleSystem System;
   
   /// <summary>
   /// Static and shared by all instances: the first enable records the start time, and later ones
   /// fast-forward to match it.
   /// </summary>
   private static float StaticSyncTime = -1f;

   public void Reset() {
      System = GetComponent<ParticleSystem>();
   }

   void OnEnable() {
      if (StaticSyncTime < 0f) {
         StaticSyncTime = Time.realtimeSinceStartup;
      } else {
         // This repeats the time elapsed since the first instance started, so every later
         // instance joins at the running phase.
         float syncDuration = Mathf.Repeat(Time.realtimeSinceStartup - StaticSyncTime, System.main.duration);
         System.Stop(withChildren: false);
         System.Simulate(syncDuration, withChildren: false, restart: true);
         System.time = syncDuration;
         System.Play(withChildren: false);
      }
   }
}
