/*
 * Sits on a pooled DestroyableStatEntity and spawns a floating UIEntityStatDisplay the first time
 * it should appear. That happens on spawn if ShowOnSpawn is set, when current health or shield
 * drops, or on a health-change attempt. ShowStatDisplay is guarded by _isShown and, on the
 * display's first spawn, removes the trigger listeners. LateUpdate keeps the display at the entity
 * position plus DisplayOffset. OnDespawnDisable resets visibility, removes any remaining trigger
 * listeners and deactivates the display, which stays a child and is reused on the next show.
 */
using Belvaren.Data;
using StatSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

[RequireComponent(typeof(DestroyableStatEntity))]
public class UILinkerEntityStatDisplay : PoolSpawnedMonoBehaviour
{
    /// <summary>
    /// Offset in world axes: LateUpdate adds it to the entity's world position, so the display does
    /// not follow the entity's rotation or scale.
    /// </summary>
    public Vector3 DisplayOffset = new Vector3(0, 5, 0);

    public bool ShowOnSpawn;
    public bool UseChangeHealthAttemptForActivation = true; //this should only be used for npcs that dont regen health. otherwise they will be perma shown.

    /// <summary>
    /// Stores the value so a display created later picks it up in ShowStatDisplay; it is forwarded
    /// at once if the display already exists.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        _isVisible = isVisible;
        if (_UIDisplay)
        {
            _UIDisplay.SetVisible(_isVisible);
        }
    }

    public UIEntityStatDisplay UIDisplay => _UIDisplay;

    /// <summary>
    /// Starts true and is reset to true on despawn, so a hidden state does not carry over into the
    /// next spawn.
    /// </summary>
    private bool _isVisible = true;
    
    private bool _isShown = false;
    private ConsumableStat _healthStat;
    private ConsumableStat _shieldStat;

    private DestroyableStatEntity _statEntity;

    private UIEntityStatDisplay _UIDisplay;

    private Transform _UIEntityStatDisplayTransform;
    private Transform _myTransform;

    /// <summary>
    /// These flags record which trigger subscriptions are live, so each is removed exactly once,
    /// either in ShowStatDisplay or on despawn.
    /// </summary>
    bool _didSubscribeAttempt = false;
    bool _didSubscribeHealth = false;
    bool _didSubscribeShield = false;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + DisplayOffset);
        Gizmos.DrawWireSphere(transform.position + DisplayOffset, 0.1f);
    }

    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();

        _statEntity = GetComponent<DestroyableStatEntity>();

        // Forcing initialization here lets the stat lookups below find their stats.
        if (!_statEntity.Initialized) //TEMP NET:
        {
            _statEntity.ForceInitialize();
        }

        _healthStat = (ConsumableStat) _statEntity.GetStatOfType(StatType.Health);

        // Returning here skips every subscription and ShowOnSpawn, so the display cannot appear
        // for this spawn.
        if (_healthStat == null) //Shouldnt happen & clientside couldnt be correctly initialized yet. was removed from spawning registry again too early
        {
            Debug.LogError("No health stat found on " + gameObject.name, gameObject);
            return;
        }

        if (_healthStat != null)
        {
            _healthStat.OnCurrentValueChanged.AddListener(StatChangeListener);
            _didSubscribeHealth = true;
        }

        if (UseChangeHealthAttemptForActivation)
        {
            _statEntity.OnChangeHealthAttempt.AddListener(OnChangeHealthAttemptListener);
            _didSubscribeAttempt = true;
        }

        _shieldStat = (ConsumableStat) _statEntity.GetStatOfType(StatType.Shield);
        if (_shieldStat != null)
        {
            _didSubscribeShield = true;
            _shieldStat.OnCurrentValueChanged.AddListener(StatChangeListener);
        }


        if (ShowOnSpawn)
        {
            ShowStatDisplay();
        }
    }


    private void OnChangeHealthAttemptListener(DestroyableStatEntity entity, float changeValue, bool overShield)
    {
        ShowStatDisplay();
    }

    /// <summary>
    /// Only a drop triggers the display: health 80 to 60 shows it, while 60 to 80 or an unchanged
    /// value does not.
    /// </summary>
    private void StatChangeListener(ConsumableStat stat, float oldValue, float newValue)
    {
        if (newValue >= oldValue)
        {
            return;
        }

        ShowStatDisplay();
    }

    /// <summary>
    /// Repeat calls while shown do nothing.
    /// </summary>
    private void ShowStatDisplay()
    {
        if (!_isShown)
        {
            // The first show drops the trigger listeners because the display then tracks the stats
            // itself. On later spawns the display already exists, so those listeners stay until
            // despawn.
            if (_UIDisplay == null)
            {
                if (_healthStat != null)
                {
                    if (_didSubscribeHealth)
                    {
                        _healthStat.OnCurrentValueChanged.RemoveListener(StatChangeListener);
                        _didSubscribeHealth = false;
                    }
                }
                if (_shieldStat != null)
                {
                    if (_didSubscribeShield)
                    {
                        _shieldStat.OnCurrentValueChanged.RemoveListener(StatChangeListener);
                        _didSubscribeShield = false;
                    }
                }

                if (_didSubscribeAttempt)
                {
                    _statEntity.OnChangeHealthAttempt.RemoveListener(OnChangeHealthAttemptListener);
                    _didSubscribeAttempt = false;
                }
            
                // Spawned at the entity position, then parented and moved to DisplayOffset, so it
                // despawns and moves with the entity.
                var t = Pool.Instance.Spawn(UIDisplayDataManager.Instance.UIDisplayDestroyableEntityStatPrefab.transform, transform.position, Quaternion.identity); 
                _UIDisplay = t.GetComponent<UIEntityStatDisplay>();
           
                t.SetParent(transform);
                t.localPosition = DisplayOffset;
            
                _UIEntityStatDisplayTransform = t;
                _myTransform = transform;
            }

            _UIDisplay.gameObject.SetActive(true);
            // Setup runs on every show, including each re-show after a respawn, and subscribes the
            // display to the entity's stats again.
            _UIDisplay.Setup(_statEntity);
            // Overrides the canvas state that Setup derived from ShowGameplayUI with this linker's
            // own visibility flag.
            _UIDisplay.MainCanvas.enabled = _isVisible;

            _isShown = true;
        }
    }

    void LateUpdate()
    {
        if (!_isShown)
        {
            return;
        }

        // Only assigns when the position differs, which skips a transform write while the entity
        // stands still.
        if (_UIEntityStatDisplayTransform.position != (_myTransform.position + DisplayOffset))
        {
            _UIEntityStatDisplayTransform.position = _myTransform.position + DisplayOffset;
        }
    }

    protected override void OnDespawnDisable()
    {
        base.OnDespawnDisable();

        // Visibility goes back to true and the canvas is re-enabled, so a reused display starts
        // visible.
        _isVisible = true;
        if (_UIDisplay)
        {
            _UIDisplay.MainCanvas.enabled = _isVisible;
        }

        if (_didSubscribeHealth)
        {
            _healthStat.OnCurrentValueChanged.RemoveListener(StatChangeListener);
            _didSubscribeHealth = false;
        }
        if (_didSubscribeShield)
        {
            _shieldStat.OnCurrentValueChanged.RemoveListener(StatChangeListener);
            _didSubscribeShield = false;
        }

        if (_didSubscribeAttempt)
        {
            _statEntity.OnChangeHealthAttempt.RemoveListener(OnChangeHealthAttemptListener);
            _didSubscribeAttempt = false;
        }

        // The display is only deactivated; the reference and parenting are kept so the next
        // ShowStatDisplay reuses it instead of spawning another.
        if (_isShown)
        {
            _isShown = false;

            if (_UIDisplay != null)
            {
                _UIDisplay.gameObject.SetActive(false);
            }
        }
    }

}
