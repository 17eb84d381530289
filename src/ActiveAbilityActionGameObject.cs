/*
 * Action that shows an object for a limited time: Apply restarts it, and for a positive
 * TimeToDeactivate hides it again after that many seconds.
 */
using System.Collections;
using UnityEngine;

public class ActiveAbilityActionGameObject : ActiveAbilityAction
{
    public GameObject ObjectToActivate;
    public float TimeToDeactivate = 1f;
    
    public override void Apply(AbstractActiveAbility ability)
    {
        // Turning an already active object off first makes each Apply re-run the object's enable
        // logic.
        if (ObjectToActivate.activeSelf)
        {
            ObjectToActivate.SetActive(false);
        }
        ObjectToActivate.SetActive(true);

        if (TimeToDeactivate>0f)
            StartCoroutine(nameof(DeactivateTimed));
    }

    IEnumerator DeactivateTimed()
    {
        yield return new WaitForSeconds(TimeToDeactivate);
        ObjectToActivate.SetActive(false);
    }

    public override void Disable(AbstractActiveAbility ability)
    {
        // Stopping by name halts every DeactivateTimed coroutine this component started.
        StopCoroutine(nameof(DeactivateTimed));
        ObjectToActivate.SetActive(false);
    }
}
