/*
 * Shows the player's aim reticle on the active weapon, a crosshair pushed outward by aim-stick
 * strength, and markers that follow other players who are down. Cache wires everything up: it
 * subscribes to weapon-equip, active-weapon and global player-state events, and immediately lays
 * out the reticle for the current weapon. Each unpaused frame, Update feeds a component weapon's
 * reload ratio into the reticle fill and places the crosshair along the weapon's local right axis.
 * Reticles are created on demand and only the first is placed; any others are hidden under this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerReticleManager : MonoBehaviour, IInterfaceInitializable
{
    private PlayerWeaponSystemManager _weaponSystemManager;
    private Image _crosshair;
    private Transform _crosshairTransform;
    private Transform _transform;
    /// <summary>
    /// Index 0 is the reticle placed on the active weapon. Nothing here removes entries, so created
    /// reticles stay for this object's lifetime.
    /// </summary>
    private List<ReticleBehaviour> _reticles = new List<ReticleBehaviour>();
    /// <summary>
    /// While false, the weapon-change listener returns early and the reticles stay hidden.
    /// </summary>
    private bool _isShowingReticles = true;
    private PlayerInterface _playerInterface;

    /// <summary>
    /// One down marker per other player, keyed by PlayerID. A revive hides the marker instead of
    /// destroying it, so the next down reuses it.
    /// </summary>
    private Dictionary<int, PlayerWidgetTransformTracker> _downTrackers =
        new Dictionary<int, PlayerWidgetTransformTracker>();

    [System.Serializable]
    public struct ReticleDefinition
    {
        public Sprite ReticleSprite;
        public float ReticleDistance;
        public Color ReticleColor;
        public float ReticleScale;
    }

    private void CreateReticle()
    {
        ReticleBehaviour newReticle = Instantiate<ReticleBehaviour>(ShipDataManager.Instance.ReticlePrefab);
        _reticles.Add(newReticle);
    }

    public void Cache(TargetInterface ownerInterface)
    {
        _playerInterface = ownerInterface as PlayerInterface;
        _transform = transform;

        // Equipping re-runs the layout for whatever system is currently active, not specifically
        // the equipped one.
        _playerInterface.WeaponSystemManager.OnWeaponEquippedEvent.AddListener(OnWeaponEquippedListener);

        _weaponSystemManager = _playerInterface.PlayerWeaponSystemManager;
        _weaponSystemManager.OnActiveWeaponChangedEvent.AddListener(ActiveWeaponChangedListener);
        // Called directly once, so a weapon that was already active before subscription still gets
        // its reticle.
        ActiveWeaponChangedListener(null, _weaponSystemManager.ActiveWeaponSystem);

        // This is a global event, so each player's manager hears state changes for every player.
        PlayerReferenceManager.Instance.OnPlayerStateChange.AddListener(OnPlayerStateChangeListener);
    }

    /// <summary>
    /// Set by OnApplicationQuit so that OnDestroy does not reach the PlayerReferenceManager
    /// singleton during shutdown.
    /// </summary>
    private bool _isApplicationQuit = false;

    private void OnApplicationQuit()
    {
        _isApplicationQuit = true;
    }

    private void OnDestroy()
    {
        if (!_isApplicationQuit)
        {
            PlayerReferenceManager.Instance.OnPlayerStateChange.RemoveListener(OnPlayerStateChangeListener);
        }
    }

    /// <summary>
    /// Reacts only to other players. Going Down attaches or re-shows a marker that follows that
    /// player's down transform, and Down to Alive hides it.
    /// </summary>
    private void OnPlayerStateChangeListener(PlayerData data,
                                             PlayerData.PlayerState oldState,
                                             PlayerData.PlayerState newState)
    {
        if (newState == PlayerData.PlayerState.Down)
        {
            if (data.PlayerID != _playerInterface.PlayerID)
            {
                if (!_downTrackers.ContainsKey(data.PlayerID))
                {
                    // Spawned as a child of this object at its position and rotation.
                    PlayerWidgetTransformTracker tracker = Instantiate(
                                                                  ShipDataManager.Instance.PlayerDownTransformTrackerPrefab,
                                                                  _transform.position,
                                                                  _transform.rotation, _transform);
                    PlayerWidgetTransformTracker component = tracker.GetComponent<PlayerWidgetTransformTracker>();
                    component.TargetTransform = data.SessionData.Interface.PlayerDownTransform;
                    // ShipTrailColors is indexed by PlayerID, so it needs an entry for every ID in
                    // use.
                    var color = ShipDataManager.Instance.ShipTrailColors[data.PlayerID];
                    var colorControls = component.GetComponentsInChildren<ColorShiftControl>(true);
                    for (int i = 0; i < colorControls.Length; i++)
                    {
                        colorControls[i].SetColor(color);
                    }

                    var setSortingOrder = component.GetComponentInChildren<SetSortingOrder>(true);
                    if (setSortingOrder != null)
                    {
                        // The shift combines viewer and downed player. Viewer 1 with downed player
                        // 2 gives -100 - 20 = -120, and each pair gets a distinct value while IDs
                        // stay below 10.
                        setSortingOrder.ShiftOrder(-100 * _playerInterface.PlayerID - 10 * data.PlayerID);
                    }

                    _downTrackers.Add(data.PlayerID, component);
                }
                else
                {
                    // A marker left from an earlier down is re-shown instead of spawning another.
                    _downTrackers[data.PlayerID].gameObject.SetActive(true);
                }
            }
        }
        else if (oldState == PlayerData.PlayerState.Down && newState == PlayerData.PlayerState.Alive)
        {
            if (data.PlayerID != _playerInterface.PlayerID)
            {
                if (!_downTrackers.ContainsKey(data.PlayerID))
                {
                    // A revive with no stored marker only logs and returns.
                    Debug.LogError("Player " + data.PlayerID + " not in down trackers of player " +
                                   _playerInterface.PlayerID + " but revived");
                    return;
                }

                _downTrackers[data.PlayerID].gameObject.SetActive(false);
            }
        }
    }

    public void OnSetup()
    {
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }

    public void OnReset()
    {
    }

    /// <summary>
    /// Turning reticles back on rebuilds the layout from the active weapon; turning them off hides
    /// every reticle and reparents it to this object.
    /// </summary>
    public void SetShowingReticles(bool value)
    {
        if (_isShowingReticles != value)
        {
            _isShowingReticles = value;
            if (_isShowingReticles)
            {
                ActiveWeaponChangedListener(null, _weaponSystemManager.ActiveWeaponSystem);
            }
            else
            {
                for (int i = 0; i < _reticles.Count; i++)
                {
                    _reticles[i].gameObject.SetActive(false);
                    _reticles[i].transform.parent = _transform;
                }
            }
        }
    }

    private void Update()
    {
        // Skipped while paused, so fill and crosshair freeze until time runs again.
        if (Time.timeScale > 0)
        {
            ComponentWeaponSystem currentCompSys = _weaponSystemManager.ActiveWeaponSystem as ComponentWeaponSystem;
            if (currentCompSys != null)
            {
                // Ratio of current to full reload time; 0.5 over 2 gives 0.25. SetFillAmount
                // clamps it to 0..1.
                var fillAmount = currentCompSys.CurrentReloadTime / currentCompSys.ReloadTime;
                for (int i = 0; i < _reticles.Count; i++)
                {
                    _reticles[i].SetFillAmount(fillAmount);
                }
            }
            else
            {
                for (int i = 0; i < _reticles.Count; i++)
                {
                    // Weapons that are not component systems always show a full reticle.
                    _reticles[i].SetFillAmount(1);
                }
            }

            if (_crosshair != null && _crosshair.gameObject.activeInHierarchy)
            {
                float magnitude = InputManager.GetPlayerVector(ContextAction.Aim, _playerInterface.PlayerID).magnitude;

                // An aim magnitude near zero hides the crosshair image while leaving its object
                // active.
                if (!Mathf.Approximately(magnitude, 0))
                {
                    _crosshair.enabled = true;
                    // The curve turns stick magnitude into a blend between MinDistance and
                    // MaxDistance along the parent's right axis. With a curve output of 0.5 and
                    // distances 2 and 6, the crosshair sits at 4.
                    _crosshairTransform.localPosition = Vector3.right *
                                                        Mathf.Lerp(ShipDataManager.Instance.Crosshair.MinDistance,
                                                                   ShipDataManager.Instance.Crosshair.MaxDistance,
                                                                   ShipDataManager.Instance.Crosshair.Curve.Evaluate(
                                                                       magnitude));
                }
                else
                {
                    _crosshair.enabled = false;
                }
            }
        }
    }

    public void SetUseCrosshair(bool value)
    {
        // Created on the first call and reused afterwards; its colour is set only at creation.
        if (_crosshair == null)
        {
            Transform newCrosshair = Instantiate(ShipDataManager.Instance.Crosshair.CrosshairPrefab);
            _crosshair = newCrosshair.GetComponentInChildren<Image>();
            _crosshairTransform = newCrosshair.transform;

            Color crosshairColor = Color.white;
            if (ShipDataManager.Instance.UsePlayerColorsForReticle)
            {
                crosshairColor = ShipDataManager.Instance.ShipTrailColors[_playerInterface.PlayerID];
            }

            _crosshair.color = crosshairColor;
        }

        if (value)
        {
            _crosshair.gameObject.SetActive(true);
            // Parenting to the active weapon makes the crosshair follow its aim, so a weapon must
            // be active when enabling.
            _crosshairTransform.parent = _weaponSystemManager.ActiveWeaponSystem.transform;
        }
        else
        {
            _crosshair.gameObject.SetActive(false);
            _crosshairTransform.parent = _transform;
        }
    }

    private void OnWeaponEquippedListener(BaseWeaponSystem system)
    {
        ActiveWeaponChangedListener(null, _weaponSystemManager.ActiveWeaponSystem);
    }

    /// <summary>
    /// Places reticle 0 on the new weapon with the default definition and hides the rest;
    /// oldWeaponSystem is not read.
    /// </summary>
    private void ActiveWeaponChangedListener(BaseWeaponSystem oldWeaponSystem, BaseWeaponSystem newWeaponSystem)
    {
        if (!_isShowingReticles)
        {
            return;
        }

        // Only one reticle is placed, so the loop at the end hides every reticle from this index
        // on.
        int systems = 1;

        if (newWeaponSystem != null)
        {
            if (_crosshair != null)
            {
                _crosshairTransform.parent = _weaponSystemManager.ActiveWeaponSystem.transform;
            }

            if (0 >= _reticles.Count)
            {
                CreateReticle();
            }

            _reticles[0].gameObject.SetActive(true);

            ReticleDefinition _reticleDefinition = ShipDataManager.Instance.DefaultReticle;
            _reticles[0].Renderer.sprite = _reticleDefinition.ReticleSprite;
            Color reticleColor = _reticleDefinition.ReticleColor;

            if (ShipDataManager.Instance.UsePlayerColorsForReticle)
            {
                reticleColor = ShipDataManager.Instance.ShipTrailColors[_playerInterface.PlayerID];
            }

            _reticles[0].SetColor(reticleColor);
            Transform reticleTransform = _reticles[0].transform;
            // Local position, rotation and scale are set after reparenting, so the reticle sits
            // ReticleDistance along the weapon's right axis at the definition's scale.
            reticleTransform.parent = newWeaponSystem.transform;
            reticleTransform.localPosition = Vector3.right * _reticleDefinition.ReticleDistance;
            reticleTransform.localRotation = Quaternion.identity;
            reticleTransform.localScale = Vector3.one * _reticleDefinition.ReticleScale;
        }
        else
        {
            // With no weapon, reticle 0 is left as it was and only the extra reticles are hidden
            // below.
            Debug.Log("ReticleManager -- New WS is null");
        }

        for (int _reticleIndex = systems; _reticleIndex < _reticles.Count; _reticleIndex++)
        {
            _reticles[_reticleIndex].gameObject.SetActive(false);
            _reticles[_reticleIndex].transform.parent = _transform;
        }
    }
}
