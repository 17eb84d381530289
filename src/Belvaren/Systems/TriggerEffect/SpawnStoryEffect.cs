/*
 * Spawns the story dialog prefab from the shared pool, unparented, at this object's position and
 * rotation. It spawns only while IsAvailable, read on the prefab itself, is true. The triggering
 * GameObject is not used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using StatSystem;

namespace Belvaren.Systems.TriggerEffect
{
    public class SpawnStoryEffect : AbstractEffect
    {
        public StoryDialogDisplayEffect Prefab;

        public override void Trigger(GameObject gameObject)
        {
            if (Prefab != null && Prefab.IsAvailable == true)
            {
                Utilities.Pool.Instance.Spawn(Prefab.transform, transform.position, transform.rotation, null);
            }
        }
    }
}
