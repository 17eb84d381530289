/*
 * Turns health and shield changes of a child stat entity into one-shot events. The first loss of
 * either fires OnFirstHit. Health falling to or below each configured fraction of HealthMax fires
 * the matching dialogue event once. The flags are serialized and never reset, so each of these
 * events fires at most once per component instance. Death is forwarded every time OnDied is
 * raised.
 */
using UnityEngine;
using UnityEngine.Events;

using StatSystem;

public class LeaStatChangeEvents : MonoBehaviour
{
	[Header("Read-only")]
	[SerializeField]
	bool _wasHit;
	[SerializeField]
	bool _firstDialoguePlayed;
	[SerializeField]
	bool _secondDialoguePlayed;

	[SerializeField]
	DestroyableStatEntity _destroyableStatEntity;

	[Range(0, 1)]
	public float FirstDialogueHPPercentage = 0.5f;
	[Range(0, 1)]
	public float SecondDialogueHPPercentage = 0.1f;

	public UnityEvent OnFirstHit = new UnityEvent();
	public UnityEvent OnFirstDialogue = new UnityEvent();
	public UnityEvent OnSecondDialogue = new UnityEvent();
	public UnityEvent OnDied = new UnityEvent();

	void OnEnable()
	{
		if (_destroyableStatEntity == null)
			_destroyableStatEntity = GetComponentInChildren<DestroyableStatEntity>(true);

		_destroyableStatEntity.OnHealthChanged.AddListener(OnHealthChangedListener);
		_destroyableStatEntity.OnShieldChanged.AddListener(OnShieldChangedListener);
		_destroyableStatEntity.OnDied.AddListener(OnDiedListener);
	}

	void OnDisable()
	{
		_destroyableStatEntity.OnHealthChanged.RemoveListener(OnHealthChangedListener);
		_destroyableStatEntity.OnShieldChanged.RemoveListener(OnShieldChangedListener);
	}

	void OnShieldChangedListener(DestroyableStatEntity destroyableStatEntity, float oldValue, float newValue)
	{
		// Only decreases count as hits; refills are ignored.
		if (newValue < oldValue)
		{
			if (!_wasHit)
			{
				_wasHit = true;

				OnFirstHit.Invoke();
				Debug.Log("FirstHit");
			}
		}
	}

	void OnHealthChangedListener(DestroyableStatEntity destroyableStatEntity, float oldValue, float newValue)
	{
		if (newValue < oldValue)
		{
			if (!_wasHit)
			{
				_wasHit = true;

				OnFirstHit.Invoke();
				Debug.Log("FirstHit");
			}

			// Both thresholds are checked on the same change, so one large hit can fire both
			// dialogues; HealthMax 100 dropping to 8 gives 0.08, which is at or below both 0.5 and
			// 0.1.
			if (!_firstDialoguePlayed && FirstDialogueHPPercentage >= (newValue / destroyableStatEntity.HealthMax))
			{
				_firstDialoguePlayed = true;

				OnFirstDialogue.Invoke();
				Debug.Log("FirstDialogue");
			}

			if (!_secondDialoguePlayed && SecondDialogueHPPercentage >= (newValue / destroyableStatEntity.HealthMax))
			{
				_secondDialoguePlayed = true;

				OnSecondDialogue.Invoke();
				Debug.Log("SecondDialogue");
			}
		}
	}

	void OnDiedListener(DestroyableStatEntity destroyableStatEntity)
	{
		OnDied.Invoke();
		Debug.Log("OnDied");
	}
}
