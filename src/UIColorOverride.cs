/*
 * Switches a sibling UI Graphic between a default colour and an override colour. The default can
 * be captured from the graphic whenever the component is enabled, so turning the override off
 * returns to the colour the graphic had then.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class UIColorOverride : MonoBehaviour
{
    [SerializeField]
    private Graphic _myGraphic;

    public bool CacheDefaultColorOnEnable = true;

    public Color DefaultColor = Color.white;
    public Color OverrideColor = Color.yellow;

    public Graphic MyGraphic
    {
        get
        {
            // Looks up the Graphic lazily when no reference was serialized; RequireComponent keeps
            // one on the same object.
            if (_myGraphic == null)
            {
                _myGraphic = GetComponent<Graphic>();
            }

            return _myGraphic;
        }
    }

    private void Reset()
    {
        _myGraphic = GetComponent<Graphic>();
    }

    private void OnEnable()
    {
        // The capture reads whatever colour is showing at enable time, so if the override colour
        // is applied at that moment it becomes the default.
        if (CacheDefaultColorOnEnable)
        {
            DefaultColor = MyGraphic.color;
        }
    }

    public void SetOverride(bool setOverrideColor)
    {
        if (setOverrideColor)
        {
            MyGraphic.color = OverrideColor;
        }
        else
        {
            MyGraphic.color = DefaultColor;
        }
    }
}
