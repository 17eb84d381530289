/*
 * Base for components that color themselves from theme data. With ExecuteInEditMode, OnEnable runs
 * in the editor too, and CanExecute gates whether anything happens there. GetDataColor picks the
 * color source, and subclasses only implement ApplyExplicitColor for their own renderer type.
 */
using Belvaren.Data.ColorTheme;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public abstract class ColorSamplerControlBase : MonoBehaviour
{
    [Header("Edit Time")]
    public bool ExecuteInEditTime;


    [Header("Application")] 
    public bool ApplyOnlyOnce;
    /// <summary>
    /// Private and not serialized, so it only blocks repeat applications within this loaded
    /// instance.
    /// </summary>
    private bool _didApply = false;
    
    [Header("Generic New")] 
    public bool UseCurrentGalaxyData;
    
    [Header("Data")]
    public bool UseAllColors = true;
    public string ThemeID = "ThemeID";
    public string ColorID = "TestID";

    [Header("Runtime")]
    public bool ApplyColorOnEnable = true;
    
    public bool CanExecute
    {
        get
        {
            return Application.isPlaying || ExecuteInEditTime;
        }
    }


    public virtual void OnEnable()
    {
        if (ApplyColorOnEnable && CanExecute)
        {
            // With ApplyOnlyOnce, the first enable applies the color and every later enable
            // returns early.
            if (ApplyOnlyOnce)
            {
                if (_didApply)
                {
                    return;
                }
                else
                {
                    _didApply = true;
                }
            }
            ApplyDataColor();
        }
    }

    public virtual Color GetDataColor()
    {
        // The current galaxy's nebula color takes priority, but only in play mode with an existing
        // progress manager. Otherwise the color is looked up by ColorID across all themes, or by
        // ThemeID plus ColorID.
        if (UseCurrentGalaxyData && Application.isPlaying && GalaxyProgressRuntimeManager.HasInstance)
        {
            var nebulaColorId = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.UIData.UINebulaColorID;
            
            return ColorSamplerDataManager.Instance.GetColorByID(nebulaColorId);
        }
        else if (UseAllColors)
        {
            return ColorSamplerDataManager.Instance.GetColorByID(ColorID);
        }
        else
        {
            return ColorSamplerDataManager.Instance.GetColorByThemeAndColorID(ThemeID, ColorID);
        }
    }

    public virtual void ApplyDataColor()
    {
        this.ApplyExplicitColor(GetDataColor());
    }

    public abstract void ApplyExplicitColor(Color color);
    
    
}
