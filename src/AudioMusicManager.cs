using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioMusicManager : MonoBehaviour
{
	[Header("Edit-Time Sources")]
	public List<AudioSource> AudioSources = new List<AudioSource>();

	[Header("Runtime - Do not edit!")]
	public int CurrentPlayingIndex = 0;

	[Header("Properties")]
	public float DefaultCrossFadeTime = 1f;
	public bool KeepDSTSample = true;
	public bool IsCrossfading = false;

	public AudioClipPlayData LastACPD = null;



	public void StopMusic()
	{
		for (int i = 0; i < AudioSources.Count; i++)
		{
			AudioSources[i].Stop();
		}
		LastACPD = null;
	}

	public void PlayMusic(AudioClip clip, AudioClipPlayData data)
	{
		LastACPD = data;

		AudioSource source = AudioSources[CurrentPlayingIndex];
		source.clip = clip;
		source.volume = data.Volume;
		source.pitch = data.FinalPitch;
		source.loop = true;

		AudioMixerDataManager.AudioMixerGroupData d = AudioMixerDataManager.Instance.GetAudioMixerGroupDataByID(data.AudioMixerGroupID);
		source.outputAudioMixerGroup = d.Group;

		source.Play();
	}

	[ContextMenu("CrossFadeStop")]
	public void CrossFadeStop()
	{
		CrossFadeMusic(null, null, -1f);
	}

	public void CrossFadeMusic(AudioClip clip, AudioClipPlayData data, float time = -1f)
	{
		if (LastACPD == data && data != null)
		{
			Debug.LogWarning("AudioMusicManager.CrossFadeMusic - denied playing the same ACPD as the current one: \"" + data.name + "\"", data);
			return;
		}
		LastACPD = data;

		_crossfadeClip = clip;
		_crossfadeData = data;
		if (time > 0f)
			_crossfadeTime = time;
		else
			_crossfadeTime = DefaultCrossFadeTime;

		if (IsCrossfading)
		{
			StopCoroutine("CrossFadeCoroutine");
			IsCrossfading = false;
		}

		StartCoroutine("CrossFadeCoroutine");
	}

	AudioClip _crossfadeClip;
	AudioClipPlayData _crossfadeData;
	float _crossfadeTime;

	IEnumerator CrossFadeCoroutine()
	{
		IsCrossfading = true;

		float t = 0f;
		int nextPlayingIndex = (CurrentPlayingIndex + 1) % AudioSources.Count;

		AudioSource nextSource = AudioSources[nextPlayingIndex];
		AudioSource currentSource = AudioSources[CurrentPlayingIndex];

		nextSource.clip = _crossfadeClip;
		nextSource.volume = 0f;
		nextSource.pitch = _crossfadeData == null ? 1f : _crossfadeData.FinalPitch;
		nextSource.loop = true;

		if (LastACPD != null)
		{
			AudioMixerDataManager.AudioMixerGroupData d = AudioMixerDataManager.Instance.GetAudioMixerGroupDataByID(LastACPD.AudioMixerGroupID);
			nextSource.outputAudioMixerGroup = d.Group;
		}

		if (nextSource.clip != null)
		{
			if (KeepDSTSample)
			{
				nextSource.timeSamples = currentSource.timeSamples % nextSource.clip.samples;
			}
			nextSource.Play();
		}

		float currentSourceMaxVolume = currentSource.volume;
		float nextSourceMaxVolume = _crossfadeData == null ? 1f : _crossfadeData.Volume;

		while (t < _crossfadeTime)
		{
			float r = t / _crossfadeTime;
			currentSource.volume = (1 - r) * currentSourceMaxVolume;
			nextSource.volume = r * nextSourceMaxVolume;
			t += Time.unscaledDeltaTime;
			yield return null;
		}

		currentSource.volume = 0f;
		nextSource.volume = nextSourceMaxVolume;

		CurrentPlayingIndex = nextPlayingIndex;
		IsCrossfading = false;
	}
}
