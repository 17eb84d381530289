/*
 * Fires an animator trigger parameter, either on enable or when the effect is triggered. The
 * name's hash is computed once and reused.
 */
using UnityEngine;

public class SetAnimatorTriggerEffect : Belvaren.Systems.TriggerEffect.AbstractEffect
{
    public Animator Animator;
    public bool TriggerOnEnable = false;
    public string TriggerParameterName = string.Empty;
    /// <summary>
    /// -1 marks that the hash has not been computed yet.
    /// </summary>
    int _triggerParameterID = -1;

    private void OnEnable()
    {
        if (TriggerOnEnable)
        {
            // Runs on every enable, not only the first.
            Trigger();
        }
    }


    [ContextMenu("Trigger")]
    public void Trigger()
    {
        if (_triggerParameterID == -1)
        {
            _triggerParameterID = Animator.StringToHash(TriggerParameterName);
        }
        Animator.SetTrigger(_triggerParameterID);
    }

    public override void Trigger(GameObject gameObject)
    {
        Trigger();
    }
}
