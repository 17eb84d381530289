/*
 * A downed player's revive interaction: while others hold interact on it, a revive time builds up,
 * and when it reaches the configured duration the revive event fires once. Each frame,
 * OnInteractContinuous records who is helping, and LateUpdate then turns that into progress, with
 * more helpers filling it faster, or lets it fall back when no one helps. The per-frame flag and
 * helper list are cleared at the end of every LateUpdate, so helpers must call in again every
 * frame. OnEnable resets all of the state, so the same component can be reused for the next down.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvaren.Data.Revival;

public class PlayerRevivalInteractable : MonoBehaviour, IInteractable
{
    private PlayerInterface _myPlayerInterface;

    private float _currentTimeToRevive;
    public float CurrentTimeToRevive {
        get { return _currentTimeToRevive; }
        set {
            float oldValue = _currentTimeToRevive;
            // Clamped to the range 0 to InputTimeToRevive, and the change event fires only when
            // the stored value actually moves, so a value held at 0 raises nothing.
            _currentTimeToRevive = Mathf.Clamp(value, 0f, RevivalDataManager.Instance.InputTimeToRevive);

            if (oldValue != _currentTimeToRevive)
                OnCurrentTimeToReviveChanged.Invoke(oldValue, _currentTimeToRevive);
        }
    }

    private bool _isInteracting;
    /// <summary>
    /// Raises the start or stop event once per change of value, not on every set.
    /// </summary>
    public bool IsInteracting {
        get { return _isInteracting; }
        set {
            if (_isInteracting != value) {
                _isInteracting = value;
                if (_isInteracting)
                    OnStartedReviving.Invoke();
                else
                    OnStoppedReviving.Invoke();
            }
        }
    }
    private bool _isBeingRevived;
    /// <summary>
    /// Latches after the revive fires and stays set until OnEnable, so later interactions are
    /// ignored.
    /// </summary>
    private bool _didRevive;

    public SafeEvent<PlayerInterface, List<PlayerInterface>> OnInteractedUpon = new SafeEvent<PlayerInterface, List<PlayerInterface>>();
    public SafeEvent<float, float> OnCurrentTimeToReviveChanged = new SafeEvent<float, float>();
    public SafeEvent OnStartedReviving = new SafeEvent();
    public SafeEvent OnStoppedReviving = new SafeEvent(); 

    private List<PlayerInterface> _revivePlayerInterfaces = new List<PlayerInterface>();

    private void OnEnable() {
        _myPlayerInterface = GetComponentInParent<PlayerInterface>();
        CurrentTimeToRevive = 0f;
        IsInteracting = false;
        _didRevive = false;
        _isBeingRevived = false;
    }

    public void OnFocused(PlayerInterface playerInterface) { }
    
    public void OnInteract(PlayerInterface playerInterface) {}
    
    /// <summary>
    /// A null interactor still counts as reviving but adds no helper; a player who used
    /// non-interacting actions this frame is not counted.
    /// </summary>
    public void OnInteractContinuous(PlayerInterface playerInterface) {
        if (!_didRevive) {
            if (playerInterface == null) {
                _isBeingRevived = true;
            }
            else {            
                if (!playerInterface.InputController.DidUseNoninteractingActions) {
                    _revivePlayerInterfaces.Add(playerInterface);
                    _isBeingRevived = true;
                }
            }
        }
    }

    private void LateUpdate() {
        if (_isBeingRevived) {
            if (!IsInteracting)
                IsInteracting = true;

            if (_revivePlayerInterfaces.Count > 1) {
                Debug.LogError("Reviving " + _revivePlayerInterfaces.Count);
            }
            // The rate is the helper count, with a minimum of 1: two helpers at a delta of 0.016
            // add 0.032, so the default 4 seconds takes 2.
            CurrentTimeToRevive += Time.deltaTime * Mathf.Max(1, _revivePlayerInterfaces.Count);
            if (CurrentTimeToRevive >= RevivalDataManager.Instance.InputTimeToRevive) {
                _didRevive = true;
                OnInteractedUpon.Invoke(_myPlayerInterface, _revivePlayerInterfaces);
            }
            // The list is cleared right after the event, so listeners that need the helpers later
            // must copy the list.
            _revivePlayerInterfaces.Clear();
        }
        else {
            if (IsInteracting)
                IsInteracting = false;

            // A negative falling speed drops the progress to 0 at once instead of draining it over
            // time.
            if (RevivalDataManager.Instance.ReviveFallingSpeedWhileNotInteracting < 0f)
                CurrentTimeToRevive = 0f;
            else
                CurrentTimeToRevive -= Time.deltaTime * RevivalDataManager.Instance.ReviveFallingSpeedWhileNotInteracting;
        }

        // Cleared at the end of every frame, so progress continues only while OnInteractContinuous
        // keeps being called.
        _isBeingRevived = false;
    }

    public void OnLoseFocus(PlayerInterface playerInterface) { }
}
