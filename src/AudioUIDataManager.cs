/*
 * Holds references to AudioClipPlayData assets for shared menu sounds, ship picking and pickup
 * feedback, in one asset loaded lazily from Resources. The class only stores them; any field left
 * unassigned in the inspector is null.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/AudioUIDataManager", fileName = "AudioUIDataManager")]
public class AudioUIDataManager : ScriptableObject
{
    public static string ResourcePath = "AudioUIDataManager";

    private static AudioUIDataManager _instance;
    /// <summary>
    /// Retries the Resources load while the asset is missing. Returns null with a warning when no
    /// asset of this type is found at ResourcePath.
    /// </summary>
    public static AudioUIDataManager Instance
    {
        get
        {
            // Initialization
            if (_instance == null)
            {
                LoadInstance();
            }
            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }

            return _instance;
        }
    }

    private static void LoadInstance()
    {
        _instance = Resources.Load(ResourcePath) as AudioUIDataManager;
    }

    [Header("Shared")]
    public AudioClipPlayData ButtonClickPlayData;
    public AudioClipPlayData SelectedPlayData;
    public AudioClipPlayData RemapControlPlayData;
    public AudioClipPlayData SliderChangedValuePlayData;

    public AudioClipPlayData MenuOptionTurnedOnPlayData;
    public AudioClipPlayData MenuOptionTurnedOffPlayData;
    public AudioClipPlayData ControllerRegisteredPlayData;
    public AudioClipPlayData ControllerDisconnectPlayData;
    public AudioClipPlayData MenuOpenPlayData;
    public AudioClipPlayData MenuClosePlayData;
    public AudioClipPlayData MenuCancelPlayData;

    [Header("Ship Picking")]
    public AudioClipPlayData ShipPickingOpen;
    public AudioClipPlayData ShipPickingAccept;
    public AudioClipPlayData ShipPickingCancel;
    public AudioClipPlayData ShipPickingChangeShip;

    [Header("Pickup UX")]
    public AudioClipPlayData CannotPickupFull;
}
