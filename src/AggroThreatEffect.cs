/*
 * Adds its entity's threat level to the global engaged threat total when triggered, or removes it.
 * A flag pairs each add with one remove so repeated triggers cannot make the total drift; a call
 * out of turn only logs an error.
 */
using UnityEngine;
using Belvaren.Systems.TriggerEffect;

public class AggroThreatEffect : AbstractEffect
{
    public EntityInterface EntityInterface;

    private bool _isAddedThreat;

    public bool AddAggroOnTrigger = true;

    /// <summary>
    /// The triggering object is ignored; AddAggroOnTrigger alone picks the direction.
    /// </summary>
    public override void Trigger(GameObject gameObject)
    {
        if (AddAggroOnTrigger)
        {
            AddThreat();
        }
        else
        {
            RemoveThreat();
        }
    }

    public void AddThreat()
    {
        if (!_isAddedThreat)
        {
            _isAddedThreat = true;

            AggroManager.CustomOffsetEngagedThreatLevel(EntityInterface.DefaultEntityData.ThreatLevel);
        }
        else
        {
            Debug.LogError("Threat already added " + gameObject.name, gameObject);
        }
    }

    public void RemoveThreat()
    {
        if (_isAddedThreat)
        {
            AggroManager.CustomOffsetEngagedThreatLevel(-EntityInterface.DefaultEntityData.ThreatLevel);

            _isAddedThreat = false;
        }
        else
        {
            Debug.LogError("Threat already removed " + gameObject.name, gameObject);
        }
    }

    /// <summary>
    /// Withdraws an offset that is still added, so the global total does not keep it after this
    /// object is gone.
    /// </summary>
    void OnDestroy()
    {
        if (_isAddedThreat)
        {
            RemoveThreat();
        }
    }
}
