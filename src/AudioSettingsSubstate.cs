/*
 * Settings page for audio volumes and a mute-in-background toggle. Each AudioSliderData ties one
 * slider to one or more mixer group IDs. Moving the slider applies the volume to every listed
 * group at once and flags a change. When the page opens, each slider is loaded from its first
 * group. When the page ends, changed sliders reapply their value, and if any slider or the toggle
 * changed, the audio manager saves once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AudioSettingsSubstate : BaseSettingsSubstate
{
	[System.Serializable]
	public class AudioSliderData
	{
		public Slider Slider;
		[SerializeField]
		private bool _hasChanged = false;
		public bool HasChanged
		{
			get { return _hasChanged; }
			set
			{
				_hasChanged = value;
			}
		}

		public List<string> AudioMixerGroupIDList = new List<string>();

		public void Setup()
		{
			this.Slider.onValueChanged.AddListener(OnSliderValueChanged);
		}

		public void SetInitialValue()
		{
			if (this.AudioMixerGroupIDList.Count == 0)
			{
				Debug.LogError("No audio mixer group IDs assigned!");
			}
			else
			{
				// Only the first ID sets the shown value; the other IDs in the list are not read
				// here.
				this.Slider.value = AudioRuntimeManager.Instance.GetAudioMixerGroupVolumeByID(this.AudioMixerGroupIDList[0], false);

			}
		}

		private void OnSliderValueChanged(float newValue)
		{
			// The flag is read by the page's SaveChanges to decide whether a save is needed.
			this._hasChanged = true;
			for (int i = 0; i < this.AudioMixerGroupIDList.Count; i++)
			{
				AudioRuntimeManager.Instance.SetAudioMixerGroupVolumeByID(this.AudioMixerGroupIDList[i], newValue, true);
			}
		}

		public void SaveChanges()
		{
			if (this._hasChanged)
			{
				this._hasChanged = false;
				float value = this.Slider.value;
				for (int i = 0; i < this.AudioMixerGroupIDList.Count; i++)
				{
					AudioRuntimeManager.Instance.SetAudioMixerGroupVolumeByID(this.AudioMixerGroupIDList[i], value, true);
				}
			}
		}
	}

	[Header("Other Settings")]
	public UIHorizontalSelector MuteInBackgroundSelector;
	public bool _didMuteInBackgroundChange = false;

	[Header("Audio Settings Substate Properties")]
	public List<AudioSliderData> AudioSliders = new List<AudioSliderData>();

	public override void OnBack()
	{
		
	}

	private void Setup()
	{
		for (int i = 0; i < this.AudioSliders.Count; i++)
		{
			this.AudioSliders[i].Setup();
		}
	}

	private void SetInitialValue()
	{
		for (int i = 0; i < this.AudioSliders.Count; i++)
		{
			this.AudioSliders[i].SetInitialValue();
		}
	}


	private void SaveChanges()
	{
		bool saveNeeded = false;
		for (int i = 0; i < this.AudioSliders.Count; i++)
		{
			// HasChanged is read before SaveChanges resets it; swapping these two lines would lose
			// the flag.
			saveNeeded |= this.AudioSliders[i].HasChanged;
			this.AudioSliders[i].SaveChanges();
		}

		if (_didMuteInBackgroundChange)
		{
			_didMuteInBackgroundChange = false;
			saveNeeded = true;
		}

		if (saveNeeded)
		{
			AudioRuntimeManager.Instance.Save();
		}
	}

	public override void Initialize(AbstractStateContainer container)
	{
		base.Initialize(container);
		Setup();

		// With no saved value the default is 1. Any value above 0 means mute-in-background is on,
		// shown as selector state 0; otherwise the selector shows state 1. The NoEvent setter
		// keeps this from counting as a user change.
		float value = AudioRuntimeManager.Instance.TryGetSavedAudioVolume(AudioRuntimeManager.Instance.MuteInBackgroundParameterName, 1f);
		bool muteInBackground = value > 0;
		this.MuteInBackgroundSelector.SetCurrentStateNoEvent(muteInBackground ? 0 : 1);
		MuteInBackgroundSelector.OnStateChange.AddListener(OnMuteInBackgroundStateChangedListener);
	}

	private void OnMuteInBackgroundStateChangedListener(int newState)
	{
		this._didMuteInBackgroundChange = true;
		// State 0 stores 1f and any other state stores 0f, matching how Initialize reads the value
		// back.
		AudioRuntimeManager.Instance.SetSavedAudioVolume(AudioRuntimeManager.Instance.MuteInBackgroundParameterName, newState == 0 ? 1f : 0f);
	}

	public override void OnStateStart(AbstractMachineState lastState)
	{
		// Sliders are reloaded from the current mixer volumes on every opening.
		SetInitialValue();
		base.OnStateStart(lastState);
	}

	public override void OnStateEnd(AbstractMachineState nextState)
	{
		base.OnStateEnd(nextState);
		SaveChanges();
	}
}
