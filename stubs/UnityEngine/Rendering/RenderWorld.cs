// The stand-in engine's rendering bookkeeping (no Unity counterpart): live cameras, renderers, particle
// systems and culling groups, advanced once a frame after LateUpdate. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class RenderWorld
    {
        internal static readonly List<Camera> Cameras = new List<Camera>();
        internal static readonly List<Renderer> Renderers = new List<Renderer>();
        internal static readonly List<ParticleSystem> Systems = new List<ParticleSystem>();
        internal static readonly List<CullingGroup> Groups = new List<CullingGroup>();
        internal static int NextSeed = 1;

        static RenderWorld()
        {
            PlayerLoop.AfterLateUpdate.Add(Tick);
            PlayerLoop.OnReset.Add(Reset);
        }

        /// <summary>Touching this runs the static constructor, which hooks the module into the player loop once.</summary>
        internal static void Ensure() { }

        private static void Reset()
        {
            Cameras.Clear();
            Renderers.Clear();
            Systems.Clear();
            Groups.Clear();
            NextSeed = 1;
        }

        private static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (ParticleSystem ps in Systems.ToArray())
                if (ps._live && !ps._destroyed) ps.Advance(dt * ps.m_Main.simulationSpeed);
            foreach (Renderer r in Renderers.ToArray())
                if (r._live && !r._destroyed) r.UpdateVisibility();
            foreach (CullingGroup g in Groups.ToArray()) g.Update();
        }

        /// <summary>True when a live camera that renders this layer sees the world-space box.</summary>
        internal static bool AnyCameraSees(Bounds b, int layer)
        {
            foreach (Camera c in Cameras)
                if (c._live && !c._destroyed && (c.cullingMask & (1 << layer)) != 0 && c.Sees(b)) return true;
            return false;
        }

        internal static bool HasVisibilityReceiver(GameObject go)
        {
            foreach (Component c in go.ComponentList)
            {
                if (!(c is MonoBehaviour) || c._destroyed) continue;
                Type t = c.GetType();
                if (Messages.Find(t, "OnBecameVisible") != null || Messages.Find(t, "OnBecameInvisible") != null) return true;
            }
            return false;
        }
    }
}
