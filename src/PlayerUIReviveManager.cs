/*
 * Shows revive progress for one PlayerRevivalInteractable: the reviving object is visible only
 * while the revive time is above zero, and a radial image fills between the two ends of
 * MinMaxFillValue as the revive time moves toward InputTimeToRevive.
 */
using UnityEngine;
using UnityEngine.UI;
using Belvaren.Data.Revival;

public class PlayerUIReviveManager : MonoBehaviour
{
    [Header("References")]
    public PlayerRevivalInteractable RevivalInteractable;

    [Header("UI")]
    public GameObject RevivingGameObject;
    public Image RadialFillImage;
    public Vector2 MinMaxFillValue = new Vector2(0f, 1f);

    /// <summary>
    /// The listeners are added in Awake and the display starts at the empty end of MinMaxFillValue
    /// and hidden.
    /// </summary>
    private void Awake() {
        RevivalInteractable.OnCurrentTimeToReviveChanged.AddListener(OnCurrentTimeToReviveChangedListener);
        RevivalInteractable.OnStartedReviving.AddListener(OnStartedRevivingListener);
        RevivalInteractable.OnStoppedReviving.AddListener(OnStoppedRevivingListener);

        RadialFillImage.fillAmount = MinMaxFillValue.x;
        RevivingGameObject.SetActive(false);
    }

    private void OnStartedRevivingListener() {
    }
    
    private void OnStoppedRevivingListener() {
    }

    private void OnCurrentTimeToReviveChangedListener(float oldValue, float newValue) {
        if (RevivingGameObject != null) {
            var shouldShow = (newValue > 0f);
            if (shouldShow != RevivingGameObject.activeSelf)
                RevivingGameObject.SetActive(shouldShow);
        }

        // Maps revive time onto the fill range: with the defaults, 2 of 4 seconds gives 0.5.
        RadialFillImage.fillAmount = Mathf.Lerp(MinMaxFillValue.x, MinMaxFillValue.y, newValue / RevivalDataManager.Instance.InputTimeToRevive);
    }
}
