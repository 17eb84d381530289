/*
 * Adds ProgressionFlagToSet to the global progression data when triggered. It ignores the
 * triggering GameObject and does nothing when the flag name is null.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class ProgressionFlagEffect : AbstractEffect
    {
        public string ProgressionFlagToSet;

        public override void Trigger(GameObject gameObject)
        {
            if(ProgressionFlagToSet != null)
                AccountReferenceManager.Instance.GlobalProgressionManager.Data.AddProgressionFlag(ProgressionFlagToSet);
        }
    }
}
