/*
 * Places visual helper components and runs frames to check where they end up. A particle plexus
 * links near particles with lines in the particles' colour or, in LineRenderer mode, in the
 * prefab's colours. Phased scale and position tweens, a from-to beam, a line circle, trail
 * scaling, distance-driven emission and renderer blinking are checked halfway and at their end.
 * Vector3Comparer lets positions computed with trigonometry match within 0.001.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's visual helpers on objects as a prefab holds them: tweens, phased tweens, line and trail renderers, particles, renderer helpers.</summary>
    public class VisualTests : World
    {
        [Fact]
        public void ThePlexusLinksNearParticlesInTheirColoursAndSwitchedToItsLineRendererModeTakesThePrefabsColours()
        {
            Start();
            Run(5);
            LineRenderer prefab = new GameObject("Line").AddComponent<LineRenderer>();
            prefab.startColor = Color.red;
            prefab.endColor = Color.blue;
            // Emission is off, so only the two particles emitted below exist; they are 1 unit
            // apart, within the MaxDistance of 2, so a line links them.
            ParticlePlexus3 plexus = Place<ParticlePlexus3>(p => { p.LineRendererPrefab = prefab; p.MaxDistance = 2f; p.GetComponent<ParticleSystem>().SetEmissionActive(false); }, typeof(ParticleSystem));
            foreach (Vector3 position in new[] { Vector3.zero, Vector3.right })
                plexus.GetComponent<ParticleSystem>().Emit(new ParticleSystem.EmitParams { position = position, velocity = Vector3.zero, startColor = Color.green }, 1);
            Run(1);
            LineRenderer line = plexus.GetComponentInChildren<LineRenderer>();
            // In the default colour mode the line takes the particles' green rather than the
            // prefab's red.
            Assert.Equal(Color.green, line.startColor);

            plexus.ColorMode = ParticlePlexusColorMode.LineRenderer;
            Run(1);
            Assert.Equal(Color.red, line.startColor);
            Assert.Equal(Color.blue, line.endColor);
        }

        [Fact]
        public void TweensLinesTrailsParticlesAndRendererHelpersRunAndLandWhereTheySay()
        {
            Start();
            Run(5);
            // After 30 frames the one-second scale phase, position tween and beam are each
            // halfway: scale x 1.5, height 1.5 of 3 and beam end 2 of 4. After 70 frames they
            // reach their end values.
            PhasedTweenScale grow = Place<PhasedTweenScale>(t => t.ScaleData = new List<PhasedTweenScale.ScalePhase> { new PhasedTweenScale.ScalePhase { TargetScale = Vector3.one, Duration = 1f } });
            SimplePositionTween move = Place<SimplePositionTween>(t => t.EndPosition = new Vector3(0, 3, 0));
            // 41 points make 40 segments on a radius-2 circle. Point 30 is 30/40 of 360 = 270
            // degrees, giving (0, -2, 0), and point 40 returns to point 0 at (2, 0, 0), closing
            // the ring.
            LineRendererCircleGenerator circle = Place<LineRendererCircleGenerator>(c => { c.Radius = 2f; c.Count = 41; }, typeof(LineRenderer));
            FromToLineRenderer beam = Place<FromToLineRenderer>(b => b.GetComponent<LineRenderer>().numPositions = 2, typeof(LineRenderer));
            RendererScalerTrail trail = Place<RendererScalerTrail>(s => { }, typeof(TrailRenderer));
            ParticleSystemEmissionByDistance emitter = Place<ParticleSystemEmissionByDistance>(e => { e.EmitByDistance = 2f; e.GetComponent<ParticleSystem>().SetEmissionActive(false); }, typeof(ParticleSystem));
            RendererBlink blink = Place<RendererBlink>(b => b.TargetRenderers.Add(b.GetComponent<SpriteRenderer>()), typeof(SpriteRenderer));
            beam.Play(Vector2.zero, new Vector2(4, 0), 1f);

            Run(30);
            Assert.Equal(1.5f, grow.transform.localScale.x, 1);
            Assert.Equal(1.5f, move.transform.position.y, 1);
            Assert.Equal(90f, move.transform.eulerAngles.z, 1); // facing its movement
            LineRenderer beamLine = beam.GetComponent<LineRenderer>();
            Assert.Equal(2f, beamLine.GetPosition(1).x, 1);
            bool blinked = false;
            // The renderer is off only part of the time, so six frames are sampled and any frame
            // with it off counts as a blink.
            for (int i = 0; i < 6; i++) { Run(1); blinked |= !blink.TargetRenderers[0].enabled; }
            Assert.True(blinked);

            Run(40);
            Assert.Equal(new Vector3(2, 2, 2), grow.transform.localScale);
            Assert.Equal(new Vector3(4, 0, 0), beamLine.GetPosition(1));
            LineRenderer ring = circle.GetComponent<LineRenderer>();
            Assert.Equal(41, ring.positionCount);
            Assert.Equal(new Vector3(2, 0, 0), ring.GetPosition(0));
            Assert.Equal(new Vector3(0, -2, 0), ring.GetPosition(30), new Vector3Comparer());
            Assert.Equal(ring.GetPosition(0), ring.GetPosition(40), new Vector3Comparer());

            trail.SetScale(1.5f);
            Assert.Equal(1.5f, trail.TrailRenderer.widthMultiplier);
            // Moving 1.5 units with EmitByDistance 2 gives 1.5 × 2 = 3 particles.
            emitter.transform.position = new Vector3(1.5f, 0, 0);
            Run(1);
            Assert.Equal(3, emitter.GetComponent<ParticleSystem>().particleCount); // two per unit moved, none of its own
            // Disabling the blink leaves its renderer enabled, even if it was mid-blink.
            blink.enabled = false;
            Assert.True(blink.TargetRenderers[0].enabled);
        }

        /// <summary>
        /// Two vectors count as equal when their difference is shorter than 0.001. GetHashCode
        /// returns a constant so that any two vectors share a hash and Equals alone decides.
        /// </summary>
        private class Vector3Comparer : IEqualityComparer<Vector3>
        {
            public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-3f; }
            public int GetHashCode(Vector3 v) { return 0; }
        }
    }
}
