/*
 * Drives a boss through a chain of BossState components. It enters DefaultState on Awake, forwards
 * each Update to the current state, and switches states through ChangeState, which exits the old
 * state before entering the new one. The first time the boss is in a state that should show health
 * (any non-default state, or the default one when ShowHealthBarInDefaultState is set), the playing
 * game state switches to the boss-fight substate and the boss health UI is bound. When the boss
 * dies, the listener clears the camera target, health UI and current state, resets the game
 * substates, raises OnBossDiedEvent and can spawn a portal to the next galaxy.
 */
using StatSystem;
using UnityEngine;
using UnityEngine.Events;

public class BossStateController : MonoBehaviour
{
    public bool ShowHealthBarInDefaultState;
    public bool AddBossAsCameraTarget;
    public bool SpawnPortal;

    private BossStatDisplayDataManager _uiDataManager;

    public BossState DefaultState;
    public EnemyEntity BossEnemyEntity;
    public bool ShouldSetupCommonUIData;
    [Header("Read-only")]
    [SerializeField] protected BossState _currentState;
    public Vector3 PortalOffset = Vector3.zero;
    
    [Header("Post-Defeat Flags")]
    public bool AllowHubOpening = true;
    public bool ShouldReturnToNormalPlayingSubstate = true;
    public CommonUIPartData[] OverrideUIData = new CommonUIPartData[] { };
    public UnityEvent OnBossDiedEvent = new UnityEvent();

    protected virtual void Awake()
    {
        // Runs before this component's OnEnable, so OnEnable can already compare DefaultState with
        // _currentState.
        ChangeState(DefaultState);

        if (AddBossAsCameraTarget)
        {
            CameraManager.Instance.AddTarget(BossEnemyEntity.transform, 1);
        }
        BossEnemyEntity.OnDied.AddListener(BossEnemyEntityOnDiedListener);
    }

    private void OnEnable()
    {
        // Binds only if the bar should show now: either it is allowed in the default state, or the
        // boss has already left that state.
        if (ShowHealthBarInDefaultState || DefaultState != _currentState)
        {
            BindHealthUI();
        }
    }

    private void OnDisable()
    {
        UnbindHealthUI();
    }

    private void Update()
    {
        // Null after the boss died, so no state receives updates then.
        if (_currentState != null)
        {
            _currentState.StateUpdate();
        }
    }

    public virtual void ChangeState(BossState newState)
    {
        if (_currentState != null)
        {
            _currentState.StateExit();
        }

        // newState must not be null, because StateEnter is called on it directly.
        _currentState = newState;

        _currentState.StateEnter(this);

        // _uiDataManager is set only by BindHealthUI and is never cleared in this class, so the
        // substate switch below can run only until the UI is bound for the first time.
        if (_uiDataManager == null)
        {
            if (ShowHealthBarInDefaultState || DefaultState != _currentState)
            {
                var mainGameStatePlaying = GameLogic.Instance.GetState<GameStatePlaying>();
                mainGameStatePlaying.ChangeState(typeof(BossFightPlayingSubstate));
                // The death listener turns this flag off again.
                if (AllowHubOpening)
                {
                    (mainGameStatePlaying.CurrentState as BossFightPlayingSubstate).AllowHubOpening = true;
                }
                
                BindHealthUI();
            }
        }
    }

    public virtual void GoToNextState()
    {
        // Uses the current state's NextState, the same target a state reaches through its own
        // GoToNextState.
        ChangeState(_currentState.NextState);
    }

    public static void OnBossDone(Vector3 portalSpawnPosition)
    {
        // spawn portal at death position
        string nextBiomeID = GalaxyProgressRuntimeManager.Instance.NextGalaxyData.BiomeID;
        // Static, so any caller can spawn the portal. The biome comes from the next galaxy in the
        // progression data, and its boss portal prefab is instantiated with the biome display name
        // as the active-state description suffix.
        GalaxyBiomeData biomeData = GalaxyProgressDataManager.Instance.GetBiomeDataFromID(nextBiomeID);
        var portal = Instantiate(biomeData.BossPortalPrefab);
        var portalBehaviour = portal.GetComponentInChildren<PortalBehaviour>(true);
        portalBehaviour.GetStateData(PortalBehaviour.PortalState.Active).UICustomData.DescriptionTextSuffix = biomeData.BiomeDisplayName;
        portalBehaviour.IsEnteringNextGalaxy = true;
        // The portal is placed before SetActive(true), so it becomes active already at the spawn
        // point.
        portal.transform.position = portalSpawnPosition;
        portal.SetActive(true);
    }

    protected virtual void BossEnemyEntityOnDiedListener(DestroyableStatEntity destroyableStatEntity)
    {
        // Order matters: the state is exited and cleared before the game substates change, and the
        // death event and portal come last.
        if (AddBossAsCameraTarget)
        {
            CameraManager.Instance.RemoveTarget(BossEnemyEntity.transform);
        }
        UnbindHealthUI();
        _currentState.StateExit();
        // Clearing the state stops Update from calling StateUpdate on it.
        _currentState = null;

        var mainGameStatePlaying = GameLogic.Instance.GetState <GameStatePlaying>();
        if (ShouldReturnToNormalPlayingSubstate)
        {
            mainGameStatePlaying.ChangeState(typeof(NormalPlayingSubstate));
        }
        // The override reaches the UI only while the current substate is still the boss-fight
        // substate.
        if (ShouldSetupCommonUIData)
        {
            var bossFightPlayingSubstate = mainGameStatePlaying.CurrentState as BossFightPlayingSubstate;
            if (bossFightPlayingSubstate)
            {
                bossFightPlayingSubstate.OverrideUIData(OverrideUIData);
            }
        }
        // Looks the boss-fight substate up by type rather than through CurrentState, because the
        // current substate may already have changed above.
        if (AllowHubOpening)
        {
            (mainGameStatePlaying.GetState(typeof(BossFightPlayingSubstate)) as BossFightPlayingSubstate).AllowHubOpening = false;
        }
        
        OnBossDiedEvent.Invoke();
        if (SpawnPortal)
        {
            // The portal appears at the boss's death position shifted by PortalOffset.
            OnBossDone(BossEnemyEntity.transform.position + PortalOffset);
        }
    }

    /// <summary>
    /// Allows BossStateController to have control over spawning portal and doing additional stuff.
    /// </summary>
    public void CustomOnBossDoneSpawnPortal()
    {
        // Unlike the death listener, this places the portal from this controller's own transform,
        // not from the boss entity's.
        OnBossDone(transform.position + PortalOffset);
    }
    
    protected void UnbindHealthUI()
    {
        // Does nothing if the UI was never bound.
        if (_uiDataManager != null)
        {
            _uiDataManager.Unbind();
        }
    }

    protected void BindHealthUI()
    {
        // Fetches the shared boss stat display each time and keeps the reference, which
        // UnbindHealthUI and ChangeState check later.
        _uiDataManager = CommonUIManager.Instance.Get<BossStatDisplayDataManager>();
        _uiDataManager.Bind(BossEnemyEntity);
    }
}
