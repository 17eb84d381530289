/*
 * Composite ability that runs a list of action components and then a list of other abilities.
 * Initialize gives each action this ability and gives each nested ability the same owner. Apply
 * runs the actions in list order before the nested abilities. Disabling this component calls
 * Disable on every action, but not on the nested abilities.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionListActiveAbility : AbstractActiveAbility
{
    public List<ActiveAbilityAction> ActionList = new List<ActiveAbilityAction>();
    public List<AbstractActiveAbility> NestedActiveAbilities = new List<AbstractActiveAbility>();

    public override void Initialize(EntityInterface ownerInterface)
    {
        base.Initialize(ownerInterface);

        for (int i = 0; i < ActionList.Count; i++)
        {
            ActionList[i].Initialize(this);
        }
        
        for (int i = 0; i < NestedActiveAbilities.Count; i++)
        {
            NestedActiveAbilities[i].Initialize(ownerInterface);
        }
    }

    public override void Apply()
    {
        for (int i = 0; i < ActionList.Count; i++)
        {
            ActionList[i].Apply(this);
        }
        
        for (int i = 0; i < NestedActiveAbilities.Count; i++)
        {
            NestedActiveAbilities[i].Apply();
        }
    }

    public void OnDisable()
    {
        for (int i = 0; i < ActionList.Count; i++)
        {
            ActionList[i].Disable(this);
        }
    }
}
