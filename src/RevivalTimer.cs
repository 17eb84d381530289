using System.Collections;
using UnityEngine;

/// <summary>
/// A plain class: the countdown runs as a coroutine on the host passed in, and StopTimer must get
/// the same host.
/// </summary>
public class RevivalTimer {
    #region Events
    public SafeEvent OnDone = new SafeEvent();
    public SafeEvent<float> OnUpdate = new SafeEvent<float>();
    #endregion



    #region Non Serialized Fields
    private float _remainingTime;
    private Coroutine _countdownCoroutine;
    #endregion



    #region Properties
    public float RemainingTime {
        get {
            return _remainingTime;
        }
    }
    #endregion



    #region Control Methods
    public void StartTimer(MonoBehaviour host, float time) {
        // Set the remaining time
        _remainingTime = time;

        // If there is a coroutine, stop it
        if(_countdownCoroutine != null) {
            host.StopCoroutine(_countdownCoroutine);
        }

        // If the time is not negative, start the timer
        if (time >= 0) {
            // A negative time starts nothing. Zero sends OnUpdate(0) and then OnDone at once,
            // without waiting a frame.
            _countdownCoroutine = host.StartCoroutine(CountdownCoroutine());
        }
    }

	public void StopTimer(MonoBehaviour host) {
        // If a coroutine exists, stop it and clear the events
		if (_countdownCoroutine != null) {
			host.StopCoroutine(_countdownCoroutine);
            // Stopping drops all listeners, so they must subscribe again before the next start.
            // Nothing is cleared when no coroutine exists.
            OnDone.ClearDelegate();
            OnUpdate.ClearDelegate();
		}
	}
    #endregion



    #region Monobehaviour Callbacks
    /// <summary>
    /// Handles the reverse count down of this timer. Invokes OnDone if time reaches 0.
    /// </summary>
    /// <returns></returns>
    IEnumerator CountdownCoroutine() {
        // Invoke OnUpdate (just in case it was set before being started)
        OnUpdate.Invoke(_remainingTime);

        // While time still remains
        while(_remainingTime > 0) {
            // Wait until next frame
            yield return null;

            // Subtract time elapsed
            _remainingTime -= Time.deltaTime;

            // If the time dipped below 0, clamp it at 0
            if(_remainingTime < 0) {
                _remainingTime = 0;
            }

            // Invoke the update event
            OnUpdate.Invoke(_remainingTime);
        }

        // After countdown completes, invoke the OnDone event
        OnDone.Invoke();
        // Listeners are cleared after completion, making each subscription one-shot.
        OnDone.ClearDelegate();
        OnUpdate.ClearDelegate();
    }
    #endregion
}
