using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A run in the gameplay scene, with the game's own prefabs placed where a scene would hold them.</summary>
    public abstract class CombatWorld : World
    {
        /// <summary>A damage source of the game's own kind, owned by a given entity (as a bullet is).</summary>
        protected class Source : IDamageCarrier
        {
            public TargetInterface Owner { get; set; }
            public Vector2 Position { get { return Vector2.zero; } }
            public void Setup(TargetInterface owner, IDamageCarrier parent) { Owner = owner; }
            public void SetDamageModifier(float damageModifier) { }
        }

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

        /// <summary>Places a prefab from Resources, as a scene holds it.</summary>
        protected GameObject Place(string prefab, Vector2 position)
        {
            return Object.Instantiate(Resources.Load<GameObject>(prefab), position, Quaternion.identity);
        }
    }
}
