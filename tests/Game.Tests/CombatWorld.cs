using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A run in the gameplay scene, with the game's own prefabs placed where a scene would hold them.</summary>
    public abstract class CombatWorld : World
    {
        /// <summary>Starts the run; the scene's props (PlayerPositionManager, obstacles) are placed before loading scans the scene.</summary>
        protected PlayerInterface StartRun(int pads = 0, params (string prefab, Vector2 position)[] props)
        {
            Start("GameplayScene", pads);
            Run(1);
            Object.Instantiate(Resources.Load<GameObject>("Players/PlayerPositionManager"));
            foreach ((string prefab, Vector2 position) in props) Place(prefab, position);
            Run(119);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            return PlayerReferenceManager.Instance.GetPlayer(0).SessionData.Interface;
        }

        /// <summary>A bullet from its weapon prefab, fired by its owner with a damage modifier as a weapon gives one, hits the target's ship.</summary>
        protected static void Hit(string bullet, TargetInterface owner, EntityInterface target, float damageModifier)
        {
            AbstractBullet shot = Object.Instantiate(Resources.Load<GameObject>("Weapons/" + bullet)).GetComponent<AbstractBullet>();
            shot.SetDamageModifier(damageModifier);
            shot.Setup(owner, null);
            shot.ForceHit(target.DamageReciever.GetComponentsInChildren<Collider2D>().First(c => !c.isTrigger));
        }

        /// <summary>Places a prefab from Resources, as a scene holds it.</summary>
        protected GameObject Place(string prefab, Vector2 position)
        {
            return Object.Instantiate(Resources.Load<GameObject>(prefab), position, Quaternion.identity);
        }
    }
}
