/*
 * Runs the playing substate during a boss fight, where the minimap button opens the hub only while
 * AllowHubOpening is set. While it is active, code can swap in temporary CommonUIPartData and hand
 * it to CommonUIManager. The next OnStateStart puts the backed-up data back. OnBossDone spawns the
 * exit portal, and OnBack pauses through the containing GameStatePlaying.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossFightPlayingSubstate : BaseGameSubstate
{
    // Notice that this is hidden and not set by the editor
    [HideInInspector]
    public bool AllowHubOpening;

    /// <summary>
    /// Holds the UI data that was in place before the last override. It is non-null only while a
    /// restore is pending.
    /// </summary>
    CommonUIPartData[] _overrideBackupData;

    GameStatePlaying _containerState;

    public override void Initialize(AbstractGameStateSubstates container, AbstractStateContainer globalContainer)
    {
        base.Initialize(container, globalContainer);

        // Used by OverrideUIData to check which substate is current, and by OnBack to pause.
        _containerState = container as GameStatePlaying;
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);

        if (_overrideBackupData != null)
        {
            AbstractUIData = _overrideBackupData;
            _overrideBackupData = null;
        }

        InfoDisplayManager.Instance.SetMarker(false);
    }

    public void OverrideUIData(CommonUIPartData[] uiData)
    {
        // The override applies only while this is the container's current substate. Otherwise the
        // call just logs a warning and changes nothing.
        if (_containerState.CurrentState == this)
        {
            _overrideBackupData = AbstractUIData;
            AbstractUIData = uiData;
            CommonUIManager.Instance.Setup(AbstractUIData);
        }
        else
        {
            Debug.LogWarning("Overrideing UI data when not in this substate, will be ignored!", this);
        }
    }

    public override void StateUpdate()
    {
        if (AllowHubOpening && InputManager.GetButtonDown(ContextAction.Minimap))
        {
            GameLogic.Instance.ChangeState<GameStateHub>();
        }
    }

    public static void OnBossDone(Vector3 portalSpawnPosition, GameObject customPortalPrefab = null)
    {
        // The portal leads to the next galaxy, so its default prefab and display name come from
        // that galaxy's biome, not the current one.
        string bossBiomeID = GalaxyProgressRuntimeManager.Instance.NextGalaxyData.BiomeID;
        GalaxyBiomeData bossBiomeData = GalaxyProgressDataManager.Instance.GetBiomeDataFromID(bossBiomeID);

        GameObject bossPortalInst;
        if (customPortalPrefab != null)
        {
            bossPortalInst = GameObject.Instantiate(customPortalPrefab);
        }
        else
        {
            bossPortalInst = GameObject.Instantiate(bossBiomeData.BossPortalPrefab);
        }
        // The search includes inactive children, because the instance is only activated at the end
        // of this method.
        PortalBehaviour pb = bossPortalInst.GetComponentInChildren<PortalBehaviour>(true);
        pb.GetStateData(PortalBehaviour.PortalState.Active).UICustomData.DescriptionTextSuffix = bossBiomeData.BiomeDisplayName;
        // Appends the next biome's name to the description shown for the active portal, and marks
        // the portal as leading into the next galaxy.
        pb.IsEnteringNextGalaxy = true;

        // setup before enable,
        bossPortalInst.transform.position = portalSpawnPosition;

        bossPortalInst.SetActive(true);
    }

    public override void OnBack()
    {
        _containerState.GoToPausedState();
    }
}
