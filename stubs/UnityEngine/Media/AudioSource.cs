// Stand-in for Unity's AudioSource: keeps its settings and a play position that advances in real
// time (times pitch) while playing; a non-looping clip stops when its length has passed. Nothing is
// heard. One-shots are recorded (OneShotsPlayed) so a test can see what was played.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        private float _volume = 1f;
        private float _pitch = 1f;
        private float _spatialBlend;
        private float _maxDistance = 500f;

        [NonSerialized] private bool _playing, _paused;
        [NonSerialized] private float _time;
        [NonSerialized] private readonly List<float> _oneShotsLeft = new List<float>();

        /// <summary>Stand-in only: every clip played with PlayOneShot on this source, in order.</summary>
        [NonSerialized] public readonly List<AudioClip> OneShotsPlayed = new List<AudioClip>();

        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public float pitch { get { return _pitch; } set { _pitch = Mathf.Clamp(value, -3f, 3f); } }
        public float spatialBlend { get { return _spatialBlend; } set { _spatialBlend = Mathf.Clamp01(value); } }
        public float maxDistance { get { return _maxDistance; } set { _maxDistance = Mathf.Max(value, 0f); } }

        public bool isPlaying { get { return !_paused && (_playing || _oneShotsLeft.Count > 0); } }

        /// <summary>Play position in seconds.</summary>
        public float time
        {
            get { return _time; }
            set { if (clip != null) _time = Mathf.Clamp(value, 0f, clip.length); }
        }

        /// <summary>Play position in samples of the clip.</summary>
        public int timeSamples
        {
            get { return clip == null ? 0 : (int)((double)_time * clip.frequency); }
            set { if (clip != null && clip.frequency > 0) time = (float)((double)value / clip.frequency); }
        }

        private bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play()
        {
            if (!CanPlay() || clip == null) return;
            if (_playing) _time = 0f;
            _playing = true;
            _paused = false;
        }

        public void Stop()
        {
            _playing = _paused = false;
            _time = 0f;
            _oneShotsLeft.Clear();
        }

        public void Pause() { if (_playing || _oneShotsLeft.Count > 0) _paused = true; }
        public void UnPause() { _paused = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (!CanPlay()) return;
            OneShotsPlayed.Add(clip);
            _oneShotsLeft.Add(clip.length);
        }

        internal void Advance(float dt)
        {
            if (_paused) return;
            // Negative pitch still moves the play position forward here, because only its size is
            // used; Unity plays the clip backward when pitch is negative.
            dt *= Mathf.Abs(_pitch);
            for (int i = _oneShotsLeft.Count - 1; i >= 0; i--)
            {
                _oneShotsLeft[i] -= dt;
                if (_oneShotsLeft[i] <= 0f) _oneShotsLeft.RemoveAt(i);
            }
            if (!_playing) return;
            if (clip == null) { _playing = false; _time = 0f; return; }
            _time += dt;
            if (_time < clip.length) return;
            if (loop) _time = clip.length > 0f ? Mathf.Repeat(_time, clip.length) : 0f;
            else { _playing = false; _time = 0f; }
        }

        internal override void EngineEnable()
        {
            MediaLoop.Ensure();
            MediaLoop.Sources.Add(this);
            if (playOnAwake && clip != null) Play();
        }

        internal override void EngineDisable()
        {
            Stop();
            MediaLoop.Sources.Remove(this);
        }

        internal override void EngineDestroy() { MediaLoop.Sources.Remove(this); }
    }

    public static class AudioSettings
    {
        /// <summary>The audio clock in seconds: it runs with real (unscaled) time.</summary>
        public static double dspTime { get { return Time.unscaledTime; } }
    }
}
