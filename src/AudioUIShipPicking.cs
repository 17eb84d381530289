/*
 * Maps each per-player ship-picking UI event (open, selection change, accept and cancel) to its
 * own shared clip. Start subscribes once and fetches the required component itself if Reset never
 * filled the serialized reference.
 */
using UnityEngine;

[RequireComponent(typeof(AbstractPerPlayerUI))]
public class AudioUIShipPicking : MonoBehaviour
{
    [SerializeField]
    private AbstractPerPlayerUI _manager;

    private void Reset()
    {
        _manager = GetComponent<AbstractPerPlayerUI>();
    }

    private void Start()
    {
        if (!_manager) _manager = GetComponent<AbstractPerPlayerUI>();
        _manager.OnAccept.AddListener(OnAccept);
        _manager.OnCancel.AddListener(OnCancel);
        _manager.OnOpen.AddListener(OnOpen);
        _manager.OnSelectionChange.AddListener(OnChangeShip);
    }

    private void OnChangeShip(AbstractPerPlayerUI manager)
    {
        AudioUIDataManager.Instance.ShipPickingChangeShip.PlayClip();
    }

    private void OnOpen(AbstractPerPlayerUI manager)
    {
        AudioUIDataManager.Instance.ShipPickingOpen.PlayClip();
    }

    private void OnCancel(AbstractPerPlayerUI manager)
    {
        AudioUIDataManager.Instance.ShipPickingCancel.PlayClip();
    }

    /// <summary>
    /// The newShip flag is not used, so every accept plays the same clip.
    /// </summary>
    private void OnAccept(AbstractPerPlayerUI manager, bool newShip)
    {
        AudioUIDataManager.Instance.ShipPickingAccept.PlayClip();
    }
}
