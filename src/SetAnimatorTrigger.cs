/*
 * Sets a named trigger on the assigned Animator, on demand or when enabled.
 */
using UnityEngine;

public class SetAnimatorTrigger : MonoBehaviour
{
    public Animator                 Animator;

    public bool                     TriggerOnEnable;
    public string                   TriggerParameterName = string.Empty;

    private int                     _triggerParameterID = -1;

    private void OnEnable()
    {
        if( TriggerOnEnable == true )
        {
            Trigger();
        }
    }

    [ContextMenu("Trigger")]
    public void Trigger()
    {
        // -1 marks the hash as not yet computed; after the first call, renaming
        // TriggerParameterName has no effect.
        if( _triggerParameterID == -1 )
        {
            _triggerParameterID = Animator.StringToHash( TriggerParameterName );
        }

        Animator.SetTrigger( _triggerParameterID );
    }
}
