/*
 * Exposes three ring-part moments: start of destruction, start of detach and end of detach. Each
 * is fired by a public Trigger method that raises the inspector UnityEvent, then the code-facing
 * SafeEvent with this GameObject, then every non-null effect in the matching list, and finally
 * plays the matching audio at the part's position when it is set. The three methods share this
 * order, so listeners on the UnityEvent always run before those on the SafeEvent and the effects.
 */
using Belvaren.Systems.TriggerEffect;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class RingPart : MonoBehaviour
{
    public AudioClipPlayData AudioData_O_RingStartDestruction;
    public AudioClipPlayData AudioData_O_RingStartDetach;
    public AudioClipPlayData AudioData_O_RingEndDetach;

    [Header("On Both Generators Destroyed")]
    public UnityEvent OnStartDestructionUE = new UnityEvent();
    public SafeEvent<GameObject> OnStartDestruction = new SafeEvent<GameObject>();
    public List<AbstractEffect> OnStartDestructionEffects = new List<AbstractEffect>();

    [Header("On Detach Start")]
    public UnityEvent OnDetachStartUE = new UnityEvent();
    public SafeEvent<GameObject> OnStartDetach = new SafeEvent<GameObject>();
    public List<AbstractEffect> OnStartDetachEffects = new List<AbstractEffect>();

    [Header("On Detach End")]
    public UnityEvent OnDetachEndUE = new UnityEvent();
    public SafeEvent<GameObject> OnEndDetach = new SafeEvent<GameObject>();
    public List<AbstractEffect> OnEndDetachEffects = new List<AbstractEffect>();

    [Header("Outside")]
    public List<Transform> Ends = new List<Transform>();
    public List<GameObject> RepulsionFields = new List<GameObject>();
    private Rigidbody2D _myRigidbody;

    /// <summary>
    /// Looked up on first read and cached; while it is still null, each read searches for the
    /// Rigidbody2D again.
    /// </summary>
    public Rigidbody2D MyRigidbody
    {
        get
        {
            if (_myRigidbody == null)
            {
                _myRigidbody = GetComponent<Rigidbody2D>();
            }
            return _myRigidbody;
        }
    }

    public void TriggerStartDestruction()
    {
        if (OnStartDestructionUE != null)
        {
            OnStartDestructionUE.Invoke();
        }
        OnStartDestruction.Invoke(gameObject);
        // Null entries in the effect lists are skipped, so empty inspector slots are allowed.
        for (int i = 0; i < OnStartDestructionEffects.Count; i++)
        {
            if (OnStartDestructionEffects[i] != null)
            {
                OnStartDestructionEffects[i].Trigger(gameObject);
            }
        }
        // Tested through its bool conversion, so an empty audio slot skips the sound.
        if (AudioData_O_RingStartDestruction)
        {
            AudioData_O_RingStartDestruction.PlayClip(transform.position);
        }
    }

    public void TriggerStartDetach()
    {
        if (OnDetachStartUE != null)
        {
            OnDetachStartUE.Invoke();
        }
        // SafeEvent listeners receive this GameObject, the same object each effect is triggered
        // with.
        OnStartDetach.Invoke(gameObject);
        for (int i = 0; i < OnStartDetachEffects.Count; i++)
        {
            if (OnStartDetachEffects[i] != null)
            {
                OnStartDetachEffects[i].Trigger(gameObject);
            }
        }
        if (AudioData_O_RingStartDetach)
        {
            AudioData_O_RingStartDetach.PlayClip(transform.position);
        }
    }

    public void TriggerEndDetach()
    {
        if (OnDetachEndUE != null)
        {
            OnDetachEndUE.Invoke();
        }
        OnEndDetach.Invoke(gameObject);
        for (int i = 0; i < OnEndDetachEffects.Count; i++)
        {
            if (OnEndDetachEffects[i] != null)
            {
                OnEndDetachEffects[i].Trigger(gameObject);
            }
        }
        if (AudioData_O_RingEndDetach)
        {
            AudioData_O_RingEndDetach.PlayClip(transform.position);
        }
    }
}
