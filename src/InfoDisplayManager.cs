/*
 * Shows three kinds of on-screen messages from one persistent singleton: notifications that are
 * queued and played one at a time, an info panel whose new content replaces the old, and headers
 * that stay until hidden. Instance uses an existing manager or instantiates the prefab from
 * Resources, and OnEnable destroys any second copy. Initialize runs once, keeps the object across
 * scene loads and starts MainRoutine, which creates the notification and info views under
 * DisplayTransform and then drains the queue. Game state, playing substate and run events switch
 * canvas visibility. A panel appears by moving its anchoredPosition up by its height plus an
 * offset along PopUpCurve over PanelEntranceTime, and disappears by the reverse motion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InfoDisplayManager : MonoBehaviour
{
	/// <summary>
	/// Payload shared by notifications, the info panel and the info header; UINotification.Setup
	/// reads every field.
	/// </summary>
	[Serializable]
	public struct NotificationData
	{
		public string Text;

		/// <summary>
		/// Seconds a queued notification stays fully up between its entrance and its exit; the info
		/// panel and the header ignore it.
		/// </summary>
		public float RemainTime;

		public Sprite Image;

		/// <summary>
		/// A negative value hides the progress bar; the display methods default to -1.
		/// </summary>
		public float Progress;

		/// <summary>
		/// Copied to the view canvas sortingOrder.
		/// </summary>
		public int SortOrder;
	}

	/// <summary>
	/// Set by PreloadInstance or by the first enabled manager, and cleared in OnDestroy only when
	/// it points at this object.
	/// </summary>
	private static InfoDisplayManager _instance;

	public UINotification NotificationPrefab;

	public UINotification InfoPrefab;

	public Canvas MainCanvas;

	public Canvas ContentCanvas;

	public Transform DisplayTransform;

	public UINotification InfoHeaderDisplay;

	public RectTransform MarkerTransform;

	/// <summary>
	/// Mirrors whether the important header is active; Initialize reads it from the object's active
	/// state.
	/// </summary>
	private bool _isImportantHeaderDisplayed;

	public Canvas ImportantHeaderDisplay;

	public TMP_Text ImportantHeaderText;

	[Header("Sector Cleared")]
	public Animator SectorClearedAnimator;

	public float PanelEntranceTime = 0.25f;

	public AnimationCurve PopUpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	public TimeType NotificationAnimationTimeType = TimeType.Realtime;

	public TimeType InfoAnimationTimeType = TimeType.Realtime;

	/// <summary>
	/// Base rise in units added to a panel's own height; the info panel always uses it, while
	/// notifications use _footerHeight instead.
	/// </summary>
	public float InfoRectHeightOffset = 400f;

	[Header("Audio")]
	public AudioClipPlayData InfoPanelEntranceACDP;

	public AudioClipPlayData NotificationEntranceACDP;

	private UINotification _notificationInstance;

	private RectTransform _notificationRectTransform;

	private Canvas _notificationCanvas;

	private UINotification _infoInstance;

	private RectTransform _infoRectTransform;

	private Canvas _infoCanvas;

	private Coroutine _mainCoroutine;

	private bool _isInfoHeaderDisplayed;

	private bool _isInfoMessageDisplayed;

	/// <summary>
	/// Filled by DisplayNotification and emptied only by MainRoutine, first in first out.
	/// </summary>
	private Queue<NotificationData> _notificationQueue = new Queue<NotificationData>();

	private bool _isInitialized;

	/// <summary>
	/// Running slide-out of the info panel started by HideInfoPanel; SetShowCanvas and an immediate
	/// hide stop it and snap the panel back to zero.
	/// </summary>
	private Coroutine _infoExitCoroutine;

	public ExternalCallTrigger OnSectorClearedTrigger = new ExternalCallTrigger();

	/// <summary>
	/// Set on quit so that OnDestroy skips unsubscribing from GameLogic.
	/// </summary>
	private bool _isQuitting;

	public static string ResourcePath = "InfoDisplayManager";

	public static InfoDisplayManager RawInstance => _instance;

	/// <summary>
	/// Lazy accessor: calls PreloadInstance when no instance is set and logs a warning if there is
	/// still none, so callers can receive null.
	/// </summary>
	public static InfoDisplayManager Instance
	{
		get
		{
			if (_instance == null)
			{
				PreloadInstance();
			}
			if (_instance == null)
			{
				Debug.LogWarning("Instance is null");
			}
			return _instance;
		}
	}

	/// <summary>
	/// Rise used for notifications, so they sit above the info panel while it is shown. With
	/// InfoRectHeightOffset 400 and an info panel 120 tall this gives 520; EntranceRoutine then
	/// adds the notification's own height, 80 for example, for a final rise of 600 times the curve
	/// end value.
	/// </summary>
	private float _footerHeight
	{
		get
		{
			if (_isInfoMessageDisplayed)
			{
				return _infoRectTransform.rect.height + InfoRectHeightOffset;
			}
			return InfoRectHeightOffset;
		}
	}

	/// <summary>
	/// Uses a manager already in the scene, otherwise instantiates the prefab loaded from
	/// ResourcePath. Initialize is guarded by _isInitialized, so calling it here as well as from
	/// OnEnable sets things up only once.
	/// </summary>
	public static void PreloadInstance()
	{
		_instance = UnityEngine.Object.FindObjectOfType<InfoDisplayManager>();
		if (_instance == null)
		{
			_instance = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(ResourcePath))).GetComponent<InfoDisplayManager>();
			_instance.Initialize();
		}
	}

	private void OnEnable()
	{
		// Keeps a single manager: a second one destroys its own GameObject and does no setup.
		if (_instance != null && _instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		_instance = this;
		Initialize();
		// The main canvas follows the runtime ShowGameplayUI setting.
		if (MainCanvas.enabled != RuntimeGameplaySettings.Instance.ShowGameplayUI)
		{
			MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;
		}
	}

	/// <summary>
	/// The guard means MainRoutine is started and the listeners are added once per manager, however
	/// often OnEnable runs.
	/// </summary>
	private void Initialize()
	{
		if (!_isInitialized)
		{
			_isInitialized = true;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			_mainCoroutine = StartCoroutine(MainRoutine());
			RunManager.OnRunStarted.AddListener(RunStartedListener);
			RunManager.OnRunPaused.AddListener(RunPausedListener);
			RunManager.OnRunEnded.AddListener(RunEndedListener);
			_isImportantHeaderDisplayed = ImportantHeaderDisplay.gameObject.activeSelf;
			GameLogic.Instance.OnStateChanged.AddListener(StateChangeListener);
			GameLogic.Instance.GetState<GameStatePlaying>().OnSubstateChanged.AddListener(PlayingSubstateChangeListener);
		}
	}

	private void OnApplicationQuit()
	{
		_isQuitting = true;
	}

	private void OnDestroy()
	{
		if (!_isQuitting)
		{
			GameLogic.Instance.OnStateChanged.RemoveListener(StateChangeListener);
			GameLogic.Instance.GetState<GameStatePlaying>().OnSubstateChanged.RemoveListener(PlayingSubstateChangeListener);
		}
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// The main canvas is shown only in the playing state, and then only if gameplay UI is enabled
	/// in settings.
	/// </summary>
	private void StateChangeListener(AbstractMachineState arg1, AbstractMachineState arg2)
	{
		if (arg2 is GameStatePlaying)
		{
			MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;
		}
		else
		{
			MainCanvas.enabled = false;
		}
	}

	private void PlayingSubstateChangeListener(AbstractMachineState prev, AbstractMachineState next)
	{
		// Entering travel clears both headers, stops the notification loop and resets the
		// sector-cleared animator to its default state before hiding the canvas.
		if (next is TravellingPlayingSubstate)
		{
			HideInfoHeader();
			HideImportantHeader();
			HideNotificationImmediate();
			SectorClearedAnimator.Rebind();
			MainCanvas.enabled = false;
		}
		else if (prev is TravellingPlayingSubstate)
		{
			// Leaving travel restores the canvas and restarts MainRoutine if it was stopped; the
			// views created earlier are reused.
			MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;
			if (_mainCoroutine == null)
			{
				_mainCoroutine = StartCoroutine(MainRoutine());
			}
		}
	}

	/// <summary>
	/// Stops the notification loop mid-animation and snaps the view back to its rest position at
	/// zero; anything still queued waits until MainRoutine starts again.
	/// </summary>
	public void HideNotificationImmediate()
	{
		StopCoroutine(_mainCoroutine);
		_mainCoroutine = null;
		_notificationRectTransform.anchoredPosition = Vector2.zero;
	}

	private void RunStartedListener()
	{
		SetShowCanvas(state: true);
	}

	private void RunEndedListener(RunManager.RunResult obj)
	{
		// A run that ends by quitting the application leaves the content canvas as it is.
		if (obj != RunManager.RunResult.ApplicationQuit)
		{
			SetShowCanvas(state: false);
		}
	}

	private void RunPausedListener(bool obj)
	{
		// Pausing hides the content canvas, and resuming shows it.
		SetShowCanvas(!obj);
	}

	public void SetMarker(bool isShown)
	{
		MarkerTransform.gameObject.SetActive(isShown);
	}

	/// <summary>
	/// Only enqueues; the notification appears when MainRoutine reaches it, after all earlier ones
	/// have played out.
	/// </summary>
	public void DisplayNotification(string text, Sprite image = null, float progress = -1f, float remainTime = 2f, int sortOrder = -1)
	{
		NotificationData item = new NotificationData
		{
			Text = text,
			RemainTime = remainTime,
			Image = image,
			Progress = progress,
			SortOrder = sortOrder
		};
		_notificationQueue.Enqueue(item);
	}

	/// <summary>
	/// Starts its own coroutine for each call, so the panel shows right away, sliding out any
	/// current content first.
	/// </summary>
	public void DisplayInfoPanel(string text, Sprite image = null, float progress = -1f, float remainTime = 2f, int sortOrder = -1)
	{
		NotificationData data = new NotificationData
		{
			Text = text,
			RemainTime = remainTime,
			Image = image,
			Progress = progress,
			SortOrder = sortOrder
		};
		StartCoroutine(InfoPanelRoutine(data));
	}

	public void DisplayImportantHeader()
	{
		ImportantHeaderDisplay.gameObject.SetActive(value: true);
		_isImportantHeaderDisplayed = true;
	}

	public void HideImportantHeader()
	{
		_isImportantHeaderDisplayed = false;
		ImportantHeaderDisplay.gameObject.SetActive(value: false);
	}

	public void DisplayInfoHeader(string text, Sprite image = null, float progress = -1f, float remainTime = 2f, int sortOrder = -1)
	{
		if (!_isInfoHeaderDisplayed)
		{
			InfoHeaderDisplay.gameObject.SetActive(value: true);
			_isInfoHeaderDisplayed = true;
		}
		// Unlike notifications, the header is set up at once and stays until HideInfoHeader is
		// called; RemainTime has no effect here.
		InfoHeaderDisplay.Setup(new NotificationData
		{
			Text = text,
			RemainTime = remainTime,
			Image = image,
			Progress = progress,
			SortOrder = sortOrder
		});
	}

	public void HideInfoHeader()
	{
		if (_isInfoHeaderDisplayed)
		{
			InfoHeaderDisplay.gameObject.SetActive(value: false);
			_isInfoHeaderDisplayed = false;
		}
	}

	public void UpdateInfoProgress(float p)
	{
		// The info and notification views exist only once MainRoutine has started.
		_infoInstance.UpdateProgress(p);
	}

	public void UpdateNotificationProgress(float p)
	{
		_notificationInstance.UpdateProgress(p);
	}

	/// <summary>
	/// Shows or hides the content canvas; an info slide-out still running is cancelled and the
	/// panel snapped to zero either way.
	/// </summary>
	public void SetShowCanvas(bool state)
	{
		ContentCanvas.enabled = state;
		if (_infoExitCoroutine != null)
		{
			StopCoroutine(_infoExitCoroutine);
			_infoExitCoroutine = null;
			_infoRectTransform.anchoredPosition = Vector2.zero;
		}
	}

	public void HideInfoPanel(bool immidiate = false)
	{
		// An immediate hide stops any slide-out and snaps the panel to its rest position at zero.
		if (immidiate)
		{
			if (_infoExitCoroutine != null)
			{
				StopCoroutine(_infoExitCoroutine);
			}
			_infoExitCoroutine = null;
			_infoRectTransform.anchoredPosition = Vector2.zero;
		}
		else if (_isInfoMessageDisplayed)
		{
			// The panel animates out only while the content canvas is visible; on a hidden canvas
			// it is snapped down. The callback clears _infoExitCoroutine when the slide-out ends
			// on its own.
			if (ContentCanvas.enabled && !immidiate)
			{
				_infoExitCoroutine = StartCoroutine(ExitRoutine(_infoRectTransform, InfoRectHeightOffset, InfoAnimationTimeType, delegate
				{
					_infoExitCoroutine = null;
				}));
			}
			else
			{
				_infoRectTransform.anchoredPosition = Vector2.zero;
			}
			_isInfoMessageDisplayed = false;
		}
	}

	private IEnumerator MainRoutine()
	{
		// Views are created only on the first run; a restarted MainRoutine keeps the existing
		// ones. Each view gets overrideSorting so that NotificationData.SortOrder takes effect.
		if (_notificationInstance == null)
		{
			_notificationInstance = UnityEngine.Object.Instantiate(NotificationPrefab, DisplayTransform);
			_notificationRectTransform = _notificationInstance.transform as RectTransform;
			_notificationCanvas = _notificationInstance.GetComponent<Canvas>();
			_notificationCanvas.overrideSorting = true;
			_notificationRectTransform.localScale = Vector3.one;
			_notificationRectTransform.anchoredPosition = Vector2.zero;
		}
		if (_infoInstance == null)
		{
			_infoInstance = UnityEngine.Object.Instantiate(InfoPrefab, DisplayTransform);
			_infoRectTransform = _infoInstance.transform as RectTransform;
			_infoCanvas = _infoInstance.GetComponent<Canvas>();
			_infoCanvas.overrideSorting = true;
			_infoRectTransform.localScale = Vector3.one;
			_infoRectTransform.anchoredPosition = Vector2.zero;
		}
		// Waits one frame after creating the views before taking the first queued item.
		yield return null;
		while (true)
		{
			// With a game-time animation clock, nothing is dequeued while timeScale is 0, so
			// queued notifications wait until time runs again.
			bool rightTime = NotificationAnimationTimeType == TimeType.Realtime || Time.timeScale > 0f;
			if (rightTime && _notificationQueue.Count > 0)
			{
				NotificationData notificationData = _notificationQueue.Dequeue();
				_notificationInstance.Setup(notificationData);
				// Yielding the nested routine plays the whole entrance, hold and exit before the
				// next item is dequeued.
				yield return NotificationRoutine(notificationData.RemainTime);
			}
			else
			{
				yield return null;
			}
		}
	}

	private IEnumerator InfoPanelRoutine(NotificationData data)
	{
		// If content is already up, it slides out first, and the flag stays true throughout.
		if (_isInfoMessageDisplayed)
		{
			yield return ExitRoutine(_infoRectTransform, InfoRectHeightOffset, InfoAnimationTimeType);
			_isInfoMessageDisplayed = true;
		}
		else
		{
			_isInfoMessageDisplayed = true;
		}
		_infoInstance.Setup(data);
		InfoPanelEntranceACDP.PlayClip();
		yield return EntranceRoutine(_infoRectTransform, InfoRectHeightOffset, InfoAnimationTimeType);
	}

	private IEnumerator NotificationRoutine(float remainTime)
	{
		NotificationEntranceACDP.PlayClip();
		// _footerHeight is read at the start of each slide, so the exit uses the info panel state
		// at that moment.
		yield return EntranceRoutine(_notificationRectTransform, _footerHeight, NotificationAnimationTimeType);
		yield return CoroutineUtil.WaitForSeconds(remainTime, NotificationAnimationTimeType);
		yield return ExitRoutine(_notificationRectTransform, _footerHeight, NotificationAnimationTimeType);
	}

	private IEnumerator EntranceRoutine(RectTransform target, float heightOffset = 0f, TimeType timeType = TimeType.Gametime)
	{
		// Elapsed time is summed from differences of the chosen clock, so progress follows that
		// clock and not the frame count. Example with PanelEntranceTime 0.25 and the default
		// linear curve: after 0.125 s the target is at half its height; the last step snaps to the
		// curve end in case the final frame overshoots.
		float height = target.rect.height + heightOffset;
		float time = 0f;
		float lastTime = timeType.Time();
		while (time < PanelEntranceTime)
		{
			yield return null;
			float now = timeType.Time();
			time += now - lastTime;
			lastTime = now;
			target.anchoredPosition = Vector2.up * PopUpCurve.Evaluate(time / PanelEntranceTime) * height;
		}
		target.anchoredPosition = Vector2.up * PopUpCurve.Evaluate(1f) * height;
	}

	private IEnumerator ExitRoutine(RectTransform target, float heightOffset = 0f, TimeType timeType = TimeType.Gametime, Action onDone = null)
	{
		// Mirror of EntranceRoutine: evaluates the curve from 1 down to 0 and ends at Evaluate(0)
		// times the height, which is 0 for the default curve, then calls onDone.
		float height = target.rect.height + heightOffset;
		float time = 0f;
		float lastTime = timeType.Time();
		while (time < PanelEntranceTime)
		{
			yield return null;
			float now = timeType.Time();
			time += now - lastTime;
			lastTime = now;
			target.anchoredPosition = Vector2.up * (PopUpCurve.Evaluate(1f - time / PanelEntranceTime) * height);
		}
		target.anchoredPosition = Vector2.up * PopUpCurve.Evaluate(0f) * height;
		if (onDone != null)
		{
			onDone();
		}
	}

	/// <summary>
	/// Shows the important header and fires the sector-cleared trigger; the header stays up until
	/// PlayingSubstateChangeListener hides it on entering travel.
	/// </summary>
	public void ShowSectorCleared()
	{
		DisplayImportantHeader();
		OnSectorClearedTrigger.Trigger();
	}
}
