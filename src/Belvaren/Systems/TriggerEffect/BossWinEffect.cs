/*
 * Ends the boss fight when triggered, passing the triggering object's position and
 * CustomPortalPrefab to BossFightPlayingSubstate.OnBossDone.
 */
namespace Belvaren.Systems.TriggerEffect
{
    using UnityEngine;

    public class BossWinEffect : AbstractEffect
    {
        public GameObject CustomPortalPrefab;

        public override void Trigger(GameObject gameObject)
        {
            BossFightPlayingSubstate.OnBossDone(gameObject.transform.position, CustomPortalPrefab);
        }
    }
}
