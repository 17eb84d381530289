using UnityEngine;

/// <summary>
/// Keeps one screen-edge indicator per object, created on the first enable and afterwards only
/// shown or hidden.
/// </summary>
public class TrackedByIndicator : MonoBehaviour
{
    public ScreenEdgeIndicator IndicatorPrefab;
    public Color IndicatorColor;
    ScreenEdgeIndicator _indicatorInstance;

    void OnEnable()
    {
        if (_indicatorInstance == null)
        {
            // The instance is not parented to this object; its active state and lifetime are
            // tied to this object by the handlers below.
            _indicatorInstance = Instantiate(IndicatorPrefab);
            _indicatorInstance.SetColor(IndicatorColor);
            _indicatorInstance.Target = transform;

        }
        else
        {
            _indicatorInstance.gameObject.SetActive(true);
        }

    }

    void OnDisable()
    {
        if (_indicatorInstance != null)
        {
            _indicatorInstance.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (_indicatorInstance != null)
        {
            Destroy(_indicatorInstance.gameObject);
        }
    }
}
