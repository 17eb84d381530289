/*
 * Moves this effect's own transform under ParentTransform when triggered, keeping its world
 * position, rotation and scale. The transform is cached on first enable.
 */
using UnityEngine;

namespace Belvaren.Systems.TriggerEffect
{
    public class SetParentEffect : AbstractEffect
    {
        Transform _myTransform;
        public Transform ParentTransform;




        protected override void OnFirstEnable()
        {
            base.OnFirstEnable();

            _myTransform = transform;
        }

        public override void Trigger(GameObject gameObject)
        {
            _myTransform.SetParent(ParentTransform, true);
        }
    }
}
