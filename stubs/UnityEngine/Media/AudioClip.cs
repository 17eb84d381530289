// Stand-in for Unity's AudioClip: a blank clip whose length (and sample format) the asset gives,
// e.g. { "$type": "AudioClip", "length": 2.0 }; it holds no sound.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Seconds; settable so assets can give it.</summary>
        public float length { get; set; }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
        public int samples { get { return (int)System.Math.Round((double)length * frequency); } }
    }
}
