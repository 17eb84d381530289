/*
 * Named group of clip sets; PlayRandom returns one set chosen uniformly, since the int overload of
 * Range excludes its upper bound.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Data/Themes/AudioClipDataPack", fileName = "AudioClipDataPack")]
public class AudioClipDataPack : ScriptableObject
{
    public string PackID;
    
    public List<AudioClipData> ClipList = new List<AudioClipData>();

    public AudioClipData PlayRandom()
    {
        return ClipList[UnityEngine.Random.Range(0, ClipList.Count)];
    }
}
