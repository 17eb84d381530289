/*
 * Wraps one AudioSource with the string ID that the runtime manager looks it up by, forwarding
 * play and stop calls.
 */
using UnityEngine;

public class AudioSourceRuntime : MonoBehaviour
{
   public AudioSource AudioSource;
   public string ID = "DefaultID";
   public float DefaultVolume = 1f;


   /// <summary>
   /// The setter raises OnVolumeChanged only when the value differs, so assigning the same volume
   /// notifies no one.
   /// </summary>
   public float Volume
   {
      get => AudioSource.volume;
      set
      {
         if (value != AudioSource.volume)
         {
            AudioSource.volume = value;
            OnVolumeChanged.Invoke(value);
         }
      }
   }

   public SafeEvent<float> OnVolumeChanged = new SafeEvent<float>();

   public void PlayOneShot(AudioClip clip)
   {
      AudioSource.PlayOneShot(clip);
   }

   public void Play(AudioClip clip)
   {
      AudioSource.clip = clip;
      AudioSource.Play();
   }

   /// <summary>
   /// removeClip also clears the assigned clip after stopping.
   /// </summary>
   public void Stop(bool removeClip = false)
   {
      AudioSource.Stop();
      if(removeClip)
         AudioSource.clip = null;
   }
}
