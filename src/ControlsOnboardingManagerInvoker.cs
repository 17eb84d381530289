/*
 * Ensures the controls onboarding manager exists when DoExecute is set and no instance is
 * registered yet, then ends the action whether or not one was created.
 */
using UnityEngine;
using UnityEngine.Events;

public class ControlsOnboardingManagerInvoker : AbstractCallbackInvoker
{
    //**********
    //Public
    //**********
    [Header("ControlsOnboardingManagerInvoker Properties")]
    public bool DoExecute = true;
    //**********

    //**********
    //Protected
    //**********
    protected override void ExecuteAction()
    {
        if (DoExecute && ControlsOnboardingManager.RawInstance == null)
        {
            ControlsOnboardingManager.Create();
        }

        End();
    }
    //**********
}
