/*
 * Scriptable asset holding variants of one sound; GetClip hands them out in round-robin order,
 * e.g. with three clips it yields 0, 1, 2, 0 and so on.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Data/Audio/AudioClipData", fileName = "AudioClipData")]
public class AudioClipData : ScriptableObject
{
    [Header("ID used on clip-playing object")]
    public string ID;

	// Clips
	//-------------
    public List<AudioClip> Clips = new List<AudioClip>();
    
	/// <summary>
	/// Not serialized, so the rotation is not saved with the asset and starts again from the first
	/// clip.
	/// </summary>
	[System.NonSerialized]
    private int LastSample;

	public AudioClip GetClip()
	{
		if(Clips == null || Clips.Count == 0)
		{
			Debug.LogError("No Clips Found");
			return null;
		}
		
		if(Clips.Count == 1)
		{
			return Clips[0];
		}

		int sample = LastSample;

		LastSample = (LastSample + 1) % Clips.Count;

		return Clips[sample];
	}
}
