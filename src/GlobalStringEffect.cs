/*
 * Adds or removes the strings in GlobalStrings through PlayerReferenceManager. Unapply reverses
 * whatever Apply did by inverting ShouldAddStrings, and IsApplied keeps each direction from
 * running twice in a row. On destroy it reverts an applied change unless the application is
 * quitting or ShouldUnapplyOnDestroy is off.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalStringEffect : Belvaren.Systems.TriggerEffect.AbstractEffect
{
    [Header("Runtime")]
    public bool IsApplied = false;

    bool _isQuitting = false;
    public bool ShouldAddStrings = true;

    public bool ShouldUnapplyOnDestroy = true;

    public List<string> GlobalStrings = new List<string>();


    public override void Trigger(GameObject gameObject)
    {
        Apply();
    }

    public void Apply()
    {
        if(IsApplied == false)
        {
            IsApplied = true;
            // IsApplied is set before the call, so a second Trigger does nothing even if this one
            // is still running.
            PlayerReferenceManager.Instance.ApplyGlobalStrings(GlobalStrings, ShouldAddStrings);
        }
    }

    public void Unapply()
    {
        if(IsApplied)
        {
            IsApplied = false;
            PlayerReferenceManager.Instance.ApplyGlobalStrings(GlobalStrings, !ShouldAddStrings);
        }
    }


    private void OnApplicationQuit()
    {
        // Unity calls this before objects are destroyed at shutdown, so OnDestroy can tell a quit
        // apart from an ordinary destroy.
        _isQuitting = true;
    }

    private void OnDestroy()
    {
        if (!_isQuitting)
        {
            if (IsApplied)
            {
                if (ShouldUnapplyOnDestroy)
                {
                    Unapply();
                }
            }
        }
    }
}
