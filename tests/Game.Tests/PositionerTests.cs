using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The biome's background: GeneratorCompositeManager's generators, one per positioner kind.</summary>
    public class PositionerTests : GalaxyWorld
    {
        private static void AssertApart(List<Vector2> rocks)
        {
            for (int i = 0; i < rocks.Count; i++)
                for (int j = i + 1; j < rocks.Count; j++)
                    Assert.True(Vector2.Distance(rocks[i], rocks[j]) > 2f);
        }

        [Fact]
        public void EachPositionerPlacesItsObjectsInsideItsAreaAndRejectsOverlaps()
        {
            // The scene's background generator, and an obstacle across the hex grid's area.
            ScenePrefabs = new[] { "Galaxy/BackgroundGenerator" };
            Start("GameplayScene");
            SceneManager.sceneLoaded += PlaceSceneContent;
            SceneManager.sceneLoaded += (scene, mode) => Place("Props/Obstacle", new Vector2(40, 40));
            Run(120);
            Assert.IsType<GameStatePlaying>(GameLogic.Instance.CurrentState);
            Transform background = GameObject.FindGameObjectWithTag("ProcedurallyGeneratedBackground").GetComponent<GalaxyBackgroundGenerator>().BackgroundInstance.transform;
            System.Func<string, List<Vector2>> rocks = generator => background.Find(generator).Cast<Transform>().Where(t => t.name == "Rock").Select(t => (Vector2)t.position).ToList();

            // A ring between its radii, no two rocks' cast circles overlapping.
            List<Vector2> circle = rocks("Circle");
            Assert.InRange(circle.Count, 1, 6);
            Assert.All(circle, p => Assert.InRange(Vector2.Distance(p, new Vector2(0, 40)), 2f - 1e-3f, 8f + 1e-3f));
            AssertApart(circle);

            // Two rings of a hex grid, less the two spots under the obstacle.
            List<Vector2> hex = rocks("HexGrid");
            Assert.Equal(18 - 2, hex.Count);
            Assert.All(hex, p => Assert.InRange(Vector2.Distance(p, new Vector2(40, 40)), 2.9f, 6.01f));
            Assert.All(hex, p => Assert.Null(Physics2D.OverlapCircle(p, 1f, 1 << 10)));

            // Around each point in order.
            List<Vector2> points = rocks("Point");
            Assert.Equal(3, points.Count);
            for (int i = 0; i < 3; i++) Assert.True(Vector2.Distance(points[i], new Vector2(75 + 5 * i, 40)) <= 1f + 1e-3f);

            // Inside the polygon, and inside the rectangle grid's cells.
            List<Vector2> polygon = rocks("Polygon");
            Assert.InRange(polygon.Count, 1, 5);
            Assert.All(polygon, p => Assert.True(Mathf.Abs(p.x) <= 5f && Mathf.Abs(p.y - 80f) <= 5f));
            AssertApart(polygon);
            List<Vector2> grid = rocks("Grid");
            Assert.Equal(9, grid.Count);
            Assert.All(grid, p => Assert.True(Mathf.Abs(p.x - 40f) <= 6f && Mathf.Abs(p.y - 80f) <= 6f));
            AssertApart(grid);
        }
    }
}
