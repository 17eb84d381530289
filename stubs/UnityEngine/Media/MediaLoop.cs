// Stand-in for the engine's audio and movie update: advances playing AudioSources and MovieTextures
// once a frame after LateUpdate; nothing is heard or shown.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class MediaLoop
    {
        internal static readonly List<AudioSource> Sources = new List<AudioSource>();
        internal static readonly List<MovieTexture> Movies = new List<MovieTexture>();

        static MediaLoop()
        {
            PlayerLoop.AfterLateUpdate.Add(Advance);
            PlayerLoop.OnReset.Add(() => { Sources.Clear(); Movies.Clear(); });
        }

        /// <summary>Touching this runs the static constructor, which registers the hooks once per process.</summary>
        internal static void Ensure() { }

        private static void Advance()
        {
            foreach (AudioSource s in Sources.ToArray()) s.Advance(Time.unscaledDeltaTime);
            foreach (MovieTexture m in Movies.ToArray()) m.Advance(Time.unscaledDeltaTime);
        }
    }
}
