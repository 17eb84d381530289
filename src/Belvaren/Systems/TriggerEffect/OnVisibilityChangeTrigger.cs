/*
 * Fires with this GameObject when a renderer on it becomes visible or invisible to a camera,
 * depending on Type.
 */
using UnityEngine;


namespace Belvaren.Systems.TriggerEffect
{
    public class OnVisibilityChangeTrigger : AbstractTrigger
    {
        public enum ChangeType { OnInvisible, OnVisible }

        public ChangeType Type;

        void OnBecameInvisible()
        {
            // Calls that arrive while the object is inactive in the hierarchy are ignored.
            if (gameObject.activeInHierarchy)
            {
                if (Type == ChangeType.OnInvisible)
                {
                    Trigger(gameObject);

                }
            }
        }

        void OnBecameVisible()
        {
            if (gameObject.activeInHierarchy)
            {
                if (Type == ChangeType.OnVisible)
                {
                    Trigger(gameObject);
                }
            }
        }
    }
}
