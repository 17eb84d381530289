/*
 * Shows a floating label with the equip item's display name above a pickup. ShowDisplay spawns the
 * label from the pool as a child on first use, then activates it and fills in the text.
 * HideDisplay deactivates it, and LateUpdate holds it at the pickup position plus DisplayOffset
 * while it is shown.
 */
using Belvaren.Data;
using StatSystem;
using Belvaren.Systems.TriggerEffect;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

[RequireComponent(typeof(EquipItemEffect))]
public class UILinkerPickupInteractDisplay : MonoBehaviour
{
    public bool UseDisplay = true;
    public Vector3 DisplayOffset = new Vector3(0, 5, 0);

    private bool _isShown = false;
    private UIInteractInfoDisplay _UIDisplay;
    private Transform _UIInfoDisplayTransform;
    private Transform _myTransform;

    private EquipItemEffect _equipEffect;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + DisplayOffset);
        Gizmos.DrawWireSphere(transform.position + DisplayOffset, 0.1f);
    }

    private void OnEnable()
    {
        // Cached here and read by ShowDisplay for the item name.
        _equipEffect = GetComponent<EquipItemEffect>();
    }

    public void ShowDisplay()
    {
        if (UseDisplay)
        {
            if (_UIDisplay == null)
            {
                var t = Pool.Instance.Spawn(UIDisplayDataManager.Instance.UIDisplayInteractInfoPrefab.transform, transform.position, Quaternion.identity); 
                _UIDisplay = t.GetComponent<UIInteractInfoDisplay>();
           
                t.SetParent(transform);
                t.localPosition = DisplayOffset;
            
                _UIInfoDisplayTransform = t;
                _myTransform = transform;
            }
            
            // With UseDisplay off, only the first spawn is skipped; a label spawned earlier is
            // still shown below.
            _UIDisplay.gameObject.SetActive(false);
        }

        if (_UIDisplay == null)
        {
            return;
        }

        _UIDisplay.gameObject.SetActive(true);
        // No hint argument is passed, so the default pickup hint is appended to the name.
        _UIDisplay.Setup(_equipEffect.ItemToEquip.Data.DisplayName);

        _isShown = true;
    }

    public void HideDisplay()
    {
        if (_UIDisplay != null)
        {
            _UIDisplay.gameObject.SetActive(false);
            _isShown = false;
        }
    }

    void LateUpdate()
    {
        if (!_isShown)
        {
            return;
        }

        if (_UIInfoDisplayTransform.position != (_myTransform.position + DisplayOffset))
        {
            _UIInfoDisplayTransform.position = _myTransform.position + DisplayOffset;
        }
    }

    //TEMP while entities not using delaywork
    private void OnDespawned()
    {
        // Clearing the flag first stops LateUpdate from moving the label; the label is hidden but
        // kept for reuse.
        _isShown = false;
        if (_UIDisplay != null)
        {
            _UIDisplay.gameObject.SetActive(false);
        }
    }

}
