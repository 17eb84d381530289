// The tests' common start: a fresh world through the Host's own setup, one per test, with a fresh
// PlayerPrefs folder; test classes never run in parallel (the engine is one static world).
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class World : IDisposable
    {
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        /// <summary>Starts the game as the Host does, in the given first scene, with pads connected.</summary>
        protected void Start(string scene = null, int pads = 0)
        {
            Host.Player.Setup(DataFolder, scene, pads);
        }

        /// <summary>Runs frames with the key script's input, as the Host does.</summary>
        protected void Run(int frames, string keys = null)
        {
            Host.Player.Run(Host.Player.ParseKeys(keys), frames);
        }

        public virtual void Dispose()
        {
            if (!StandIn.HasQuit) StandIn.Quit();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
