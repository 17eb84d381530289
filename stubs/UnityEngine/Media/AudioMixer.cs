// Stand-in for Unity's UnityEngine.Audio mixer assets: AudioMixer keeps the values set on its exposed
// parameters (the asset may declare defaults), AudioMixerSnapshot.TransitionTo records on its mixer
// the last snapshot transitioned to; nothing is mixed. Asset form:
// { "$type": "AudioMixer", "Parameters": [ { "name": "MasterVolume", "value": 0 } ],
//   "Snapshots": [ { "$type": "AudioMixerSnapshot", "name": "Paused" } ] }
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    public class AudioMixer : Object
    {
        /// <summary>Stand-in only: an exposed parameter and its value before anything sets it.</summary>
        [Serializable]
        public class ExposedParameter
        {
            public string name;
            public float value;
        }

        public AudioMixerUpdateMode updateMode;
        private List<ExposedParameter> _parameters = new List<ExposedParameter>();
        private List<AudioMixerSnapshot> _snapshots = new List<AudioMixerSnapshot>();
        [NonSerialized] private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        /// <summary>Stand-in only: the exposed parameters the asset declares, with their defaults.</summary>
        public List<ExposedParameter> Parameters
        {
            get { return _parameters; }
            set { _parameters = value ?? new List<ExposedParameter>(); }
        }

        /// <summary>Stand-in only: the snapshots the asset declares; each one's audioMixer is this mixer.</summary>
        public List<AudioMixerSnapshot> Snapshots
        {
            get { return _snapshots; }
            set
            {
                _snapshots = value ?? new List<AudioMixerSnapshot>();
                foreach (AudioMixerSnapshot s in _snapshots)
                    if (s != null) s.audioMixer = this;
            }
        }

        /// <summary>Stand-in only: the snapshot last transitioned to (AudioMixerSnapshot.TransitionTo) and its time.</summary>
        public AudioMixerSnapshot LastSnapshot { get; internal set; }
        public float LastTransitionTime { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            if (name == null) return false;
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (name != null && _values.TryGetValue(name, out value)) return true;
            foreach (ExposedParameter p in _parameters)
                if (p != null && p.name == name) { value = p.value; return true; }
            value = 0f;
            return false;
        }
    }

    public class AudioMixerGroup : Object
    {
        private AudioMixer _audioMixer;

        /// <summary>The mixer this group belongs to; settable so an asset can name it.</summary>
        public AudioMixer audioMixer { get { return _audioMixer; } set { _audioMixer = value; } }
    }

    public class AudioMixerSnapshot : Object
    {
        private AudioMixer _audioMixer;

        /// <summary>The mixer this snapshot belongs to; settable so an asset can name it (it joins the mixer's Snapshots).</summary>
        public AudioMixer audioMixer
        {
            get { return _audioMixer; }
            set
            {
                _audioMixer = value;
                if (!ReferenceEquals(value, null) && !value.Snapshots.Contains(this)) value.Snapshots.Add(this);
            }
        }

        public void TransitionTo(float timeToReach)
        {
            if (_audioMixer == null) return;
            _audioMixer.LastSnapshot = this;
            _audioMixer.LastTransitionTime = timeToReach;
        }
    }
}
