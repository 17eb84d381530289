/*
 * Fires the trigger one frame after StartDelay is called, passing either this object or the given
 * GameObject. The single yield of null inside the coroutine is what pushes the call to the next
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class FrameDelayTrigger : AbstractTrigger
    {
        public void StartDelay()
        {
            StartCoroutine(FrameDelay(gameObject));
        }

        public void StartDelay(GameObject go)
        {
            StartCoroutine(FrameDelay(go));
        }

        IEnumerator FrameDelay(GameObject go)
        {
            yield return null;
            Trigger(go);
        }

    }
}
