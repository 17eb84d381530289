using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenFadeManager : MonoBehaviour
{
	private static ScreenFadeManager _instance;

	[Header("Edit Time")]
	public CanvasGroup CanvasGroup;

	[Header("Run Time")]
	public bool UseUnscaledDeltaTime = true;
	public float DefaultFadeTime = 0.5f;

	[Header("Do Not Edit")]
	public FadeState CurrentFadeState = FadeState.Invisible;
	private float _fadeTime;
	private Action _callback;


	public static ScreenFadeManager RawInstance
	{
		get { return _instance; }
	}

	public static ScreenFadeManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ScreenFadeManager>();
				if (_instance == null)
				{
					LoadInstance();
				}
			}

			return _instance;
		}
	}

	public static void LoadInstance()
	{
		GameObject go = Instantiate(Resources.Load("ScreenFadeManager")) as GameObject;
		_instance = go.GetComponent<ScreenFadeManager>();
	}

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Debug.LogError("Duplicate Screen Fade Manager, destroying this one ", gameObject);
			Destroy(gameObject);
			return;
		}


		if (_instance == null)
		{
			_instance = this;
		}

		
		if (_instance.transform.parent == null)
		{
			DontDestroyOnLoad(_instance.gameObject);
		}
	}

	private void StopFadingCoroutine()
	{
		StopCoroutine("Fading");
	}

	public void StopFading(bool visible)
	{
		StopFadingCoroutine();
		if (visible)
		{
			CurrentFadeState = FadeState.Visible;
			CanvasGroup.alpha = 1;
		}
		else
		{
			CurrentFadeState = FadeState.Invisible;
			CanvasGroup.alpha = 0;
		}
	}

	public void FadeIn(float time = -1, Action callback = null)
	{
		if (CurrentFadeState == FadeState.FadingIn || CurrentFadeState == FadeState.Visible)
		{
			Debug.LogError("Screen is already in fading or visible");
			return;
		}

		StopFadingCoroutine();
		if (time < 0)
		{
			_fadeTime = DefaultFadeTime;
		}
		else
		{
			_fadeTime = time;
		}

		_callback = callback;

		CurrentFadeState = FadeState.FadingIn;
		StartCoroutine("Fading");
	}

	public void FadeOut(float time = -1, Action callback = null)
	{
		if (CurrentFadeState == FadeState.FadingOut || CurrentFadeState == FadeState.Invisible)
		{
			Debug.LogError("Screen is already in fading out or invisible");
			return;
		}

		StopFadingCoroutine();
		if (time < 0)
		{
			_fadeTime = DefaultFadeTime;
		}
		else
		{
			_fadeTime = time;
		}

		_callback = callback;

		CurrentFadeState = FadeState.FadingOut;
		StartCoroutine("Fading");
	}

	private IEnumerator Fading()
	{
		float startValue = CanvasGroup.alpha;

		float endValue = 0;
		if (CurrentFadeState == FadeState.FadingIn)
		{
			endValue = 1;
		}
		else if (CurrentFadeState == FadeState.FadingOut)
		{
			endValue = 0;
		}
		else
		{
			Debug.LogError("Invalid CurrentFadingState in coroutine " + CurrentFadeState);
		}
		
		float t = 0;
		if (_fadeTime > 0)
		{
			while (t <= _fadeTime)
			{
				float factor = t / _fadeTime;
				CanvasGroup.alpha = Mathf.Lerp(startValue, endValue, factor);
				if (UseUnscaledDeltaTime)
				{
					t += Time.unscaledDeltaTime;
				}
				else
				{
					t += Time.deltaTime;
				}

				yield return null;
			}
		}
		CanvasGroup.alpha = endValue;
		yield return null;
		
		CurrentFadeState = CurrentFadeState == FadeState.FadingIn ? FadeState.Visible : FadeState.Invisible;

		if (_callback != null)
		{
			_callback();
		}
	}

	public enum FadeState
	{
		FadingIn,
		Visible,
		FadingOut,
		Invisible
	}
}
