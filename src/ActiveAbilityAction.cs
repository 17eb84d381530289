/*
 * Base for one step of a composite ability; Initialize stores the ability, and Apply and Disable
 * also receive it.
 */
using UnityEngine;

public abstract class ActiveAbilityAction : MonoBehaviour
{
    protected AbstractActiveAbility Ability;
    
    public virtual void Initialize(AbstractActiveAbility ability)
    {
        Ability = ability;
    }

    public abstract void Apply(AbstractActiveAbility ability);

    public abstract void Disable(AbstractActiveAbility ability);
}
