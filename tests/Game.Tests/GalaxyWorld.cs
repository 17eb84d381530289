using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A run in the gameplay scene with the galaxy generator placed as the scene holds it, and each
    /// situation scene's root placed in its scene as SceneRuntimeManager loads it.
    /// </summary>
    public abstract class GalaxyWorld : CombatWorld
    {
        /// <summary>The run's seed, as a developer sets it on the scene's GalaxyProgressRuntimeManager.</summary>
        protected int Seed = 7;
        /// <summary>What the gameplay scene holds: the generator, and what a test adds.</summary>
        protected string[] ScenePrefabs = { "Galaxy/GalaxyHexGridGeneration" };

        protected void StartGalaxy(int frames)
        {
            Start("GameplayScene");
            SceneManager.sceneLoaded += PlaceSceneContent;
            Run(frames);
        }

        protected void PlaceSceneContent(Scene scene, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                GalaxyProgressRuntimeManager.Instance.ShouldResetCustomRunSeed = false;
                GalaxyProgressRuntimeManager.Instance.SetRunSeed(Seed);
                foreach (string prefab in ScenePrefabs) Object.Instantiate(Resources.Load<GameObject>(prefab));
            }
            else
            {
                GameObject root = Resources.Load<GameObject>("Situations/Scenes/" + scene.name);
                if (root != null) SceneManager.MoveGameObjectToScene(Object.Instantiate(root), scene);
            }
        }

        protected static PlayerInterface Player { get { return PlayerReferenceManager.Instance.GetPlayer(0).SessionData.Interface; } }

        /// <summary>Puts the ship at a position, as flying there would.</summary>
        protected static void MoveShip(Vector3 position)
        {
            Player.EntityMovement.Rigidbody.position = position;
            Player.EntityMovement.transform.position = position;
        }
    }
}
