/*
 * Gates the base trigger on the account's global progression flags. It fires only when every
 * listed flag is set or, with TriggerIfNotContains, only when none of them is set. A null or empty
 * list never fires.
 */
using UnityEngine;

using System.Collections.Generic;

using Belvaren;
using System;

namespace Belvaren.Systems.TriggerEffect
{
    public class ProgressionFlagCheckTrigger : Belvaren.Systems.TriggerEffect.AbstractTrigger
    {
        public bool TriggerIfNotContains;
        public List<string> ProgressionFlags;

        public override void Trigger(GameObject gameObject)
        {
            bool allow = false;

            if (ProgressionFlags != null && ProgressionFlags.Count > 0)
            {
                allow = true;
                // Example: for flags A and B with only A set, the default mode blocks because B is
                // missing, and the inverted mode blocks because A is present.
                for (int i = 0; i < ProgressionFlags.Count; i++)
                {
                    if (TriggerIfNotContains == false && AccountReferenceManager.Instance.GlobalProgressionManager.Data.ProgressionEventFlags.Contains(ProgressionFlags[i]) == false)
                    {
                        allow = false;
                        break;
                    }

                    if (TriggerIfNotContains && AccountReferenceManager.Instance.GlobalProgressionManager.Data.ProgressionEventFlags.Contains(ProgressionFlags[i]) == true)
                    {
                        allow = false;
                        break;
                    }
                }
            }

            if (allow)
            {
                base.Trigger(gameObject);

            }
        }
    }
}
